/*
 * An integer input field with a reset button that clamps entries to a range and reports accepted
 * values through a callback. Configure may run repeatedly, because it clears earlier listeners on
 * both controls before adding new ones.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgIntField3 : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private Button _buttonReset;

        private int _value;

        public void Configure(int value, int min, int max, int resetValue, UnityAction<int> onChange)
        {
            // The initial value is shown as given, without clamping.
            _value = value;

            _buttonReset.onClick.RemoveAllListeners();
            _buttonReset.onClick.AddListener(() =>
            {
                // Reset stores and reports resetValue as given, also without clamping.
                _value = resetValue;
                _inputField.text = _value.ToString();
                onChange.Invoke(resetValue);
            });

            _inputField.onEndEdit.RemoveAllListeners();
            _inputField.text = _value.ToString();
            _inputField.onEndEdit.AddListener(str =>
            {
                // Empty or non-numeric text restores the last accepted value and skips the
                // callback.
                if (string.IsNullOrEmpty(str) || !int.TryParse(str, out var parsed))
                {
                    _inputField.text = _value.ToString();
                    return;
                }
                _value = parsed;
                // Out-of-range input is clamped before it is shown and reported. With min 0 and
                // max 10, typing 15 leaves 10 in the field and calls onChange(10).
                _value = Mathf.Clamp(_value, min, max);
                _inputField.text = _value.ToString();
                onChange.Invoke(_value);
            });
        }
    }
}
