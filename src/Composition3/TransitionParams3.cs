/*
 * Serializable look of a DVE transition: the effect (crossfade by default), edge softness, and the
 * invert and flip flags.
 */
using System;
using UnityEngine;
using VirtualStudio3.Dve3;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class TransitionParams3
    {
        public DveTransitionEffect3 effect = DveTransitionEffect3.Crossfade;
        public float softness;
        public bool invert;
        public bool flipH;
        public bool flipV;
    }
}
