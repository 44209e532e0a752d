/*
 * Checks how the transitions system builds display-track transitions from clip placement alone,
 * without an engine or a session. Each test puts clips into a fresh project and runs
 * UpdateTransitions. It then compares each transition in order: its type, its frame range, and its
 * background and foreground clips.
 */
using System.Collections.Generic;
using VirtualStudio3.Composition3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Project3;
using Xunit;

namespace VirtualStudio3.Tests
{
    public class TransitionsSystem3Tests
    {
        [Fact]
        public void TouchingAndSeparateClipsEachFadeInAndOut()
        {
            CompositionClip3 first = Clip(0, 100);
            CompositionClip3 touching = Clip(100, 50);
            CompositionClip3 separate = Clip(300, 60);
            // Start and end lengths are set per clip. The other clips use the default of 30
            // frames, as the expected ranges show.
            separate.clipParams.startTransitionFrames = 10;
            separate.clipParams.endTransitionFrames = 20;

            List<DveTransition3> transitions = Transitions(first, touching, separate);

            // Touching clips do not cross, so each of the three gets a start and an end, listed
            // clip by clip. The 50-frame clip's two fades overlap, 100 to 130 and 120 to 150.
            Assert.Equal(6, transitions.Count);
            AssertTransition(transitions[0], DveTransitionType3.Start, 0, 30, null, first);
            AssertTransition(transitions[1], DveTransitionType3.End, 70, 100, first, null);
            AssertTransition(transitions[2], DveTransitionType3.Start, 100, 130, null, touching);
            AssertTransition(transitions[3], DveTransitionType3.End, 120, 150, touching, null);
            AssertTransition(transitions[4], DveTransitionType3.Start, 300, 310, null, separate);
            AssertTransition(transitions[5], DveTransitionType3.End, 340, 360, separate, null);
        }

        [Fact]
        public void AClipInsideAnotherCrossesInAndAnInactiveClipHasNone()
        {
            CompositionClip3 outer = Clip(0, 300);
            CompositionClip3 inner = Clip(100, 50);
            CompositionClip3 inactive = Clip(500, 50);
            inactive.clipParams.isActive = false;

            List<DveTransition3> transitions = Transitions(outer, inner, inactive);

            // The inner clip lies wholly inside the outer one, so it gets one cross over its own
            // range, 100 to 150, instead of fades. The inactive clip adds nothing, which makes
            // three transitions in all.
            Assert.Equal(3, transitions.Count);
            AssertTransition(transitions[0], DveTransitionType3.Start, 0, 30, null, outer);
            AssertTransition(transitions[1], DveTransitionType3.End, 270, 300, outer, null);
            AssertTransition(transitions[2], DveTransitionType3.Cross, 100, 150, outer, inner);
        }

        private static List<DveTransition3> Transitions(params CompositionClip3[] displayClips)
        {
            // A fresh project replaces the static current one, so clips from other tests do not
            // count.
            ProjectSystem3.currentProject = new VirtualStudio3.Project3.Project3();
            ProjectSystem3.currentProject.clips[CompositionClipType3.Display].AddRange(displayClips);
            TransitionsSystem3.UpdateTransitions();
            // The actor list stays empty because only display clips were added.
            Assert.Empty(TransitionsSystem3.transitions[CompositionClipType3.Actor]);
            return TransitionsSystem3.transitions[CompositionClipType3.Display];
        }

        private static CompositionClip3 Clip(int startFrame, int duration)
        {
            return new CompositionClip3
            {
                clipType = CompositionClipType3.Display,
                clipParams = new ClipParams3 { startFrame = startFrame, duration = duration },
                mediaParams = new MediaParams3()
            };
        }

        private static void AssertTransition(DveTransition3 transition, DveTransitionType3 type, int startFrame, int endFrame,
            CompositionClip3 background, CompositionClip3 foreground)
        {
            Assert.Equal(type, transition.type);
            Assert.Equal(startFrame, transition.startFrame);
            Assert.Equal(endFrame, transition.endFrame);
            // Assert.Same checks that the transition holds the very clip objects passed in. Null
            // marks a fade with no clip on that side.
            Assert.Same(background, transition.backgroundClip);
            Assert.Same(foreground, transition.foregroundClip);
        }
    }
}
