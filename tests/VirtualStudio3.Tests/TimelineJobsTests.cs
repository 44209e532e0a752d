/*
 * Drives the editor end to end through text commands. Each test opens a fresh 900-frame project in
 * a StartupSession and acts through Do with clicks, keys, slides, drags and typing. Do fails on
 * any command that Controls refuses and on any error logged during the frame it runs. The tests
 * then read the project's clip lists, the transport frame, the motion data, the transitions and
 * the text that Show prints. All of this is static state on the host's classes, so a value is
 * current only after the frame that Do runs. Dispose resets the engine and deletes the data folder
 * the imported files are written into.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Host;
using VirtualStudio3.Media3;
using VirtualStudio3.MotionAi3;
using VirtualStudio3.Project3;
using VirtualStudio3.Timing3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.Timeline;
using Xunit;
using static System.FormattableString;

namespace VirtualStudio3.Tests
{
    public class TimelineJobsTests
    {
        /// <summary>
        /// Path of the first marker clone on the timeline. Commands and Show's text reach the
        /// second clone of the same name by adding "#2".
        /// </summary>
        private const string Marker = "compositionArea/markerTemplate(Clone)";
        private const string MarkerPanel = "UiInspector3/editMarker/viewport/";

        /// <summary>
        /// Starts at the projects manager, then creates and opens a project of 900 frames, the
        /// length the duration slider reports later. The extra Frame lets the editor settle and
        /// fails the test if that frame logs errors.
        /// </summary>
        private static StartupSession Editor()
        {
            var session = new StartupSession(scene: Scenes.ProjectsManager);
            session.OpenInEditor("Timeline Test");
            session.Frame();
            return session;
        }

        private static System.Collections.Generic.List<CompositionClip3> Clips(CompositionClipType3 type)
        {
            // Returns the project's live list, so a read after each Do sees the clips as that
            // command left them.
            return ProjectSystem3.currentProject.clips[type];
        }

        private static T Find<T>(string name) where T : Component
        {
            // Single throws unless exactly one component of type T has the name, so a missing or
            // duplicated object fails the test here.
            return Object.FindObjectsOfType<T>().Single(component => component.name == name);
        }

        [Fact]
        public void MarkersAreAddedAtTheCurrentFrameByButtonAndMenuKeys()
        {
            using StartupSession session = Editor();
            // The button adds a view marker at frame 0, and Alt with N below adds an event marker
            // one frame later, which gives the expected start frames 0 and 1.
            session.Do("click buttonAddMarker");
            session.Do("click buttonNextFrame");
            Assert.Equal(1, TimeBase3.currentFrame);
            session.Do("key LeftAlt+N");

            Assert.Equal(new[] { 0, 1 }, Clips(CompositionClipType3.Marker).Select(clip => clip.clipParams.startFrame));
            Assert.Equal(new[] { "View Marker", "Event Marker" }, Clips(CompositionClipType3.Marker).Select(clip => clip.clipParams.name));
            Assert.Contains(Marker + "#2/textName: Event Marker", session.Show());
            // Each marker starts one sequence part of the motion, so two markers give two parts.
            Assert.Equal(2, MotionAiCompute3._sequenceParts.Count);
            // The assertion expects the event marker at frame 1 to leave the camera where the view
            // marker at frame 0 put it.
            Assert.Equal(MotionAiCompute3.motionFrames[1].cameraPosition, MotionAiCompute3.motionFrames[0].cameraPosition);

            // Menu data that gives the event marker the view marker's key M, with Alt
            MenuCommandsHandler3.popupGroups.SelectMany(popup => popup.menuCommands).Single(entry => entry.command == MenuCommand3.Edit_Add_Event_Marker).key = KeyCode.M;
            session.Do("click buttonNextFrame");
            // With the event marker's entry now also on M, Alt with M resolves to that entry, so
            // the third clip is an event marker at frame 2.
            session.Do("key LeftAlt+M");
            Assert.Equal(new[] { "View Marker", "Event Marker", "Event Marker" }, Clips(CompositionClipType3.Marker).Select(clip => clip.clipParams.name));
        }

        [Fact]
        public void TheMotionCameraRestsWithoutMarkersAndFollowsTheRigOfAViewMarker()
        {
            using StartupSession session = Editor();
            Transform camera = Camera.main.transform;
            // Without markers the main camera rests at (0, 1, -10). The asserts after the marker
            // is switched off and deleted expect it back at this point.
            Assert.Equal(new Vector3(0f, 1f, -10f), camera.position);

            session.Do("click buttonAddMarker");
            // Two decreases step the direction to Far Left, as the next assert reads from the
            // inspector's text.
            session.Do("click " + MarkerPanel + "cgViewSetting/cgViewDirection/buttonDecrease");
            session.Do("click " + MarkerPanel + "cgViewSetting/cgViewDirection/buttonDecrease");
            Assert.Contains("cgViewDirection/textValue: Far Left", session.Show());
            // A line of sight of 1 is the full 5° tilt. The ten steps that follow put the playhead
            // at frame 10, where the camera is read.
            session.Do("slide cgSliderLineOfSight 1");
            for (int i = 0; i < 10; i++) session.Do("click buttonNextFrame");

            // Actor target at (0, 1.2, 0), large view quad 2 high, field of view 35: boom b = 1 / tan 17.5°;
            // far left turns 30° (t), a full line of sight tilts 5° (a): the camera sits at
            // (-b sin t, 1.2 + b cos t sin a, -b cos t cos a), turned by Rx(a) Ry(t).
            float b = 1f / System.MathF.Tan(17.5f * Mathf.Deg2Rad), t = 30f * Mathf.Deg2Rad, a = 5f * Mathf.Deg2Rad;
            // With b ≈ 3.1716, sin t = 0.5 and cos t ≈ 0.8660, the expected position comes to
            // about (-1.586, 1.439, -2.736).
            var position = new Vector3(-b * System.MathF.Sin(t), 1.2f + b * System.MathF.Cos(t) * System.MathF.Sin(a), -b * System.MathF.Cos(t) * System.MathF.Cos(a));
            // x, y and z split the turn Rx(a) Ry(t) into Euler angles the way Unity's eulerAngles
            // does. Here they come to about 4.33°, 30.09° and 2.51°.
            float x = System.MathF.Asin(System.MathF.Cos(t) * System.MathF.Sin(a));
            float y = System.MathF.Atan(System.MathF.Tan(t) / System.MathF.Cos(a));
            float z = System.MathF.Atan(System.MathF.Sin(x) * System.MathF.Tan(y));
            Assert.Equal(10, TimeBase3.currentFrame);
            Vector3 angles = camera.eulerAngles;
            // Dividing by Deg2Rad turns radians into the degrees that eulerAngles reports.
            float[] expected = { position.x, position.y, position.z, x / Mathf.Deg2Rad, y / Mathf.Deg2Rad, z / Mathf.Deg2Rad };
            float[] actual = { camera.position.x, camera.position.y, camera.position.z, angles.x, angles.y, angles.z };
            for (int i = 0; i < expected.Length; i++)
            {
                // The first three values are positions, compared to 1e-4. The last three are
                // angles in degrees, compared to 1e-3.
                Assert.Equal(expected[i], actual[i], i < 3 ? 1e-4f : 1e-3f);
            }
            // 35 is the field of view that the boom length b above was derived from.
            Assert.Equal(35f, Camera.main.fieldOfView);

            // Switching the marker off drops its view, so the camera returns to rest. Switching it
            // on again restores the rig position.
            session.Do("click " + MarkerPanel + "cgClipParams/toggleActive");
            Assert.Equal(new Vector3(0f, 1f, -10f), camera.position);
            session.Do("click " + MarkerPanel + "cgClipParams/toggleActive");
            Assert.Equal(position.x, camera.position.x, 1e-4f);
            // Backspace deletes the marker being edited, which leaves no marker and the camera at
            // rest.
            session.Do("key Backspace");
            Assert.Equal(new Vector3(0f, 1f, -10f), camera.position);
        }

        [Fact]
        public void ClipsAreSelectedWithShiftDeselectedWithEscapeAndDeletedWithBackspace()
        {
            using StartupSession session = Editor();
            session.Do("click buttonAddMarker");
            // Shift with next frame jumps 30 frames, as the transport test shows, so the second
            // marker lands at 30. After it is added, only that newest marker is selected.
            session.Do("hold LeftShift click buttonNextFrame");
            session.Do("click buttonAddMarker");
            Assert.Single(ClipSelection3.selection);

            // Shift-clicking the first marker's select button adds it to the selection instead of
            // replacing it, so both markers are selected and flagged.
            session.Do("hold LeftShift click " + Marker + "/buttonSelect");
            Assert.Equal(2, ClipSelection3.selection.Count);
            Assert.True(Clips(CompositionClipType3.Marker).All(clip => clip.isSelected));
            session.Do("hold LeftShift click " + Marker);
            Assert.Equal(Clips(CompositionClipType3.Marker)[0], ClipSelection3.selection.Single());

            // Escape clears the whole selection.
            session.Do("key Escape");
            Assert.Empty(ClipSelection3.selection);

            // Selecting the marker at frame 0 also moves the playhead from 30 back to that
            // marker's start.
            Select(session, Clips(CompositionClipType3.Marker)[0]);
            Assert.Equal(0, TimeBase3.currentFrame);
            // Backspace deletes the selected marker. The one left starts at 30, the deleted
            // marker's item is gone from Show, and the single sequence part still starts at frame
            // 0 rather than 30.
            session.Do("key Backspace");
            Assert.Equal(30, Clips(CompositionClipType3.Marker).Single().clipParams.startFrame);
            Assert.DoesNotContain(Marker + "#2", session.Show());
            Assert.Equal(0, MotionAiCompute3._sequenceParts.Single().startFrame);

            Select(session, Clips(CompositionClipType3.Marker)[0]);
            // Delete removes a selected clip as Backspace does.
            session.Do("key Delete");
            Assert.Empty(Clips(CompositionClipType3.Marker));
            Assert.DoesNotContain(Marker, session.Show());
        }

        private static void Select(StartupSession session, CompositionClip3 clip)
        {
            // Invokes the clip's select button directly with no key held. The Frame after it lets
            // the timeline and inspector update and fails the test on logged errors.
            UiTimeline3.timelineClips[clip.uid].transform.Find("buttonSelect").GetComponent<Button>().onClick.Invoke();
            session.Frame();
        }

        [Fact]
        public void SpacePlaysUntilTheEndAndTheTransportStepsAndJumps()
        {
            using StartupSession session = Editor();
            session.Do("click buttonNextFrame");
            // One step from 0 gives 1, and shift with next frame adds 30 more, which gives 31.
            session.Do("hold LeftShift click buttonNextFrame");
            Assert.Equal(31, TimeBase3.currentFrame);
            session.Do("click buttonPreviousFrame");
            Assert.Equal(30, TimeBase3.currentFrame);
            Assert.Contains("UiTransport3/textFrame: 30", session.Show());

            session.Do("slide UiTimeSlider/sliderFrame 880");
            Assert.Equal(880, TimeBase3.currentFrame);

            session.Do("key Space");
            session.RunUntil(() => TimeBase3.isPlaying, "play");
            int frame = TimeBase3.currentFrame;
            // While playing, each engine frame advances the playhead by exactly one frame.
            session.Frame();
            Assert.Equal(frame + 1, TimeBase3.currentFrame);
            session.RunUntil(() => !TimeBase3.isPlaying, "the end");
            // Playback stops by itself near the end of the 900-frame project, and the test expects
            // it to stop at 898.
            Assert.Equal(898, TimeBase3.currentFrame);

            session.Do("key Space");
            session.RunUntil(() => TimeBase3.isPlaying, "play");
            // Stop halts playback at once, and the start button below returns the playhead to 0.
            session.Do("click buttonStop");
            Assert.False(TimeBase3.isPlaying);
            session.Do("click buttonStartFrame");
            Assert.Equal(0, TimeBase3.currentFrame);
        }

        [Fact]
        public void TheMaximizedViewOpensAndClosesWithEscape()
        {
            using StartupSession session = Editor();
            // Opening the maximized view adds its viewport to Show's text, and Escape removes it
            // again.
            session.Do("click UiMaximizeView3/buttonOpen");
            Assert.Contains("UiMaximizeView3/viewport", session.Show());
            session.Do("key Escape");
            Assert.DoesNotContain("UiMaximizeView3/viewport", session.Show());
        }

        [Fact]
        public void ZoomAndTheEndHandleRedrawTheTimelineAndSetTheProjectLength()
        {
            using StartupSession session = Editor();
            session.Do("click buttonAddMarker");
            Assert.Contains("UiDurationSlider3/textInfo: 900", session.Show());

            session.Do("slide sliderZoom 0.5");
            // A zoom of 0.5 gives 15.5 pixels a frame, and the composition area widens to cover
            // the whole project: 900 × 15.5 = 13950 pixels.
            Assert.Equal(15.5f, UiTimeline3.pixelsPerFrame);
            Assert.Equal(900 * 15.5f, ((RectTransform)Find<UiTimeline3>("UiTimeline3").transform.Find("compositionArea")).sizeDelta.x);

            // 4650 pixels at 15.5 a frame is 300 frames, so the end handle shortens the project
            // from 900 to 600. The single sequence part takes the same length.
            session.Do("drag UiDurationSlider3/handle -4650 0");
            Assert.Equal(600, ProjectSystem3.currentProject.projectSettings.projectDurationFrames);
            Assert.Equal(600, MotionAiCompute3._sequenceParts.Single().durationFrames);
            Assert.Contains("UiDurationSlider3/textInfo: 600", session.Show());

            // Control with 4 opens the panel that holds the project duration field. Typing 450
            // there sets the length, and the slider's text follows.
            session.Do("key LeftControl+Alpha4");
            session.Do("type cgProjectDuration/inputField 450");
            Assert.Contains("UiDurationSlider3/textInfo: 450", session.Show());
            // 155 pixels is 10 frames at 15.5 a frame, so 450 becomes 460.
            session.Do("drag UiDurationSlider3/handle 155 0");
            Assert.Equal(460, ProjectSystem3.currentProject.projectSettings.projectDurationFrames);

            // A drag far past the start stops at 30 frames. Playing from there still reaches the
            // end and stops.
            session.Do("drag UiDurationSlider3/handle -100000 0");
            Assert.Equal(30, ProjectSystem3.currentProject.projectSettings.projectDurationFrames);
            Assert.Contains("UiDurationSlider3/textInfo: 30", session.Show());
            session.Do("key Space");
            session.RunUntil(() => TimeBase3.isPlaying, "play");
            session.RunUntil(() => !TimeBase3.isPlaying, "the end");
        }

        private static void ImportImage(StartupSession session)
        {
            // The PNG goes into the session's data folder, which Dispose deletes. Import presses
            // the image import keys and waits until the pool gains an item.
            string png = Path.Combine(session.DataFolder, "image.png");
            File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
            session.Import("LeftControl+LeftAlt+I", png);
        }

        // The pool's item sits at (0, 0), the tracks' rows 100 px apart below it; an item lands 150 px left of where
        // it is let go.
        private static void Drop(StartupSession session, int track, int frame)
        {
            // Invariant keeps a decimal point in the offsets in any culture. At 8.25 pixels a
            // frame, track 1 and frame 100 give a drag of 975 by -100. Track 0 leads to the actor
            // row and track 1 to the display row.
            session.Do(Invariant($"drag UiMediaPool3/mediaItemTemplate(Clone) {150f + frame * UiTimeline3.pixelsPerFrame} {-100 * track}"));
        }

        [Fact]
        public void DroppedMediaItemsBecomeClipsWhoseOverlapsGiveTransitions()
        {
            using StartupSession session = Editor();
            ImportImage(session);
            // The image becomes a single display clip at frame 100, with a media player under its
            // uid and a label taken from the file name.
            Drop(session, 1, 100);
            CompositionClip3 first = Clips(CompositionClipType3.Display).Single();
            Assert.Equal(100, first.clipParams.startFrame);
            Assert.True(MediaPlayerHandler3.mediaPlayers.ContainsKey(first.uid));
            Assert.Contains("displayClipTemplate(Clone)/textName: image", session.Show());

            // A second clip dropped at 150 overlaps the first. This gives a start transition, a
            // cross over the overlap from 150 to 200, and an end transition.
            Drop(session, 1, 150);
            Assert.Equal(new[] { DveTransitionType3.Start, DveTransitionType3.Cross, DveTransitionType3.End },
                TransitionsSystem3.transitions[CompositionClipType3.Display].Select(transition => transition.type));
            Assert.Equal((150, 200), (TransitionsSystem3.transitions[CompositionClipType3.Display][1].startFrame, TransitionsSystem3.transitions[CompositionClipType3.Display][1].endFrame));

            // The later clip has no player yet.
            CompositionClip3 second = Clips(CompositionClipType3.Display)[1];
            // Dropping the second clip's player and clearing its flag sets up a clip without a
            // player. The slide to 160 then lands inside the cross with that clip.
            MediaPlayerHandler3.mediaPlayers.Remove(second.uid);
            second.hasMediaPlayer = false;
            session.Do("slide UiTimeSlider/sliderFrame 160");

            // The "#2" transition is the cross. Clicking it opens the transition panel and clears
            // the clip selection.
            session.Do("click transitionTemplate(Clone)#2/button");
            Assert.Empty(ClipSelection3.selection);
            Assert.True(Find<Transform>("editTransition").Find("viewport").gameObject.activeSelf);
            session.Do("click cgInvert");
            // Invert on the cross is stored as the later clip's start transition.
            Assert.True(Clips(CompositionClipType3.Display)[1].mediaParams.startTransition.invert);

            // A drop on the overlay track's target places the clip at frame 0, and a drop on track
            // 0 makes an actor clip.
            session.Do("drag UiMediaPool3/mediaItemTemplate(Clone) targetTrackOverlay");
            Assert.Equal(0, Clips(CompositionClipType3.Overlay).Single().clipParams.startFrame);
            Drop(session, 0, 0);
            Assert.Single(Clips(CompositionClipType3.Actor));
        }

        [Fact]
        public void SelectedClipsAreDraggedAndTrimmedUnlessLockedAndTheirParamsEdited()
        {
            using StartupSession session = Editor();
            ImportImage(session);
            Drop(session, 1, 100);
            CompositionClip3 clip = Clips(CompositionClipType3.Display).Single();
            UiTimelineClip3 ui = UiTimeline3.timelineClips[clip.uid];

            // 8.25 px a frame: moved by 20 frames, its start trimmed by 10 and its end by -30.
            const string drag = "drag displayClipTemplate(Clone) ";
            // 165 pixels move the clip 20 frames, from 100 to 120. 82.5 pixels on the left edge
            // trim 10, which gives a start of 130. -247.5 pixels on the right edge take 30 from
            // the end. From a length of 100, that leaves 60.
            session.Do(drag + "165 0");
            session.Do(drag + "82.5 0 left");
            session.Do(drag + "-247.5 0 right");
            Assert.Equal((130, 60), (clip.clipParams.startFrame, clip.clipParams.duration));
            // The clip's view sits at 130 × 8.25 = 1072.5 pixels, and its start transition moved
            // with it.
            Assert.Equal(130 * UiTimeline3.pixelsPerFrame, ((RectTransform)ui.transform).anchoredPosition.x);
            Assert.Equal(130, TransitionsSystem3.transitions[CompositionClipType3.Display][0].startFrame);

            const string panel = "UiInspector3/editDisplayClip/viewport/cgClipParams/";
            // Typing a name in the inspector also renames the clip's label on the timeline.
            session.Do("type " + panel + "inputName Weather map");
            Assert.Contains("displayClipTemplate(Clone)/textName: Weather map", session.Show());
            session.Do("slide UiTimeSlider/sliderFrame 150");
            // Frame 150 lies inside 130 to 190, so the clip's player is active.
            Assert.True(MediaPlayerHandler3.mediaPlayers[clip.uid].isActive);
            session.Do("click toggleActive");
            Assert.False(clip.clipParams.isActive);
            // Once inactive, the clip's player is off and the clip has no transitions, the same
            // case the transition unit tests check.
            Assert.False(MediaPlayerHandler3.mediaPlayers[clip.uid].isActive);
            Assert.Empty(TransitionsSystem3.transitions[CompositionClipType3.Display]);
            session.Do("click toggleLocked");
            // Run is called directly because Do would fail on the refusal. A locked clip cannot be
            // dragged, so its start stays at 130.
            Assert.Equal("Nothing to drag at displayClipTemplate(Clone)", Controls.Run(drag + "165 0"));
            Assert.Equal((true, 130), (clip.clipParams.isLocked, clip.clipParams.startFrame));
        }

        [Fact]
        public void TheMotionLaneRangeSliderSetsTheMarkersMotionRange()
        {
            using StartupSession session = Editor();
            session.Do("click buttonAddMarker");
            session.Do("slide UiTimeSlider/sliderFrame 600");
            // Key M adds the second marker at frame 600, and the direction change then applies to
            // the marker shown in the inspector.
            session.Do("key M");
            session.Do("click " + MarkerPanel + "cgViewSetting/cgViewDirection/buttonDecrease");
            CompositionClip3 first = Clips(CompositionClipType3.Marker)[0];
            Assert.Equal(2, MotionAiCompute3._sequenceParts.Count);
            // Frame 100 is read before the range edit so that the change can be seen afterward.
            MotionFrame3 before = MotionAiCompute3.motionFrames[100];

            // The start edge dragged by half the lane's width, then the end edge by a quarter.
            float width = MotionAiCompute3._sequenceParts[0].durationFrames * UiTimeline3.pixelsPerFrame;
            const string range = "drag UiDrawMotions3/template(Clone)/rangeSlider ";
            // Start and length are fractions of the lane. Moving the start by half the width gives
            // 0.5, and moving the end from 1 to 0.75 leaves a length of 0.75 − 0.5 = 0.25.
            session.Do(range + Invariant($"{width / 2} 0 left"));
            session.Do(range + Invariant($"{-width / 4} 0 right"));

            Assert.Equal((0.5f, 0.25f), (first.motionAiParams.motionStartNormalized, first.motionAiParams.motionLengthNormalized));
            // With the motion now starting halfway, frame 100 holds a different camera position
            // than before.
            Assert.NotEqual(before.cameraPosition, MotionAiCompute3.motionFrames[100].cameraPosition);
            // The motion to the next marker's view starts at frame 300 from where the camera is.
            Assert.Equal(MotionAiCompute3.motionFrames[299].cameraPosition, MotionAiCompute3.motionFrames[300].cameraPosition);

            // On a canvas scaled by two, with the end handle off: a press at the end moves the range by half the pixels.
            Transform lane = StartupSession.Root("UiDrawMotions3").transform;
            // At a scale of two, a drag of width/2 screen pixels is width/4 in the lane. With the
            // end locked, the press on the right edge shifts the whole range: the start goes from
            // 0.5 to 0.25 and the length stays 0.25.
            lane.localScale = Vector3.one * 2f;
            lane.Find("template(Clone)/rangeSlider").GetComponent<CgRangeSlider>().canDragEnd = false;
            session.Do(range + Invariant($"{-width / 2} 0 right"));
            Assert.Equal((0.25f, 0.25f), (first.motionAiParams.motionStartNormalized, first.motionAiParams.motionLengthNormalized));
        }

        [Fact]
        public void MarkInAndOutInTheClipPreviewSetTheClipRangeAndIcon()
        {
            using StartupSession session = Editor();
            string mp4 = Path.Combine(session.DataFolder, "clip.mp4");
            // A header-only MP4 of 8 × 8 pixels with 60 frames at 30 fps is enough for the import
            // and gives the clip its default range of 0 to 60.
            File.WriteAllBytes(mp4, TestMedia.Mp4(8, 8, 60, 30));
            session.Import("LeftControl+LeftAlt+V", mp4);
            session.Do("drag UiMediaPool3/mediaItemTemplate(Clone) targetTrackActor");
            CompositionClip3 clip = Clips(CompositionClipType3.Actor).Single();
            Assert.Equal((0, 60, 60), (clip.mediaParams.inFrame, clip.mediaParams.outFrame, clip.clipParams.duration));

            const string editor = "editActorClip/viewport/cgInOutEditor/";
            // The in/out editor works on a preview player, which must report its media opened
            // before the frame steps.
            session.RunUntil(() => MediaPlayerTmp3.MediaOpened, "the preview");
            for (int i = 0; i < 5; i++) session.Do("click " + editor + "transport/buttonNextFrame");
            Texture2D oldIcon = clip.mediaParams.icon;
            // Marking in after five steps and out after one more gives the range 5 to 6.
            session.Do("click " + editor + "buttonMarkIn");
            session.Do("click " + editor + "transport/buttonNextFrame");
            session.Do("click " + editor + "buttonMarkOut");

            Assert.Equal((5, 6), (clip.mediaParams.inFrame, clip.mediaParams.outFrame));
            // Marking makes a new icon texture, which the timeline clip shows and the project
            // keeps under the icon path.
            Assert.NotSame(oldIcon, clip.mediaParams.icon);
            Assert.Same(clip.mediaParams.icon, UiTimeline3.timelineClips[clip.uid].transform.Find("icon").GetComponent<RawImage>().texture);
            Assert.True(ProjectSystem3.currentProject.icons.ContainsKey(clip.mediaParams.iconPath));

            MediaPlayer3 player = MediaPlayerHandler3.mediaPlayers[clip.uid];
            session.Do("slide UiTimeSlider/sliderFrame 40");
            session.Do("key Space");
            // Playing from 40 reaches 43 while the clip covers that frame, so its player is active
            // and the AVPro player reports playing.
            session.RunUntil(() => TimeBase3.currentFrame == 43, "frame 43");
            Assert.True(clip.isInRange && player.isActive);
            Assert.True(player.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>().Control.IsPlaying());
            while (TimeBase3.currentFrame < 62) session.Frame();
            Assert.False(clip.isInRange || player.isActive);
            // Space pressed again stops playback.
            session.Do("key Space");
            Assert.False(TimeBase3.isPlaying);
        }
    }
}
