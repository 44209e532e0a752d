/*
 * A stepper control that shows one entry of a string array, with increase and decrease buttons and
 * a row of dots (one per option) where the current option's dot is highlighted. The click handlers
 * read _options, which only Configure sets. Configure builds the dots by cloning the hidden
 * template and then refreshes the text and the dot colors. Each click clamps the index to the
 * array bounds, redraws, notifies onValueChanged and the optional callback, and records an undo
 * step.
 */
using System.Collections.Generic;
using TMPro;
using VirtualStudio3.Base3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Cg3
{
	public class CgArrowSelection3 : MonoBehaviour
	{
		[SerializeField] private Button _buttonIncrease;

		[SerializeField] private Button _buttonDecrease;

		[SerializeField] private TMP_Text _textValue;

		[SerializeField] private GameObject _dotTemplate;

		private int _value;
		private string[] _options;

		private readonly List<Image> _dots = new List<Image>();

		public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();

		private UnityAction<int> _onChange;

		[SerializeField] private Color normalColor = Color.grey;

		[SerializeField] private Color activeColor = Color.white;

		private void Awake()
		{
			// The template itself stays hidden. Only its clones appear as dots, and they are
			// placed under the template's parent.
			_dotTemplate.SetActive(false);
			
			_buttonIncrease.onClick.AddListener(() =>
			{
				_value++;
				// The index is clamped at the last option. With 3 options, pressing increase at
				// index 2 stays at 2, but the events and the undo record still fire.
				if (_value >= _options.Length)
					_value = _options.Length - 1;
				UpdateUi();
				onValueChanged.Invoke(_value);
				_onChange?.Invoke(_value);
				UndoHandler.RecordUndo();
			});

			_buttonDecrease.onClick.AddListener(() =>
			{
				_value--;
				// The index is clamped at 0. As with increase, a click at the limit still notifies
				// listeners and records undo.
				if (_value < 0)
					_value = 0;
				UpdateUi();
				onValueChanged.Invoke(_value);
				_onChange?.Invoke(_value);
				UndoHandler.RecordUndo();
			});
		}

		/// <summary>
		/// The callback is stored before delegating to the two-argument overload. Calling that
		/// overload directly leaves any earlier callback in place.
		/// </summary>
		public void Configure(string[] options, int value, UnityAction<int> onChange)
		{
			_onChange = onChange;
			Configure(options, value);
		}
		public void Configure(string[] options, int value)
		{
			_options = options;
			_value = value;
			
			// The previous dots are destroyed first, so reconfiguring does not stack dots from the
			// old option list onto the new one.
			ClearDots();

			for (var i = 0; i < options.Length; i++)
			{
				var dot = Instantiate(_dotTemplate, _dotTemplate.transform.parent);
				dot.SetActive(true);
				_dots.Add(dot.GetComponent<Image>());
			}
			UpdateUi();
		}

		private void ClearDots()
		{
			foreach (var dotImage in _dots)
			{
				Destroy(dotImage.gameObject);
			}
			_dots.Clear();
		}
		
		private void UpdateUi()
		{
			_textValue.text = _options[_value];
			for (var i = 0; i < _dots.Count; i++)
			{
				// Only the dot whose position equals the current index gets activeColor. All other
				// dots get normalColor.
				_dots[i].color = i == _value ? activeColor : normalColor;
			}
		}

	}
}
