/*
 * Serializable timing and state settings for one clip. The end frame is derived as start plus
 * duration, so only those two are stored.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using VirtualStudio3.Dve3;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class ClipParams3
    {
        public string name;

        /// <summary>
        /// Start-frame of the clip
        /// </summary>
        public int startFrame;

        /// <summary>
        /// Length in frames. Start 100 with duration 50 gives endFrame 150, and ClipUpdater3 counts
        /// frames 100 to 149 as in range.
        /// </summary>
        public int duration = 100;

        /// <summary>
        /// End-frame of the clip
        /// </summary>
        public int endFrame => startFrame + duration;

        public int startTransitionFrames = 30;
        public int endTransitionFrames = 30;

        public int userStartTransitionFrames = 30;
        public int userEndTransitionFrames = 30;

        public bool isActive = true;
        public bool isLocked;
    }
}
