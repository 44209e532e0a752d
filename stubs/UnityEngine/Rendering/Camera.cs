// Stand-in for UnityEngine.Camera, Light and LensFlare (Unity engine, not available here): nothing is lit, and a camera
// renders only the UI images under it into its target texture; the components hold their settings (serialized, so
// Instantiate copies them), and Camera.main is the first camera created that is active and enabled.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _cameras = new List<Camera>();

        public Camera()
        {
            _cameras.Add(this);
        }

        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private RenderTexture _targetTexture;

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        public static Camera main
        {
            get
            {
                _cameras.RemoveAll(camera => camera.destroyed);
                foreach (Camera camera in _cameras)
                {
                    if (camera.gameObject != null && camera.isActiveAndEnabled) return camera;
                }
                return null;
            }
        }

        // Clears the target texture and draws each shown RawImage under this camera over it (UI layout is not computed,
        // so an image fills the target).
        public void Render()
        {
            if (IsNull(_targetTexture)) return;
            RenderTexture active = RenderTexture.active;
            _targetTexture.pixels = Texture.Blank(_targetTexture.width, _targetTexture.height);
            foreach (UI.RawImage image in GetComponentsInChildren<UI.RawImage>())
            {
                if (image.isActiveAndEnabled) Graphics.Blit(image.texture, _targetTexture);
            }
            RenderTexture.active = active;
        }

        static Camera()
        {
            Engine.OnReset(() => _cameras.Clear());
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private float _intensity = 1f;
        [SerializeField] private float _range = 10f;
        [SerializeField] private float _shadowStrength = 1f;
        [SerializeField] private float _spotAngle = 30f;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        public float range
        {
            get { return _range; }
            set { _range = value; }
        }

        public float shadowStrength
        {
            get { return _shadowStrength; }
            set { _shadowStrength = value; }
        }

        public float spotAngle
        {
            get { return _spotAngle; }
            set { _spotAngle = value; }
        }
    }

    public class LensFlare : Behaviour
    {
    }
}
