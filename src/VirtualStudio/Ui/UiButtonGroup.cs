/*
 * Radio-style button group in which each button has a child named Checkmark. Only the checkmark of
 * the selected index is shown. A click sets the value and raises onValueChanged with that index.
 * Setting the value property updates the checkmark without raising the event, and it needs Awake
 * to have built _checkmarks first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VirtualStudio.Ui
{
    public class UiButtonGroup : MonoBehaviour
    {
        [SerializeField]
        private Button[] _buttons;

        private GameObject[] _checkmarks;

        public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();

        private int _value;
        public int value
        {
            get => _value;
            set => SetValue(value);
        }

        private void SetValue(int i)
        {
            _value = i;
            SetCheckmark(_value);
        }

        private void Awake()
        {
            _checkmarks = new GameObject[_buttons.Length];
            for(int i=0; i<_buttons.Length; i++)
            {
                // Transform.Find looks only at direct children; if a button has no child named
                // Checkmark, reading gameObject throws.
                _checkmarks[i] = _buttons[i].transform.Find("Checkmark").gameObject;
                _checkmarks[i].SetActive(false);

                // A for-loop variable is shared by every iteration, so each closure needs its own
                // copy to report its own index.
                int index = i;
                _buttons[i].onClick.AddListener(() =>
                {
                    SetValue(index);
                    onValueChanged.Invoke(index);
                });
            }
        }

        private void SetCheckmark(int index)
        {
            for(int i=0; i<_checkmarks.Length; i++)
            {
                // An index outside the range, such as -1, hides every checkmark.
                _checkmarks[i].SetActive(i == index);
            }
        }
    }
}
