/*
 * Shows a download progress bar with a percentage label, and hides it when given a negative value.
 * Progress is a fraction: 0.456 fills the image to 0.456 and reads "45.6 %".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Overlays
{
    public class UiDownloadProgress3 : MonoBehaviour
    {
        private static UiDownloadProgress3 _instance;
        [SerializeField] GameObject _viewport;
        [SerializeField] Image      _imageFill;
        [SerializeField] TMP_Text   _textProgress;

        private void Awake()
        {
            _instance = this;
            _viewport.SetActive(false);
        }

        private void OnDestroy()
        {
            _instance = null;
        }
        
        public static void DisplayProgress(float progress)
        {
            // A negative value is the hide signal; callers pass -1 when a download finishes or
            // fails.
            if (progress < 0)
            {
                _instance._viewport.SetActive(false);
                return;
            }
            _instance._viewport.SetActive(true);
            _instance._imageFill.fillAmount = progress;
            _instance._textProgress.text = (progress * 100).ToString("f1") + " %";
        }
    }
}
