/*
 * Runs one shared message box with a submit button, an optional cancel button and a close button,
 * all rewired on every Open. Each button runs the caller's callback, if one was given, and then
 * hides the panel. The static instance is set in Awake and cleared in OnDestroy, so Open requires
 * a live component.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Overlays
{
    public class UiDialog3 : MonoBehaviour
    {
        private static UiDialog3 _instance;
        
        [SerializeField] GameObject viewport;
        [SerializeField] TMP_Text textMessage;
        [SerializeField] TMP_Text textSubmit;
        [SerializeField] Button buttonSubmit;
        [SerializeField] Button buttonCancel;
        [SerializeField] Button buttonClose;
        [SerializeField] UiGlow3 _glow;

        private void Awake()
        {
            _instance = this;
            // The dialog starts hidden until the first Open.
            Close();
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        public static void Open(string message, string submitLabel, UnityAction onSubmit = null, UnityAction onCancel = null)
        {
            _instance.textMessage.text = message;
            // A null or empty label falls back to "Ok".
            if (string.IsNullOrEmpty(submitLabel))
            {
                _instance.textSubmit.text = "Ok";
            }
            else
            {
                _instance.textSubmit.text = submitLabel;
            }
            // Listeners from the previous Open are removed, so earlier callbacks can't fire.
            _instance.buttonSubmit.onClick.RemoveAllListeners();
            _instance.buttonSubmit.onClick.AddListener(()=>
            {
                onSubmit?.Invoke();
                Close();
            });
            _instance.buttonCancel.onClick.RemoveAllListeners();
            // The cancel button is shown only when a cancel callback is supplied; even an empty
            // lambda is enough to show it.
            if (onCancel == null)
            {
                _instance.buttonCancel.gameObject.SetActive(false);
            }
            else
            {
                _instance.buttonCancel.gameObject.SetActive(true);
            }

            _instance.buttonCancel.onClick.AddListener(()=>
            {
                onCancel?.Invoke();
                Close();
            });
            _instance.buttonClose.onClick.RemoveAllListeners();
            // The close button acts as cancel: it runs onCancel when one is given and otherwise
            // just hides the dialog.
            _instance.buttonClose.onClick.AddListener(()=>
            {
                if (onCancel == null)
                {
                    Close();
                }
                else
                {
                    onCancel.Invoke();
                    Close();
                }
            });
            _instance.viewport.SetActive(true);
            // Flashes the glow overlay to draw attention to the dialog.
            _instance._glow.Blink();
        }

        private static void Close()
        {
            _instance.viewport.SetActive(false);
        }
    }
}
