/*
 * Rebuilds the motion clip widgets on the timeline each time the motion sequence is updated or the
 * timeline is zoomed. Each rebuild clears the previous widgets through Extensions3.ClearAll. It
 * then clones the hidden template once for every part in MotionAiCompute3._sequenceParts, and
 * UiMotionAiClip3.Configure places and sizes each clone.
 */
using System.Collections.Generic;
using UnityEngine;
using VirtualStudio3.Base3;
using VirtualStudio3.MotionAi3;

namespace VirtualStudio3.Ui3.Timeline
{
    public class UiDrawMotions3 : MonoBehaviour
    {
        [SerializeField]
        private GameObject _template;

        private readonly List<GameObject> _items = new List<GameObject>();

        private void Awake()
        {
            MotionAiCompute3.onMotionSequenceUpdated.AddListener(Draw);
            ApiEvents3.onTimelineZoom.AddListener(Draw);

            // The template stays hidden, so only the clones show on the track.
            _template.SetActive(false);
        }

        private void OnDestroy()
        {
            MotionAiCompute3.onMotionSequenceUpdated.RemoveListener(Draw);
            ApiEvents3.onTimelineZoom.RemoveListener(Draw);
        }

        private void Draw()
        {
            Extensions3.ClearAll(_items);
            foreach(MotionSequencePart3 sequencePart in MotionAiCompute3._sequenceParts)
            {
                // Each clone goes under the template's parent so it sits in the same track
                // container.
                GameObject go = Instantiate(_template, _template.transform.parent);
                go.SetActive(true);
                _items.Add(go);
                go.GetComponent<UiMotionAiClip3>().Configure(sequencePart);
            }
        }

    }
}
