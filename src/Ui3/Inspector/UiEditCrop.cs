/*
 * A single shared crop editor driven through static calls. Awake stores the instance and hides the
 * viewport, and Open and Close show or hide it from anywhere, with isOpen following the viewport.
 * Open loads the four sliders from an EdgeCrop3. It then wires each slider to write its edge back
 * and pass the whole crop to the caller's onChange. Both static methods go through _instance, so
 * they depend on Awake having run first.
 */
using UnityEngine;
using UnityEngine.UI;

using VirtualStudio3.Actor3;

namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditCrop : MonoBehaviour
    {
        /// <summary>
        /// Set by whichever instance ran Awake last. With more than one in the scene, the static
        /// methods drive only that one.
        /// </summary>
        private static UiEditCrop _instance;

        [SerializeField] private GameObject _viewport;
        [SerializeField] private Slider _sliderLeft;
        [SerializeField] private Slider _sliderRight;
        [SerializeField] private Slider _sliderTop;
        [SerializeField] private Slider _sliderBottom;

        public static bool isOpen = false;

        void Awake()
        {
            _instance = this;
            _viewport.SetActive(false);
        }

        public static void Open(EdgeCrop3 edgeCrop, UnityEngine.Events.UnityAction<EdgeCrop3> onChange)
        {
            // For each slider the old listeners are removed, the value is set, and only then is
            // the new listener added. This way loading the crop's value cannot reach a previous
            // crop's handler or call this onChange.
            _instance._sliderLeft.onValueChanged.RemoveAllListeners();
            _instance._sliderLeft.value = edgeCrop.left;
            _instance._sliderLeft.onValueChanged.AddListener(delegate (float f)
            {
                // All four handlers capture the same edgeCrop parameter. A change to one edge is
                // therefore passed to onChange together with any earlier edits to the other edges.
                edgeCrop.left = f;
                onChange(edgeCrop);
            });

            _instance._sliderRight.onValueChanged.RemoveAllListeners();
            _instance._sliderRight.value = edgeCrop.right;
            _instance._sliderRight.onValueChanged.AddListener(delegate (float f)
            {
                edgeCrop.right = f;
                onChange(edgeCrop);
            });

            _instance._sliderTop.onValueChanged.RemoveAllListeners();
            _instance._sliderTop.value = edgeCrop.top;
            _instance._sliderTop.onValueChanged.AddListener(delegate (float f)
            {
                edgeCrop.top = f;
                onChange(edgeCrop);
            });

            _instance._sliderBottom.onValueChanged.RemoveAllListeners();
            _instance._sliderBottom.value = edgeCrop.bottom;
            _instance._sliderBottom.onValueChanged.AddListener(delegate (float f)
            {
                edgeCrop.bottom = f;
                onChange(edgeCrop);
            });

            // The viewport is shown only after all sliders are loaded and wired, so the user never
            // sees it holding the previous crop's values.
            _instance._viewport.SetActive(true);
            isOpen = true;
        }

        public static void Close()
        {
            _instance._viewport.SetActive(false);
            isOpen = false;
        }
    }
}
