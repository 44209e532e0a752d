/*
 * Component whose only content is one serialized RectTransform reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Obsolete3
{
    public class Obsolete_UiTimelineScroll3 : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _scrollRect;
    }
}
