using UnityEngine;

namespace VirtualStudio
{
    /// <summary>
    ///         In Start() get the camera transform and youre own data (position and renderer),
    ///         in Update() enable renderer only when camera position is higher then objects.
    ///         Thats all.
    ///
    ///         ExecuteInEditMode tag is just to watch result without running the game.
    /// </summary>
    [ExecuteInEditMode]
    public class ReflectionFrustumSave3 : MonoBehaviour
    {
        private Transform _cameraTransform;
        private Transform _transform;
        private Renderer _renderer;

        private void Start()
        {
            // The main camera is looked up once here, so a camera that becomes main later is not
            // followed.
            _cameraTransform = Camera.main.transform;
            _transform = transform;
            _renderer = GetComponent<Renderer>();
        }

        private void Update()
        {
            // Equal heights count as below, so the renderer is hidden when the camera is level
            // with the object.
            _renderer.enabled = _cameraTransform.position.y > _transform.position.y;
        }
    }
}
