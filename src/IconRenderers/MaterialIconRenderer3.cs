/*
 * Renders a material on a preview model to produce an icon texture, and caches each result by
 * category and material name. As in the counter renderer, a static entry point forwards to the
 * instance registered in Awake. A repeat request returns the cached texture without rendering
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.IconRenderers
{
    public class MaterialIconRenderer3 : MonoBehaviour
    {
        [SerializeField] private int _iconWidth = 256;
        [SerializeField] private int _iconHeight = 256;
        private readonly Dictionary<string, Texture2D> _materialIcons = new Dictionary<string, Texture2D>();
        
        [SerializeField] private Camera _camera;
        [SerializeField] private RenderTexture _renderTexture;
        [SerializeField] private Renderer _iconRenderModel;
        [SerializeField] private Light _light;

        private static MaterialIconRenderer3 _instance;

        #region Unity API

        private void Awake()
        {
            _instance = this;
        }

        #endregion

        public static Texture2D RenderMaterialIcon(Material material, MaterialCategory category)
        {
            return _instance.m_RenderMaterialIcon(material, category);
        }

        private Texture2D m_RenderMaterialIcon(Material material, MaterialCategory category)
        {
            // The cache key joins the category's string form with the material name. Two materials
            // with the same name in one category therefore share one icon, and the first one
            // rendered wins.
            if (!_materialIcons.ContainsKey(category + material.name))
            {
                _light.enabled = true;
                _iconRenderModel.material = material;
                _camera.targetTexture = _renderTexture;
                _camera.Render();
                RenderTexture.active = _renderTexture;
                var icon = new Texture2D(_iconWidth, _iconHeight);
                icon.ReadPixels(new Rect(0, 0, _iconWidth, _iconHeight), 0, 0);
                icon.Apply();
                RenderTexture.active = null;

                _camera.targetTexture = null;
                _light.enabled = false;

                _materialIcons[category + material.name] = icon;
            }

            return _materialIcons[category + material.name];
        }
    }
}
