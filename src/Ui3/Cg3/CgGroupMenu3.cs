/*
 * Provides copy, paste and reset buttons for a parameter group. Copy stores the given data in
 * CopyBuffer3 under its type. Paste does nothing unless the buffer holds an entry for that type;
 * if it does, paste hands the stored object to onPaste. Reset runs onReset. Paste and reset record
 * an undo step after their callback returns, but copy does not. Each Initialize call replaces the
 * listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgGroupMenu3 : MonoBehaviour
    {
        [SerializeField] private Button _buttonCopy;
        [SerializeField] private Button _buttonPaste;
        [SerializeField] private Button _buttonReset;

        public void Initialize(Type type, object data, UnityAction<object> onPaste, UnityAction onReset)
        {
            _buttonCopy.onClick.RemoveAllListeners();
            _buttonCopy.onClick.AddListener(
                () =>
                {
                    CopyBuffer3.Set(type, data);
                }
            );

            _buttonPaste.onClick.RemoveAllListeners();
            _buttonPaste.onClick.AddListener(
                () =>
                {
                    if (!CopyBuffer3.HasKey(type))
                    {
                        return;
                    }

                    var copyData = CopyBuffer3.Get(type);
                    onPaste.Invoke(copyData);
                    
                    UndoHandler.RecordUndo();
                }
            );

            _buttonReset.onClick.RemoveAllListeners();
            _buttonReset.onClick.AddListener(
                () =>
                {
                    onReset.Invoke();
                    
                    UndoHandler.RecordUndo();
                }
            );
        }
    }
}
