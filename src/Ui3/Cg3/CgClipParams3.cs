/*
 * Binds the active toggle, the locked toggle and the name field of the clip parameter panel to a
 * composition clip. Initialize clears earlier listeners before setting each control's value, then
 * attaches new ones, so the starting value is set without firing the new handlers and no old
 * handlers are left behind. Locking hides the active toggle, turns off name editing and sets the
 * lock overlay.
 */
using TMPro;
using UnityEngine;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgClipParams3 : MonoBehaviour
    {
        #region Variables

        [SerializeField] private CgToggle3 _toggleActive;

        [SerializeField] private CgToggle3 _toggleLocked;

        [SerializeField] private TMP_InputField _inputName;

        [SerializeField] private GameObject _blockLock;
        #endregion



        #region Functions
        public void Initialize(CompositionClip3 clip)
        {
            _toggleActive.onValueChanged.RemoveAllListeners();
            _toggleActive.isOn = clip.clipParams.isActive;
            _toggleActive.onValueChanged.AddListener(
            (isOn) =>
            {
                Api3.Set_Clip_Active(isOn);
                UndoHandler.RecordUndo();
            });

            _toggleLocked.onValueChanged.RemoveAllListeners();
            _toggleLocked.isOn = clip.clipParams.isLocked;
            _toggleLocked.onValueChanged.AddListener(
            (isOn) =>
            {
                Api3.Set_Clip_Locked(isOn);
                _toggleActive.gameObject.SetActive(!isOn);
                _inputName.enabled = !isOn;
                _blockLock.SetActive(clip.clipParams.isLocked);
                UndoHandler.RecordUndo();
            });

            // Each keystroke pushes the name to Api3, but an undo step is recorded only when
            // editing ends, so one edit session makes one undo entry.
            _inputName.onValueChanged.RemoveAllListeners();
            _inputName.text = clip.clipParams.name;
            _inputName.onValueChanged.AddListener(Api3.Set_Clip_Name);

            _inputName.onEndEdit.RemoveAllListeners();
            _inputName.onEndEdit.AddListener((a) =>
            {
                UndoHandler.RecordUndo();
            });

            _toggleActive.gameObject.SetActive(!clip.clipParams.isLocked);
            _inputName.enabled = !clip.clipParams.isLocked;
            _blockLock.SetActive(clip.clipParams.isLocked);
        }
        #endregion
    }
}
