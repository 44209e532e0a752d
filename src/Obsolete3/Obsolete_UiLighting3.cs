/*
 * Inspector-wired component that holds references to a set of light selection buttons, a light
 * template, a preset UiButtonGroup, and sliders for Hue, Sat, Intensity, Shadows, Turn, Tilt,
 * Angle and Range. It also holds a Sat image, a list of game objects and three float fields. Its
 * Start method is empty, so the component does nothing at run time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Obsolete3
{
    public class Obsolete_UiLighting3 : MonoBehaviour
    {
        [SerializeField]
        private Button[] _buttonsSelectLight;

        [SerializeField]
        private GameObject _lightTemplate;

        [SerializeField]
        private VirtualStudio.Ui.UiButtonGroup _presetButtons;

        [SerializeField]
        private Slider _sliderHue;

        [SerializeField]
        private Slider _sliderSat;

        [SerializeField]
        private Slider _sliderIntensity;

        [SerializeField]
        private Slider _sliderShadows;

        [SerializeField]
        private Slider _sliderTurn;

        [SerializeField]
        private Slider _sliderTilt;

        [SerializeField]
        private Slider _sliderAngle;

        [SerializeField]
        private Slider _sliderRange;

        [SerializeField]
        private Image _imageSat;

        private List<GameObject> _lightItems = new List<GameObject>();

        private float _hue;
        private float _sat;
        private float _val;

        private void Start()
        {
        }
    }
}
