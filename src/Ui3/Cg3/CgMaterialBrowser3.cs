/*
 * A button that opens the materials browser for one category, starting at the current material
 * index. When the browser returns a choice, the index is stored, reported to the change callback,
 * and AutoSave runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Ui3.Overlays;
using static VirtualStudio3.Base3.Api3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgMaterialBrowser3 : MonoBehaviour
    {
        [SerializeField] private Button _buttonOpenBrowser;

        private int _value;
        private UnityAction<int> _onChange;

        public void Configure(MaterialCategory category, int value, UnityAction<int> onChange)
        {
            _onChange = onChange;
            _value = value;

            _buttonOpenBrowser.onClick.RemoveAllListeners();
            // The category is captured per Configure call, and reconfiguring replaces the
            // listener.
            _buttonOpenBrowser.onClick.AddListener(() => { OpenMaterialBrowser(category); });
        }

        private void OpenMaterialBrowser(MaterialCategory category)
        {
            UIMaterialsBrowser3.Open(category, _value, value =>
            {
                // Storing the choice makes the next opening start from it, even if the caller
                // never reconfigures.
                _value = value;
                _onChange.Invoke(_value);
                AutoSave();
            });
        }
    }
}
