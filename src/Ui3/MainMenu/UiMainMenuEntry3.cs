using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Ui3.MainMenu
{
    public class UiMainMenuEntry3 : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textLabel = default;
        [SerializeField] private LayoutElement _layoutElement = default;
        [SerializeField] private Button _button = default;

        public void Initialize(MenuPopupDescription3 popupGroup, UnityAction<MenuPopupDescription3, Vector2> onClick)
        {
            // define main ui menu label
            _textLabel.text = popupGroup.name;

            // get local size of text label
            _textLabel.ForceMeshUpdate();
            var renderedValues = _textLabel.GetRenderedValues(true);

            // set same width for layout element
            _layoutElement.preferredWidth = renderedValues.x;

            // get position of left bottom corner of layout element
            _button.onClick.AddListener(
                () =>
                {
                    var corners = new Vector3[4];
                    _layoutElement.GetComponent<RectTransform>().GetWorldCorners(corners);
                    var pos = (Vector2) corners[0];

                    onClick.Invoke(popupGroup, pos);
                }
            );
        }
    }
}
