/*
 * Shows a row of buttons as a single-choice selector with a text label naming the chosen option.
 * Configure stores the option names, the current index and the change callback, and on first use
 * wires one click listener per button. UpdateActive then shows options[value] and tints the chosen
 * button's Image. A click on a different button updates the index, repaints, calls the callback
 * and records an undo step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgButtonSelectionLabel3 : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Button[] _buttons;

        [SerializeField] private TMP_Text _textValue;

        [SerializeField] private Color _normalColor = Color.grey;
        [SerializeField] private Color _activeColor = Color.cyan;

        /// <summary>
        /// Read by the click listeners when a click happens, so a later Configure call points the
        /// existing listeners at the new callback.
        /// </summary>
        private UnityAction<int> _onChange;

        private string[] _options;

        private Image[] _backgrounds;

        private int _value;

        private bool _isConfigured;
        #endregion


        #region Functions
        private void ConfigureBase()
        {
            _backgrounds = new Image[_buttons.Length];

            for (var i = 0; i < _buttons.Length; i++)
            {
                // Copied on each loop pass so each listener captures its own button index.
                var index = i;

                _backgrounds[i] = _buttons[i].GetComponent<Image>();

                _buttons[i].onClick.AddListener(
                    () =>
                    {
                        if (_value == index)
                        {
                            return;
                        }

                        _value = index;

                        UpdateActive();

                        _onChange(index);
                        
                        UndoHandler.RecordUndo();
                    }
                );
            }

            _isConfigured = true;
        }


        public void Configure(string[] options, int value, UnityAction<int> onChange)
        {
            if (!_isConfigured)
            {
                ConfigureBase();
            }
            
            _options = options;

            _value = value;

            _onChange = onChange;

            UpdateActive();
        }


        private void UpdateActive()
        {
            // Requires _value to be a valid index into _options.
            _textValue.text = _options[_value];

            for (var i = 0; i < _buttons.Length; i++)
            {
                _backgrounds[i].color = i == _value ? _activeColor : _normalColor;
            }
        }
        #endregion
    }
}
