/*
 * Shows a popup list of the studio counters, each row with its name, a rendered preview icon and a
 * checkmark on the current choice, and reports a clicked row's index to the caller. Awake
 * registers the scene's component as the static instance, so Open works only after that component
 * has awoken. Open stores the callback, shows the panel and builds rows from the hidden template.
 * Clicking a row moves the checkmark first and then invokes the stored callback.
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
    public class UICounterBrowser3 : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static Open reaches the scene component through it.
        /// </summary>
        static UICounterBrowser3 _instance;
        [SerializeField] GameObject _viewport;
        [SerializeField] GameObject _template;
        [SerializeField] Button _buttonClose;
        [SerializeField] Button _buttonClosePanel;
        /// <summary>
        /// Row clones in the same order as StudioSystem3.counters, so a row's position in this list
        /// equals its counter index.
        /// </summary>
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

        public static void Open(int selectedCounterIndex, UnityAction<int> onSelect)
        {
            _instance._onSelect = onSelect;
            _instance._viewport.SetActive(true);
            _instance.BuildView(selectedCounterIndex);
        }

        private void BuildView(int selectedCounterIndex)
        {
            Extensions3.ClearAll(_items);

            var allCounters = StudioSystem3.counters;

            for (var i = 0; i < allCounters.Length; i++)
            {
                // Per-iteration copy, so each click delegate captures its own row index rather
                // than the loop variable's final value.
                var index = i;
                var counter = allCounters[i];
                var go = Instantiate(_template, _template.transform.parent);
                go.SetActive(true);
                _items.Add(go);

                // Underscores become spaces for display, e.g. "Wood_Counter" shows as "Wood
                // Counter".
                var name = counter.name.Replace("_", " ");
                go.transform.Find("Label").GetComponent<TMP_Text>().text = name;
                go.transform.GetComponent<Button>().onClick.AddListener
                (
                    delegate { UpdateCheckmarks(index); _onSelect.Invoke(index); }
                );
                // Only the row equal to selectedCounterIndex starts checked; an index outside the
                // array checks no row.
                go.transform.Find("Icon/Checkmark").gameObject.SetActive(selectedCounterIndex == index);

                var icon = CounterIconRenderer3.RenderCounterIcon(counter.gameObject);
                go.transform.Find("Icon/Preview").GetComponent<RawImage>().texture = icon;
            }
        }

        /// <summary>
        /// Checks the row at index and clears every other row, so the list shows the new choice
        /// before the callback runs.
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
