/*
 * Opens the counter browser overlay from a button and passes the picked value back through a
 * callback. Configure replaces earlier click listeners. Each pick stores the value so the next
 * opening starts from it, triggers an autosave, and then calls the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgCounterBrowser3 : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Button _buttonOpenBrowser;

        private int _value;

        private UnityAction<int> _onChange;
        #endregion


        #region Functions
        public void Configure(int value, UnityAction<int> onChange)
        {
            _onChange = onChange;

            _value = value;

            _buttonOpenBrowser.onClick.RemoveAllListeners();
            _buttonOpenBrowser.onClick.AddListener(
                () =>
                {
                    OpenCounterBrowser();
                });
        }


        private void OpenCounterBrowser()
        {
            UICounterBrowser3.Open(
                _value, (value) =>
                {
                    _value = value;

                    Api3.AutoSave();

                    _onChange(_value);
                });
        }
        #endregion
    }
}
