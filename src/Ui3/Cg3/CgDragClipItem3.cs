/*
 * Makes a media pool thumbnail draggable and shows a checkmark while the pointer hovers over it.
 * The begin, move and end drag events pass the screen position to the static drag overlay, and the
 * begin and end events also pass the item. Disable stops both drag and hover reactions until
 * Configure is called again, which stores a new item and clears the disabled flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VirtualStudio3.Media3;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgDragClipItem3 : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        #region Variables

        [SerializeField] private GameObject _checkmark;

        [SerializeField] private RawImage _rawImage;

        private MediaPoolItem3 _mediaPoolItem;

        private Texture2D _icon;

        private bool _disabled;
        #endregion



        #region Functions

        private void Awake()
        {
            // Hidden at start so it appears only on hover.
            _checkmark.SetActive(false);
        }


        public void Configure(MediaPoolItem3 mediaPoolItem)
        {
            _mediaPoolItem = mediaPoolItem;

            _disabled = false;
        }


        public void Disable()
        {
            _disabled = true;
        }


        public void SetTexture(Texture texture, bool flipV)
        {
            _rawImage.texture = texture;

            // When flipV is set, a Y scale of -1 mirrors the image vertically; otherwise the scale
            // is reset to one.
            _rawImage.transform.localScale = flipV ? new Vector3(1.0f, -1.0f,1.0f) : Vector3.one;
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_disabled)
            {
                return;
            }

            // Opens the overlay at the pointer's screen position; OnDrag and OnEndDrag then move
            // it and finish the drag.
            UiOverlay_DragClipItem3.Open(eventData.position, _mediaPoolItem);
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (_disabled)
            {
                return;
            }

            UiOverlay_DragClipItem3.OnDrag(eventData.position);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (_disabled)
            {
                return;
            }

            UiOverlay_DragClipItem3.OnEndDrag(eventData.position, _mediaPoolItem);
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_disabled)
            {
                return;
            }

            _checkmark.SetActive(true);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_disabled)
            {
                return;
            }

            _checkmark.SetActive(false);
        }
        #endregion
    }
}
