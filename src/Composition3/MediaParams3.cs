/*
 * Serializable media settings for a clip: source type, media pool file, icon, in and out frames,
 * length, and start and end transition settings.
 */
using System;
using UnityEngine;
using VirtualStudio3.Dve3;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class MediaParams3
    {
        public MediaType3 type;
        public string mediaPoolFileName;
        public string iconPath;

        public int inFrame;
        public int outFrame;

        public int durationFrames;

        [NonSerialized] public Texture2D icon;

        public readonly TransitionParams3 startTransition = new TransitionParams3();
        public readonly TransitionParams3 endTransition = new TransitionParams3();
    }
}
