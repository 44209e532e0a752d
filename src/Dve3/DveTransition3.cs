/*
 * Holds the data of one transition between a background and a foreground composition clip across a
 * frame range, with its effect settings and selection state.
 */
using VirtualStudio3.Composition3;

namespace VirtualStudio3.Dve3
{
    public class DveTransition3
    {
        public DveTransitionType3 type;
        public int startFrame;
        public int endFrame;
        public DveTransitionEffect3 effect;
        public CompositionClip3 backgroundClip;
        public CompositionClip3 foregroundClip;
        public bool isSelected = false;

        public float softness;
        public bool invert;
        public bool flipH;
        public bool flipV;
    }
}
