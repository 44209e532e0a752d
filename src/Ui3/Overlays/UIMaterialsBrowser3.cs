/*
 * Shows a popup list of the materials for one category, counter or floor, each row with its name,
 * a rendered preview and a checkmark on the current choice, and reports the clicked row's index to
 * the caller. Open picks the material array from StudioSystem3 by category, stores the callback
 * and builds rows from the hidden template. Clicking a row moves the checkmark before the callback
 * runs. The static instance is assigned in Awake, so Open requires that the component has already
 * awoken.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.IconRenderers;
using VirtualStudio3.Studio3;

namespace VirtualStudio3.Ui3.Overlays
{
    public class UIMaterialsBrowser3 : MonoBehaviour
    {
        static UIMaterialsBrowser3 _instance;
        [SerializeField] GameObject _viewport;
        [SerializeField] GameObject _template;
        [SerializeField] Button _buttonClose;
        [SerializeField] Button _buttonClosePanel;
        private List<GameObject> _items = new List<GameObject>();
        private UnityAction<int> _onSelect;

        private void Awake()
        {
            _instance = this;
            _template.SetActive(false);
            _viewport.SetActive(false);
            _buttonClose    .onClick.AddListener(Close);
            _buttonClosePanel.onClick.AddListener(Close);
        }
        
        private void Close()
        {
            _viewport.SetActive(false);
        }

        public static void Open(MaterialCategory category, int selectedMaterialIndex, UnityAction<int> onSelect)
        {
            _instance._onSelect = onSelect;
            _instance._viewport.SetActive(true);

            // Used for any category other than Counter and Floor, which leaves the list with no
            // rows.
            var allMaterials = new Material[0];
            if (category == MaterialCategory.Counter)
            {
                allMaterials = StudioSystem3.counterMaterials;
            }
            else if (category == MaterialCategory.Floor)
            {
                allMaterials = StudioSystem3.floorMaterials;
            }

            _instance.BuildView(allMaterials, category, selectedMaterialIndex);
        }

        private void BuildView(Material[] materials, MaterialCategory category, int selectedMaterialIndex)
        {
            Extensions3.ClearAll(_items);

            for (int i = 0; i < materials.Length; i++)
            {
                // Per-iteration copy, so each click delegate keeps its own index rather than the
                // final loop value.
                var index = i;
                var material = materials[index];
                var go = Instantiate(_template, _template.transform.parent);
                go.SetActive(true);
                _items.Add(go);
                
                // Underscores become spaces for display, e.g. "Dark_Oak" shows as "Dark Oak".
                var name = material.name.Replace("_", " ");
                go.transform.Find("Label").GetComponent<TMP_Text>().text = name;
                go.transform.GetComponent<Button>().onClick.AddListener
                (
                    delegate { UpdateCheckmarks(index); _onSelect.Invoke(index); }
                );
                // Indices are positions in the chosen array; only the row equal to
                // selectedMaterialIndex starts checked.
                go.transform.Find("Icon/Checkmark").gameObject.SetActive(selectedMaterialIndex == index);

                // The category is passed on so the icon renderer can render the material for its
                // category.
                var icon = MaterialIconRenderer3.RenderMaterialIcon(material, category);
                go.transform.Find("Icon/Preview").GetComponent<RawImage>().texture = icon;
            }
        }

        /// <summary>
        /// Checks the row at index and clears the rest; it runs on click before the callback, so
        /// the list reflects the choice immediately.
        /// </summary>
        public void UpdateCheckmarks(int index)
        {
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].transform.Find("Icon/Checkmark").gameObject.SetActive(i == index);
            }
        }
    }
}
