/*
 * Renders a counter object into a texture for use as an icon. The instance registers itself in
 * Awake, and the static RenderCounterIcon forwards to it, so calls need that Awake to have run
 * first. Each call clones the counter and renders it with the serialized camera and light. It then
 * copies the pixels into a new texture and destroys the clone, without caching the result.
 */
using System.Collections.Generic;
using UnityEngine;
using VirtualStudio3.Project3;
using VirtualStudio3.Studio3;

namespace VirtualStudio3.IconRenderers
{
    public class CounterIconRenderer3 : MonoBehaviour
    {
        [SerializeField] private int _iconWidth = 256;
        [SerializeField] private int _iconHeight = 256;
        private readonly Dictionary<string, Texture2D> _materialIcons = new Dictionary<string, Texture2D>();

        [SerializeField] private Camera _camera;
        [SerializeField] private RenderTexture _renderTexture;
        [SerializeField] private GameObject _light;
        [SerializeField] private GameObject _counter;

        private static CounterIconRenderer3 _instance;

        #region Unity API

        private void Awake()
        {
            _instance = this;
        }

        #endregion

        public static Texture2D RenderCounterIcon(GameObject counter)
        {
            return _instance.m_RenderCounterIcon(counter);
        }

        private Texture2D m_RenderCounterIcon(GameObject counter)
        {
            // The method works on a clone parented under this renderer at its origin, so the
            // object that was passed in is left untouched.
            counter = Instantiate(counter, transform);
            counter.transform.localPosition = Vector3.zero;
            var studioCounter = counter.GetComponent<StudioCounter3>();
            if (studioCounter != null)
            {
                studioCounter.DisableReflections();
                studioCounter.SetActive(true);
                studioCounter.Apply(ProjectSystem3.currentProject.studioSetting.counterSettings);
            }

            _light.SetActive(true);
            _camera.targetTexture = _renderTexture;
            _camera.Render();

            if (studioCounter != null)
                studioCounter.SetActive(false);

            // ReadPixels reads from the active render texture, so it must be set first and cleared
            // afterwards. The read area comes from _iconWidth and _iconHeight, not from the render
            // texture's own size.
            RenderTexture.active = _renderTexture;
            var icon = new Texture2D(_iconWidth, _iconHeight);
            icon.ReadPixels(new Rect(0, 0, _iconWidth, _iconHeight), 0, 0);
            icon.Apply();
            RenderTexture.active = null;

            _camera.targetTexture = null;
            _light.SetActive(false);
            Destroy(counter);

            return icon;
        }
    }
}
