/*
 * Fills a media list entry with the item's custom name and icon, then passes the item to the
 * entry's drag handler so the entry can be dragged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Media3;

namespace VirtualStudio3.Ui3.Cg3
{
    public class CgDragItem3 : MonoBehaviour
    {
        #region Variables

        [SerializeField] private TMP_Text _textLabel;

        [SerializeField] private RawImage _rawImage;

        [SerializeField] private CgDragClipItem3 _dragItem;
        #endregion



        #region Functions
        public void Configure(MediaPoolItem3 mediaPoolItem)
        {
            _textLabel.text = mediaPoolItem.customName;

            _rawImage.texture = mediaPoolItem.icon;

            _dragItem.Configure(mediaPoolItem);
        }
        #endregion
    }
}
