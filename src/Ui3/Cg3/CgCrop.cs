/*
 * Opens and closes the crop editor overlay with a pair of buttons, showing only the one that fits
 * UiEditCrop's current state. If the editor is already open when Configure runs, Open is called
 * again with the new crop and callback, so the editor follows the newly configured target.
 * Listeners are replaced on every call, so the buttons act on the latest crop and callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Actor3;
using VirtualStudio3.Ui3.Inspector;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgCrop : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Button _buttonOpenCropEditor;
        [SerializeField] private Button _buttonCloseCropEditor;
        #endregion


        #region Functions
        public void Configure(EdgeCrop3 edgeCrop, UnityAction<EdgeCrop3> onChange)
        {
            _buttonOpenCropEditor.gameObject.SetActive(!UiEditCrop.isOpen);
            _buttonCloseCropEditor.gameObject.SetActive(UiEditCrop.isOpen);
            
            if (UiEditCrop.isOpen)
            {
                UiEditCrop.Open(edgeCrop, onChange);
            }

            _buttonOpenCropEditor.onClick.RemoveAllListeners();
            _buttonOpenCropEditor.onClick.AddListener(
                () =>
                {
                    UiEditCrop.Open(edgeCrop, onChange);
                    _buttonOpenCropEditor.gameObject.SetActive(false);
                    _buttonCloseCropEditor.gameObject.SetActive(true);
                }
            );

            _buttonCloseCropEditor.onClick.RemoveAllListeners();
            _buttonCloseCropEditor.onClick.AddListener(
                () =>
                {
                    UiEditCrop.Close();
                    _buttonOpenCropEditor.gameObject.SetActive(true);
                    _buttonCloseCropEditor.gameObject.SetActive(false);
                }
            );
        }
        #endregion
    }
}
