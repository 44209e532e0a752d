/*
 * Serializable record of an automatic transition: its type, its frame span, and the background and
 * foreground clips it joins.
 */
using System;
using UnityEngine;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class AutoVideoTransition3
    {
        public AutoVideoTransitionType3 type;

        public int startFrame;
        public int endFrame;

        public CompositionClip3 backgroundClip;
        public CompositionClip3 foregroundClip;
    }
}
