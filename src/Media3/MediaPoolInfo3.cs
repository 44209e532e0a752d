/*
 * Serializable summary of a media pool: a size value and an item list that starts empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace VirtualStudio3.Media3
{
    [Serializable]
    public class MediaPoolInfo3
    {
        public float mediaGigaBytes;
        public List<MediaPoolItem3> mediaItems = new List<MediaPoolItem3>();
    }
}
