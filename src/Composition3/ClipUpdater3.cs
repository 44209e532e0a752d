/*
 * Tracks, per clip type, which clips and which DVE transition fall on the current frame, and
 * switches clips on or off as the playhead moves. On doUpdateClips it rebuilds that state for the
 * Actor, Display and Overlay types, and on onPreparePlay it seeks the media of their active clips.
 * The static getters expose the result to other systems such as DveSystem3, which reads it when
 * drawing. All state is static, so every instance of this component writes the same tables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Base3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Project3;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Composition3
{
    public class ClipUpdater3 : MonoBehaviour
    {
        /// <summary>
        /// Whether at least one active clip of the type covers the current frame. The None, Motion
        /// and Marker entries are never updated here and stay false.
        /// </summary>
        private static readonly Dictionary<CompositionClipType3, bool> _hasClips =
            new Dictionary<CompositionClipType3, bool>()
            {
                {CompositionClipType3.None, false},
                {CompositionClipType3.Motion, false},
                {CompositionClipType3.Actor, false},
                {CompositionClipType3.Display, false},
                {CompositionClipType3.Overlay, false},
                {CompositionClipType3.Marker, false},
            };

        /// <summary>
        /// Two slots per type: slot 0 gets the first in-range clip in list order and slot 1 the
        /// next. A third in-range clip overwrites slot 1.
        /// </summary>
        private static readonly Dictionary<CompositionClipType3, CompositionClip3[]> _currentClips =
            new Dictionary<CompositionClipType3, CompositionClip3[]>()
            {
                {CompositionClipType3.None, new CompositionClip3[2]},
                {CompositionClipType3.Motion, new CompositionClip3[2]},
                {CompositionClipType3.Actor, new CompositionClip3[2]},
                {CompositionClipType3.Display, new CompositionClip3[2]},
                {CompositionClipType3.Overlay, new CompositionClip3[2]},
                {CompositionClipType3.Marker, new CompositionClip3[2]},
            };

        /// <summary>
        /// Only Actor, Display and Overlay have keys, so looking up any other type in this table or
        /// in _hasTransition throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CompositionClipType3, DveTransition3> _currentTransition =
            new Dictionary<CompositionClipType3, DveTransition3>()
            {
                {CompositionClipType3.Actor, null},
                {CompositionClipType3.Display, null},
                {CompositionClipType3.Overlay, null},
            };

        private static readonly Dictionary<CompositionClipType3, bool> _hasTransition =
            new Dictionary<CompositionClipType3, bool>()
            {
                {CompositionClipType3.Actor, false},
                {CompositionClipType3.Display, false},
                {CompositionClipType3.Overlay, false},
            };

        public static CompositionClip3 currentMarker;

        /// <summary>
        /// Reads the current project's clip lists on every access, so a project switch is picked up
        /// without re-registering.
        /// </summary>
        private static Dictionary<CompositionClipType3, List<CompositionClip3>> _clips =>
            ProjectSystem3.currentProject.clips;

        private void Awake()
        {
            ApiEvents3.doUpdateClips.AddListener(UpdateCurrentClips);
            ApiEvents3.onPreparePlay.AddListener(PrepareAllClipsOnBeginPlay);
        }

        private void OnDestroy()
        {
            ApiEvents3.doUpdateClips.RemoveListener(UpdateCurrentClips);
            ApiEvents3.onPreparePlay.RemoveListener(PrepareAllClipsOnBeginPlay);
        }

        /// <summary>
        /// Only clips marked active in their params are prepared, and each receives the frame
        /// passed with the event so it can seek its media.
        /// </summary>
        private void PrepareAllClipsOnBeginPlay(int frame)
        {
            foreach (CompositionClip3 clip in _clips[CompositionClipType3.Display])
            {
                if (clip.clipParams.isActive) clip.PrepareClipForPlay(frame);
            }

            foreach (CompositionClip3 clip in _clips[CompositionClipType3.Actor])
            {
                if (clip.clipParams.isActive) clip.PrepareClipForPlay(frame);
            }

            foreach (CompositionClip3 clip in _clips[CompositionClipType3.Overlay])
            {
                if (clip.clipParams.isActive) clip.PrepareClipForPlay(frame);
            }
        }

        private void UpdateCurrentClips(int frame)
        {
            UpdateClips(CompositionClipType3.Actor, frame);
            UpdateClips(CompositionClipType3.Display, frame);
            UpdateClips(CompositionClipType3.Overlay, frame);
        }

        private void UpdateClips(CompositionClipType3 clipType, int frame)
        {
            // Both slots and the flag are reset first, so clips from the previous frame never
            // linger.
            _currentClips[clipType][0] = null;
            _currentClips[clipType][1] = null;

            _hasClips[clipType] = false;
            
            foreach (CompositionClip3 clip in _clips[clipType])
            {
                // Clips switched off in their params are deactivated and skipped, so they never
                // fill a slot.
                if (!clip.clipParams.isActive)
                {
                    if (clip.isActive) clip.SetClipActive(false);
                    continue;
                }
                
                // Example: startFrame 100 and duration 50 give relativeFrame 49 at frame 149,
                // which is in range, and 50 at frame 150, which is out of range.
                clip.relativeFrame = frame - clip.clipParams.startFrame;
                clip.isInRange = clip.relativeFrame >= 0 && clip.relativeFrame < clip.clipParams.duration;

                if (clip.isInRange)
                {
                    int index = _currentClips[clipType][0] == null ? 0 : 1;
                    _currentClips[clipType][index] = clip;
                    _hasClips[clipType] = true;
                    // SetClipActive is called only when the state changes, so media players and
                    // actor clips are toggled once per edge rather than on every frame.
                    if (!clip.isActive) clip.SetClipActive(true);
                    clip.UpdateClip();
                }
                else
                {
                    
                    if (clip.isActive) clip.SetClipActive(false);
                }
            }

            // Transitions are tracked only for the three types that have keys in the transition
            // tables.
            if (clipType != CompositionClipType3.Actor && clipType != CompositionClipType3.Display &&
                clipType != CompositionClipType3.Overlay) return;

            _currentTransition[clipType] = null;
            _hasTransition[clipType] = false;
            foreach (DveTransition3 transition in TransitionsSystem3.transitions[clipType])
            {
                // Both ends are inclusive, unlike the clip range. If several transitions match,
                // the last one in the list wins.
                if (frame >= transition.startFrame && frame <= transition.endFrame)
                {
                    _currentTransition[clipType] = transition;
                    _hasTransition[clipType] = true;
                }
            }
        }

        public static bool HasClip(CompositionClipType3 clipType)
        {
            return _hasClips[clipType];
        }

        public static CompositionClip3[] GetClips(CompositionClipType3 clipType)
        {
            return _currentClips[clipType];
        }

        public static bool HasTransition(CompositionClipType3 clipType)
        {
            return _hasTransition[clipType];
        }

        public static DveTransition3 GetTransition(CompositionClipType3 clipType)
        {
            return _currentTransition[clipType];
        }
    }
}
