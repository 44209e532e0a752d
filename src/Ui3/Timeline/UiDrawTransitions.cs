/*
 * Draws the transition widgets for one clip type, chosen in the inspector. At Start, and whenever
 * doUpdateTransitions fires (UiTimeline3 raises it on every zoom), it clears the old widgets. It
 * then reads this type's list from TransitionsSystem3.transitions and clones the hidden template
 * for each transition, and UiTransitionClip.Draw lays each clone out.
 */
using System.Collections.Generic;
using UnityEngine;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Dve3;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiDrawTransitions : MonoBehaviour
    {
        [SerializeField]
        private GameObject _transitionTemplate;

        [SerializeField]
        private CompositionClipType3 _clipType;

        private readonly List<GameObject> _items = new List<GameObject>();

        private void Awake()
        {
            _transitionTemplate.SetActive(false);

            // The listener is added in Awake, but the first draw waits until Start.
            ApiEvents3.doUpdateTransitions.AddListener(UpdateTransitionsUi);
        }

        private void OnDestroy()
        {
            ApiEvents3.doUpdateTransitions.RemoveListener(UpdateTransitionsUi);
        }

        private void Start()
        {
            UpdateTransitionsUi();
        }

        private void UpdateTransitionsUi()
        {
            Extensions3.ClearAll(_items);
            List<DveTransition3> transitions = Composition3.TransitionsSystem3.transitions[_clipType];

            foreach(DveTransition3 transition in transitions)
            {
                // On the Actor track, Cross transitions get no widget; every other transition
                // type, and every transition on the other tracks, is drawn.
                if(_clipType == CompositionClipType3.Actor && 
                   transition.type == DveTransitionType3.Cross) continue;

                GameObject go = Instantiate(_transitionTemplate, _transitionTemplate.transform.parent);
                go.SetActive(true);
                _items.Add(go);
                go.GetComponent<UiTransitionClip>().Draw(transition);
            }
        }
    }
}
