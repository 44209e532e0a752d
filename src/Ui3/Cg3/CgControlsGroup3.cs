/*
 * Makes a collapsible panel section that shows or hides its controls, sets its layout height, and
 * remembers its state per object name in PlayerPrefs. Awake builds the key, wires the toggle
 * button unless the group is always expanded, and applies the stored or default state. OnEnable
 * reapplies the stored state each time the object is enabled. SetState updates the icons, the
 * controls' visibility, the preferred height and the saved value together.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgControlsGroup3 : MonoBehaviour
    {
        #region Variables

        [FormerlySerializedAs("_alwaysOpen")] [SerializeField] private bool _alwaysExpanded;

        [SerializeField] private LayoutElement _layoutElement;

        [SerializeField] private GameObject _controlsGroup;

        [SerializeField] private Button _buttonSetState;

        [SerializeField] private GameObject _iconExpand;

        [SerializeField] private GameObject _iconCollapse;

        [SerializeField] private GameObject _iconAlwaysExpanded;

        [SerializeField] private float _expandedHeight;

        /// <summary>
        /// Preferred height when collapsed; the expanded height comes from _expandedHeight, which
        /// is set in the inspector.
        /// </summary>
        private readonly float _collapsedHeight = 56f;

        private ControlGroupState _state = ControlGroupState.Collapsed;

        private string _panelId;

        private enum ControlGroupState
        {
            Collapsed,
            Expanded,
        }

        #endregion


        #region Functions

        private void Awake()
        {
            // Built from the GameObject name, so sections with the same name share one saved
            // state.
            _panelId = "_panel_" + name;

            // An always-expanded group gets no click listener, so it can't be collapsed. Its
            // SetState call also writes Expanded to the key, which OnEnable then reads back.
            if (_alwaysExpanded)
            {
                SetState(ControlGroupState.Expanded);
                _iconAlwaysExpanded.SetActive(true);
                _iconCollapse.SetActive(false);
                _iconExpand.SetActive(false);
            }
            else
            {
                _buttonSetState.onClick.AddListener(
                    () =>
                    {
                        _state = _state == ControlGroupState.Collapsed ? ControlGroupState.Expanded : ControlGroupState.Collapsed;
                        SetState(_state);
                    }
                );

                if (PlayerPrefs.HasKey(_panelId))
                {
                    // The stored int is cast directly to the enum. A value other than 0 or 1
                    // matches no case in SetState, so the icons and height stay as they are.
                    _state = (ControlGroupState) PlayerPrefs.GetInt(_panelId);
                }
                SetState(_state);
            }
        }


        private void OnEnable()
        {
            if (PlayerPrefs.HasKey(_panelId))
            {
                _state = (ControlGroupState) PlayerPrefs.GetInt(_panelId);
            }
            SetState(_state);
        }


        private void SetState(ControlGroupState state)
        {
            _state = state;
            PlayerPrefs.SetInt(_panelId, (int) _state);

            switch (_state)
            {
                case ControlGroupState.Collapsed:
                    _iconExpand.SetActive(true);
                    _iconCollapse.SetActive(false);

                    _controlsGroup.SetActive(false);
                    _layoutElement.preferredHeight = _collapsedHeight;
                    break;
                case ControlGroupState.Expanded:
                    _iconExpand.SetActive(false);
                    _iconCollapse.SetActive(!_alwaysExpanded);

                    _controlsGroup.SetActive(true);
                    _layoutElement.preferredHeight = _expandedHeight;
                    break;
            }
        }
        #endregion
    }
}
