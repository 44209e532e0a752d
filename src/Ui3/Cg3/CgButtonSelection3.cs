/*
 * Treats a set of buttons as a single-choice group: the index of the clicked button becomes the
 * value, and each button's Image is tinted active or normal. ConfigureButtons runs in Awake and
 * again whenever SetButtons replaces the set, rewiring the click handlers and caching the
 * backgrounds. Setting value from code only recolors the buttons. Notifications and undo records
 * come only from clicks.
 */
using System.Collections.Generic;
using VirtualStudio3.Base3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Cg3
{
	public class CgButtonSelection3 : MonoBehaviour
	{
		[SerializeField] private Color _normalColor = Color.grey;

		[SerializeField] private Color _activeColor = Color.cyan;

		[SerializeField] private Button[] _buttons;

		private Image[] _backgrounds;

		public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public bool recordUndo = true;
		
		private int _value;

		/// <summary>
		/// The setter updates the visuals without invoking onValueChanged or recording undo.
		/// </summary>
		public int value
		{
			get { return _value; }
			set
			{
				_value = value;
				UpdateActive();
			}
		}

		private void Awake()
		{
			ConfigureButtons();
		}

		public void SetButtons(List<Button> buttons)
		{
			_buttons = buttons.ToArray();
			ConfigureButtons();
		}

		public void ConfigureButtons()
		{
			_backgrounds = new Image[_buttons.Length];
			for (var c = 0; c < _buttons.Length; c++)
			{
				// This copy of the loop variable gives each lambda its own index.
				var index = c;
				_backgrounds[c] = _buttons[c].GetComponent<Image>();
				// Removing listeners first keeps a repeated call from adding duplicate click
				// handlers.
				_buttons[c].onClick.RemoveAllListeners();
				_buttons[c].onClick.AddListener(() =>
				{
					// Clicking the button that is already active does nothing: no event and no
					// undo record.
					if (_value == index)
						return;
					
					_value = index;
					UpdateActive();
					onValueChanged.Invoke(index);
					if (recordUndo)
						UndoHandler.RecordUndo();
				});
			}

			UpdateActive();
		}

		private void UpdateActive()
		{
			for (var i = 0; i < _buttons.Length; i++)
			{
				_backgrounds[i].color = (i == _value) ? _activeColor : _normalColor;
			}
		}
	}
}
