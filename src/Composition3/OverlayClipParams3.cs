/*
 * Serializable keying and opacity settings for an overlay clip.
 */
using System;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class OverlayClipParams3
    {
        public float removeBlack;
        public bool keyActive;
        public float opacity = 1;
    }
}
