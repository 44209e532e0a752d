/*
 * Drives the editor through a StartupSession's text commands (click, slide, type, key, file) and
 * checks that each inspector panel writes its values into the project or clip model and also into
 * the live component that draws them. Each test opens a named project, adds clips or markers
 * through Api3, acts on UI paths under the inspector root, then reads private fields of renderers
 * and systems through Get and shader floats through Float. xUnit builds a new instance for every
 * fact, so each test gets its own session, and Dispose closes it afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.StandIn;
using VirtualStudio3.Actor3;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Host;
using VirtualStudio3.Media3;
using VirtualStudio3.MotionAi3;
using VirtualStudio3.Overlays3;
using VirtualStudio3.PostProcessing3;
using VirtualStudio3.Project3;
using VirtualStudio3.Studio3;
using VirtualStudio3.Ui3.Inspector;
using Xunit;
using static VirtualStudio3.Composition3.CompositionClipType3;

namespace VirtualStudio3.Tests
{
    /// <summary>
    /// Implements IDisposable so xUnit disposes the per-test session when each fact ends, whether
    /// it passed or failed.
    /// </summary>
    public class InspectorJobsTests : System.IDisposable
    {
        /// <summary>
        /// Starts in the projects manager scene; every test first moves into the editor with
        /// OpenInEditor.
        /// </summary>
        private readonly StartupSession _session = new StartupSession(scene: Scenes.ProjectsManager);
        private const string Inspector = "UiInspector3/";
        /// <summary>
        /// The actor panel path is nested under the inspector prefix so that control paths below
        /// can be written relative to it.
        /// </summary>
        private const string ActorPanel = Inspector + "editActorClip/viewport/";

        [Fact]
        public void ActorClipLayoutBaseKeyerAndColourReachTheClipAndTheRenderers()
        {
            _session.OpenInEditor("Actor");
            // Uses the default "clip.png", so the actor clip is built on an 8x8 image pool item.
            CompositionClip3 clip = AddClip(Actor);
            ActorRenderer3[] renderers = Object.FindObjectsOfType<ActorRenderer3>();
            // Takes the renderer whose private _actorIndex is 1, which is the second actor slot.
            ActorRenderer3 second = System.Array.Find(renderers, r => Get<int>(r, "_actorIndex") == 1);
            // In the starting single-actor layout the second actor's viewport is hidden.
            Assert.Equal((ActorVideoLayout3.OneUpperBody, false), (clip.actorParams.videoLayout, Get<GameObject>(second, "_viewport").activeSelf));

            // button1 of the layout group selects TwoUpperBody, which also turns on split and
            // shows the second viewport.
            Click(ActorPanel + "cgVideoLayout/cgVideoLayout/button1");
            Assert.Equal((ActorVideoLayout3.TwoUpperBody, true, true), (clip.actorParams.videoLayout, clip.actorParams.split, Get<GameObject>(second, "_viewport").activeSelf));
            // After switching to actor 2, group edits apply only to that actor, so actor 1 keeps a
            // body size of 1.75 in the next assert.
            Click(ActorPanel + "buttonSetActor2");
            _session.Do("slide " + ActorPanel + "cgGroupActor/cgBodySize 2");
            Click(ActorPanel + "cgGroupActor/cgActorPosition/buttonDecrease");
            ActorBaseSettings3 base2 = clip.actorParams.actorSettings[1].baseSettings;
            Assert.Equal((2f, ActorPosition3.Center, 1.75f), (base2.bodySize, base2.actorPosition, clip.actorParams.actorSettings[0].baseSettings.bodySize));
            // The body size reaches the renderer as a uniform scale: 2 becomes (2, 2, 2) on
            // _sizeTransform.
            Assert.Equal(Vector3.one * 2f, Get<Transform>(second, "_sizeTransform").localScale);

            Click(ActorPanel + "cgGroupActor/cgBackgroundType/button1");
            _session.Do("slide " + ActorPanel + "cgGroupActor/cgKeyForeground 0.4");
            _session.Do("slide " + ActorPanel + "cgGroupActor/cgColorBrightness 2");
            _session.Do("slide " + ActorPanel + "cgGroupActor/cgSharpen 3");
            // The crop sliders live in the separate UiEditCrop dialog that this button opens; its
            // left slider feeds keyer edgeCrop.left.
            Click(ActorPanel + "cgGroupActor/cgCropEdges/buttonOpenCropEditor");
            _session.Do("slide UiEditCrop/viewport/sliderLeft 0.2");
            KeyerSettings3 keyer = clip.actorParams.actorSettings[1].keyerSettings;
            // button1 of the background type group stores BlueScreen.
            Assert.Equal((ActorBackgroundType3.BlueScreen, 0.2f), (keyer.backgroundType, keyer.edgeCrop.left));
            Material key = Get<Material>(second, "_keyMaterial");
            // The keyer, colour and crop values all land on the one _keyMaterial of the second
            // actor's renderer.
            Assert.Equal((0.4f, 2f, 3f, 0.2f), (Float(key, "_KeyForeground"), Float(key, "_Brightness"), Float(key, "_Sharpen"), Float(key, "_CropLeft")));
            Click(ActorPanel + "cgGroupActor/cgCropEdges/buttonCloseCropEditor");

            // Copies actor 2's whole group, switches to actor 1 and pastes, so actor 1 takes the
            // sharpen value of 3.
            Click(ActorPanel + "cgGroupActor/cgGroupMenu/buttonCopy");
            Click(ActorPanel + "buttonSetActor1");
            Click(ActorPanel + "cgGroupActor/cgGroupMenu/buttonPaste");
            // Picks whichever of the first two renderers is not actor 2's, and checks that the
            // pasted sharpen reached its material as well.
            Assert.Equal((3f, 3f), (clip.actorParams.actorSettings[0].colorSettings.sharpen, Float(Get<Material>(renderers[0] == second ? renderers[1] : renderers[0], "_keyMaterial"), "_Sharpen")));
        }

        [Fact]
        public void AudioGroupsOfActorAndMediaClipsReachTheClipParams()
        {
            _session.OpenInEditor("Audio");
            // The image clip is added first; the video clip added next is the last one selected,
            // and that is the clip the sliders edit.
            AddClip(Actor);
            CompositionClip3 actor = AddClip(Actor, "actor.mp4");
            _session.Do("slide " + ActorPanel + "cgGroupAudio/cgVolume -6");
            _session.Do("slide " + ActorPanel + "cgGroupAudio/cgEqLow 2");
            _session.Do("slide " + ActorPanel + "cgGroupAudio/cgCompThreshold -20");
            _session.Do("slide " + ActorPanel + "cgGroupAudio/cgDelay 2");
            var audio = actor.actorAudioParams;
            // The delay slider value 2 is stored as the integer syncDelayFrames, while the other
            // audio values stay floats.
            Assert.Equal((-6f, 2f, -20f, 2), (audio.volume, audio.eqLow, audio.compressorThreshold, audio.syncDelayFrames));

            AddClip(Display);
            CompositionClip3 display = AddClip(Display, "display.mp4");
            _session.Do("slide " + Inspector + "editDisplayClip/viewport/cgGroupAudio/cgVolume -12");
            AddClip(Overlay);
            CompositionClip3 overlay = AddClip(Overlay, "overlay.mp4");
            // A negative delay of -1 is kept as it is, so delays may shift the sync either way.
            _session.Do("slide " + Inspector + "editOverlayClip/viewport/cgGroupAudio/cgDelay -1");
            Assert.Equal((-12f, -1), (display.mediaAudioParams.volume, overlay.mediaAudioParams.syncDelayFrames));
        }

        [Fact]
        public void OverlayClipParamsInOutAndKeyReachTheClipAndTheOverlayMaterialDuringPlayback()
        {
            _session.OpenInEditor("Overlay");
            CompositionClip3 clip = AddClip(Overlay, "overlay.mp4");
            const string panel = Inspector + "editOverlayClip/viewport/";
            // Show returns a text dump of the UI, in which the info line names the imported file.
            Assert.Contains(panel + "cgMediaInfo/textInfo: overlay.mp4", _session.Show());
            _session.Do("type " + panel + "cgClipParams/inputName Lower third");
            _session.Do("slide " + panel + "cgOpacity 0.5");
            _session.Do("slide " + panel + "cgRemoveBlack 0.3");
            Click(panel + "cgKeyActive");
            // Three next-frame steps followed by Mark In set inFrame to 3.
            for (int i = 0; i < 3; i++) Click(panel + "cgInOutEditor/transport/buttonNextFrame");
            Click(panel + "cgInOutEditor/buttonMarkIn");
            Click(panel + "cgClipParams/toggleLocked");
            Assert.Equal(("Lower third", true, 3), (clip.clipParams.name, clip.clipParams.isLocked, clip.mediaParams.inFrame));
            Assert.Equal((0.5f, 0.3f, true), (clip.overlayParams.opacity, clip.overlayParams.removeBlack, clip.overlayParams.keyActive));

            // Space starts playback, and one frame lets OverlaySystem3 push the clip's values into
            // _overlayMaterial, where keyActive true appears as 1f.
            _session.Do("key Space");
            _session.Frame();
            Material overlay = Get<Material>(One<OverlaySystem3>(), "_overlayMaterial");
            Assert.Equal((0.5f, 0.3f, 1f), (Float(overlay, "_OverlayOpacity"), Float(overlay, "_OverlayRemoveBlack"), Float(overlay, "_OverlayKey")));
        }

        [Fact]
        public void TransitionEffectSoftnessInvertAndFlipReachTheClipAndTheDve()
        {
            _session.OpenInEditor("Transition");
            CompositionClip3 clip = AddClip(Display);
            // Opens the display clip's start transition from the transitions track, which shows
            // the editTransition panel.
            Click("UiDrawTransitions Display/transitionTemplate(Clone)/button");
            const string panel = Inspector + "editTransition/viewport/";
            // The third DVE template button selects Wipe, as the next assert shows.
            Click("editTransition/viewport/cgSelectTransition/dveButtonTemplate(Clone)#3");
            _session.Do("slide " + panel + "cgSoftness 0.4");
            Click(panel + "cgInvert");
            Click(panel + "cgFlipH");
            Click(panel + "cgFlipV");
            TransitionParams3 start = clip.mediaParams.startTransition;
            Assert.Equal((DveTransitionEffect3.Wipe, 0.4f, true, true, true), (start.effect, start.softness, start.invert, start.flipH, start.flipV));
            // Only the start transition is edited; the end transition keeps Crossfade.
            Assert.Equal(DveTransitionEffect3.Crossfade, clip.mediaParams.endTransition.effect);

            // Moving to frame 15 and rendering one frame makes DveSystem3 write the transition's
            // values to its blit material, with each true flag read back as 1f.
            Api3.SetCurrentFrame(15);
            _session.Frame();
            Material dve = Get<Material>(One<DveSystem3>(), "_blitMaterialDve");
            Assert.Equal((0.4f, 1f, 1f, 1f), (Float(dve, "_Softness"), Float(dve, "_Invert"), Float(dve, "_FlipH"), Float(dve, "_FlipV")));
        }

        [Fact]
        public void ViewMarkerSettingOffsetMotionAiAndCurveChangeTheMarkerAndTheCameraPath()
        {
            _session.OpenInEditor("Marker");
            Api3.AddViewMarkerAtCurrentFrame();
            _session.Frame();
            // The marker's params object is held by reference, so every later assert sees the
            // panel's edits.
            MotionAiParams3 marker = ClipSelection3.GetLastClipInSelection().motionAiParams;
            const string panel = Inspector + "editMarker/viewport/";
            // Takes the first computed camera position so that it can be shown to change once the
            // view setting is edited.
            Vector3 before = MotionAiCompute3.motionFrames[0].cameraPosition;

            // button0, increase, decrease and increase map to Actor, FullView, GoldenRatioLeft and
            // MediumRight in that order.
            Click(panel + "cgViewSetting/cgCenterOfInterest/button0");
            Click(panel + "cgViewSetting/cgViewSize/buttonIncrease");
            Click(panel + "cgViewSetting/cgViewAlignment/buttonDecrease");
            Click(panel + "cgViewSetting/cgViewDirection/buttonIncrease");
            Assert.Equal((CenterOfInterest3.Actor, ViewSize3.FullView, ViewAlignment3.GoldenRatioLeft, ViewDirection3.MediumRight),
                (marker.viewSetting.centerOfInterest, marker.viewSetting.viewSize, marker.viewSetting.viewAlignment, marker.viewSetting.viewDirection));
            Vector3 moved = MotionAiCompute3.motionFrames[0].cameraPosition;
            // Editing the view setting recomputes MotionAiCompute3.motionFrames at once, without a
            // rendered frame.
            Assert.NotEqual(before, moved);

            _session.Do("slide " + panel + "cgViewOffset/cgSliderHeight 0.5");
            _session.Do("slide " + panel + "cgMotionAi/cgSliderStrength 0.8");
            // button4 of the curve selection is Linear.
            Click(panel + "cgSelectCurve/button4");
            Assert.Equal((0.5f, 0.8f, MotionCurveType3.Linear), (marker.viewOffset.height, marker.motionAi.strength, marker.motionCurveType));
            // The offset, strength and curve edits also recompute the camera path.
            Assert.NotEqual(moved, MotionAiCompute3.motionFrames[0].cameraPosition);
        }

        [Fact]
        public void ControlGroupsCopyPasteAndResetAndAMixedSelectionBlocksTheInspector()
        {
            _session.OpenInEditor("Groups");
            const string group = Inspector + "editMarker/viewport/cgViewSetting/";
            Api3.AddViewMarkerAtCurrentFrame();
            _session.Frame();
            // Raises the first marker's view size to FullView, then copies that group.
            Click(group + "cgViewSize/buttonIncrease");
            Click(group + "cgGroupMenu/buttonCopy");
            Api3.SetCurrentFrame(30);
            Api3.AddViewMarkerAtCurrentFrame();
            _session.Frame();
            ViewSetting3 second = ClipSelection3.GetLastClipInSelection().motionAiParams.viewSetting;
            // A marker added fresh at frame 30 starts at LargeView.
            Assert.Equal(ViewSize3.LargeView, second.viewSize);
            Click(group + "cgGroupMenu/buttonPaste");
            // Paste writes the copied FullView into the second marker and the label text follows.
            Assert.Equal(ViewSize3.FullView, second.viewSize);
            Assert.Contains(group + "cgViewSize/textValue: Full View", _session.Show());
            Click(group + "cgGroupMenu/buttonReset");
            // Reset gives WideAngleView, which differs from the LargeView that a new marker got
            // above.
            Assert.Equal(ViewSize3.WideAngleView, second.viewSize);
            Click(Inspector + "editMarker/viewport/cgMotionAi/cgGroupMenu/buttonReset");
            MotionAiValues3 motionAi = ClipSelection3.GetLastClipInSelection().motionAiParams.motionAi;
            // Resetting the motion AI group sets strength 0.5 and speed 0.15.
            Assert.Equal((0.5f, 0.15f), (motionAi.strength, motionAi.speed));

            CompositionClip3 actor = AddClip(Actor);
            // The new actor clip is selected; a shift-click on the marker adds it, leaving two
            // clips of different kinds selected.
            _session.Do("hold LeftShift click markerTemplate(Clone)/buttonSelect");
            Assert.Equal(2, ClipSelection3.selection.Count);
            // A mixed selection shows the blockMultiEdit panel in place of the actor panel.
            Assert.True(Find(Inspector + "blockMultiEdit/viewport").activeInHierarchy);
            Assert.False(Find(Inspector + "editActorClip/viewport").activeInHierarchy);
        }

        [Fact]
        public void StudioFloorCounterLogoBackdropAndBackgroundReachTheStudio()
        {
            _session.OpenInEditor("Studio");
            // Ctrl+1 opens the studio inspector panel.
            _session.Do("key LeftControl+Alpha1");
            const string panel = Inspector + "editStudio/viewport/";
            StudioSetting3 studio = ProjectSystem3.currentProject.studioSetting;
            StudioFloorSettings3 floorSettings = studio.floorSettings;
            Click(panel + "cgFloorSettings/cgFloorMaterial/buttonOpenBrowser");
            // Each floor template carries its own four values; picking the second one leaves
            // materialIndex at 1.
            Click("viewport/template(Clone)");
            Assert.Equal((0.1f, 0.2f, 0.02f, 0.6f), (floorSettings.reflectivity, floorSettings.reflectionBlur, floorSettings.surfaceRelief, floorSettings.brightness));
            Click("viewport/template(Clone)#2");
            Assert.Equal((0.2f, 0.4f, 0.03f, 0.5f), (floorSettings.reflectivity, floorSettings.reflectionBlur, floorSettings.surfaceRelief, floorSettings.brightness));
            _session.Do("slide " + panel + "cgFloorSettings/cgFloorReflectivity 0.5");
            // A blank 4x3 PNG is written to the data folder; Load opens a file dialog that the
            // "file" command answers.
            string image = Path.Combine(_session.DataFolder, "floor.png");
            File.WriteAllBytes(image, new Texture2D(4, 3).EncodeToPNG());
            Click(panel + "cgFloorSettings/cgLoadImage/buttonLoad");
            _session.Do("file " + image);
            // Loading an image turns useImage on, and the later reflectivity edit of 0.5 replaces
            // the template's 0.2.
            Assert.Equal((1, 0.5f, true), (studio.floorSettings.materialIndex, studio.floorSettings.reflectivity, studio.floorSettings.useImage));
            // The floor renderer is reached through StudioSystem3's _floor and then that floor's
            // _renderer.
            Renderer floor = Get<Renderer>(Get<StudioFloor3>(One<StudioSystem3>(), "_floor"), "_renderer");
            // Unity names an instanced material "(Instance)", so the floor has its own copy of the
            // parquet material.
            Assert.Equal(("Floor_Parquet (Instance)", 0.5f), (floor.material.name, Float(floor.material, "_Reflectivity")));
            // The material's _textures map is keyed by property id; the loaded image is 4 wide,
            // like the file written above.
            Assert.Equal(4, Get<Dictionary<int, Texture>>(floor.material, "_textures")[Shader.PropertyToID("_ImageTex")].width);
            Assert.Contains(panel + "cgFloorSettings/cgLoadImage/toggleUseImage: on", _session.Show());
            Click(panel + "cgFloorSettings/cgLoadImage/toggleUseImage");
            // Switching useImage off clears the _ImageTex entry to null.
            Assert.Null(Get<Dictionary<int, Texture>>(floor.material, "_textures")[Shader.PropertyToID("_ImageTex")]);

            _session.Do("slide " + panel + "cgCounterSettings/cgCounterHeight 1.2");
            _session.Do("slide " + panel + "cgCounterSettings/cgCounterAccentHue 0.6");
            StudioCounter3 counter = StudioSystem3.counters[0];
            // A height scale of 1.2 places the counter's renderer at y = 1.2, compared to four
            // decimals.
            Assert.Equal(1.2f, counter.GetComponentInChildren<Renderer>().transform.position.y, 4);
            Click(panel + "cgCounterSettings/cgCounterEnabled");
            Assert.Equal((1.2f, 0.6f, false), (studio.counterSettings.heightScale, studio.counterSettings.accentHue, studio.counterSettings.isActive));
            Assert.Equal(0.6f, Float(Get<Material>(counter, "_accentMaterial"), "_Hue"));
            // Once disabled, the counter has no renderer found by GetComponentsInChildren, which
            // skips inactive objects by default.
            Assert.Empty(counter.GetComponentsInChildren<Renderer>());

            _session.Do("slide " + panel + "cgCounterLogoSettings/cgEmission 0.7");
            using (FileStream png = File.Create(image))
            {
                // Overwrites floor.png with a 2x2 RGBA image of 16 bytes, all 255, so that every
                // stored logo pixel can be checked.
                new StbImageWriteSharp.ImageWriter().WritePng(Enumerable.Repeat((byte)255, 16).ToArray(), 2, 2, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            }
            Click(panel + "cgCounterLogoSettings/cgLoadImage/buttonLoad");
            _session.Do("file " + image);
            // The logo renderer sits at viewport/sizeGroup/logo under the counter and takes the
            // image as _MainTex.
            Texture shown = Get<Dictionary<int, Texture>>(counter.transform.Find("viewport/sizeGroup/logo").GetComponent<Renderer>().material, "_textures")[Shader.PropertyToID("_MainTex")];
            Assert.True(Get<byte[]>(shown, "_pixels").All(b => b == 255));

            _session.Do("slide " + panel + "cgbBackdropSettings/cgEmission 0.3");
            const string background = panel + "cgbBackgroundSettings/";
            _session.Do("slide " + background + "cgWidth 4");
            _session.Do("slide " + background + "cgHeight 2");
            _session.Do("slide " + background + "cgDepthPosition 1");
            Renderer drawn = Get<Renderer>(One<StudioBackgroundImage3>(), "_renderer");
            Bounds flat = drawn.bounds;
            // With width 4, height 2 and depth 1 the unbent plane is 4 by 2 and flat in z, with
            // its lower edge at 0.2 and its z at 1; values are rounded to four decimals.
            Assert.Equal(new[] { 4f, 2f, 0f, 0.2f, 1f }, new[] { flat.size.x, flat.size.y, flat.size.z, flat.min.y, flat.min.z }.Select(v => (float)System.Math.Round(v, 4)));
            _session.Do("slide " + background + "cgBend 0.5");
            // A bend of 0.5 curves the plane, so its x extent drops below 3.5 and its z depth
            // grows past 0.5; the size is printed if this fails.
            Assert.True(drawn.bounds.size.x < 3.5f && drawn.bounds.size.z > 0.5f, drawn.bounds.size.ToString());
            Assert.Equal((0.7f, 0.3f, 0.5f), (studio.logoSettings.emission, studio.backdropSettings.emission, studio.backgroundImageSettings.bend));
        }

        [Fact]
        public void LightingPresetsBlendLightsEditCopyPasteShadowsAndRigReachTheLights()
        {
            _session.OpenInEditor("Lighting");
            // Ctrl+2 opens the lighting panel.
            _session.Do("key LeftControl+Alpha2");
            const string panel = Inspector + "editLighting/viewport/";
            Project3.Project3 project = ProjectSystem3.currentProject;
            // The test treats _studioLights[0] as the center light whose Light component it
            // watches.
            StudioLight3[] lights = Get<StudioLight3[]>(One<LightingSystem3>(), "_studioLights");
            Light center = Get<Light>(lights[0], "_light");
            // Selects preset 2 and runs 65 frames so the blend towards it finishes before the
            // sliders are moved.
            Click(panel + "cgSetPreview/button2");
            for (int i = 0; i < 65; i++) _session.Frame();
            _session.Do("slide " + panel + "cgBrightness 1.2");
            _session.Do("slide " + panel + "cgTurn 45");
            _session.Do("slide " + panel + "cgTilt 30");
            // The edits go to preset 2's Center group, which lightGroupIndex 2 confirms is active.
            Assert.Equal((2, 1.2f), (project.lightGroupIndex, project.lightParams[2].groupLightParams[LightGroup3.Center].intensity));
            Vector3 aim = center.transform.TransformDirection(new Vector3(0f, 0f, 1f));
            // Turn 45 and tilt 30 aim the forward vector at x = sin45·cos30 ≈ 0.6124, y = -sin30 =
            // -0.5 and z = cos45·cos30 ≈ 0.6124.
            Assert.Equal(new[] { 1.2f, 0.6124f, -0.5f, 0.6124f }, new[] { center.intensity, aim.x, aim.y, aim.z }.Select(v => (float)System.Math.Round(v, 4)));

            Click(panel + "buttonCopyLightSettings");
            // Pastes the copied center settings onto light 1, which is the FrontLeft group, so it
            // takes intensity 1.2.
            Click(panel + "cgSetLight/button1");
            Click(panel + "buttonPasteLightSettings");
            Assert.Equal(1.2f, project.lightParams[2].groupLightParams[LightGroup3.FrontLeft].intensity);
            // Copies the whole light group of preset 2 for pasting into another preset further
            // down.
            Click(panel + "buttonCopyLightGroup");

            Click(panel + "cgSetPreview/button0");
            float start = project.lightParams[0].groupLightParams[LightGroup3.Center].intensity;
            // Straight after the switch the intensity lies strictly between the two presets'
            // values, so the change is blended rather than set.
            Assert.InRange(center.intensity, System.Math.Min(start, 1.2f) + 0.001f, System.Math.Max(start, 1.2f) - 0.001f);
            for (int i = 0; i < 65; i++) _session.Frame();
            // After the same 65 frames as before, the blend reaches preset 0's value.
            Assert.Equal(start, center.intensity, 4);
            Click(panel + "buttonPasteLightGroup");
            // Pasting the group into preset 0 carries FrontLeft's 1.2 across.
            Assert.Equal(1.2f, project.lightParams[0].groupLightParams[LightGroup3.FrontLeft].intensity);

            Click(panel + "cgCastShadows");
            Click(panel + "cgShowRig");
            // One click on each turns it off, so both start on in this project.
            Assert.Equal((false, false), (project.projectSettings.castShadows, project.projectSettings.showLightRig));
            // Turning shadows off also sets Unity's global QualitySettings.shadows to Disable.
            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            // new bool[5] is five false values, so the rig must have exactly five renderers and
            // each must be disabled.
            Assert.Equal(new bool[5], Get<GameObject>(One<LightingSystem3>(), "_lightRigGraphics").GetComponentsInChildren<Renderer>().Select(r => r.enabled));
        }

        [Fact]
        public void PostProcessingReachesTheVolumeProfileAndTheScopesRunWhileThePanelIsOpen()
        {
            // Keeps the ProjectInfo3 so the same project can be reopened after saving.
            ProjectInfo3 info = _session.OpenInEditor("Post");
            _session.Do("key LeftControl+Alpha3");
            const string panel = Inspector + "editPostProcessing/viewport/";
            Click(panel + "cgGradingEnabled");
            _session.Do("slide " + panel + "cgExposure 1.5");
            _session.Do("slide " + panel + "cgHueShift 90");
            _session.Do("slide " + panel + "cgVignetteIntensity 0.4");
            _session.Do("slide " + panel + "cgBloomIntensity 3");
            var setting = ProjectSystem3.currentProject.postProcessSetting;
            Assert.Equal((1.5f, 90f, 0.4f, 3f), (setting.exposure, setting.hueShift, setting.vignetteIntensity, setting.bloomIntensity));
            PostProcessProfile profile = Get<PostProcessVolume>(One<PostProcessingSystem3>(), "postProcessVolume").profile;
            ColorGrading grading = profile.GetSetting<ColorGrading>();
            // The enabled flag is compared with the stored setting rather than a constant, which
            // keeps the check valid whatever the toggle's start value.
            Assert.Equal((setting.colorGradingEnabled, 1.5f, 90f), (grading.enabled.value, grading.postExposure.value, grading.hueShift.value));
            Assert.Equal((0.4f, 3f), (profile.GetSetting<Vignette>().intensity.value, profile.GetSetting<Bloom>().intensity.value));

            // The scopes component is searched including inactive objects; it runs with a waveform
            // while the panel is open and stops when Ctrl+1 leaves it.
            VideoDebug scopes = One<UiEditPostProcessing3>().GetComponentInChildren<VideoDebug>(true);
            Assert.True(scopes.enabled && scopes.imageWaveForm != null);
            _session.Do("key LeftControl+Alpha1");
            Assert.False(scopes.enabled);

            // The colour-grading monitor has its own scopes, switched by toggleScopes, and needs a
            // postProcessLayer while it is shown.
            VideoDebug monitor = One<UiColorGrading>().GetComponentInChildren<VideoDebug>(true);
            _session.Do("click toggleScopes");
            Assert.True(monitor.enabled && monitor.gameObject.activeInHierarchy && monitor.postProcessLayer != null);
            _session.Do("click toggleScopes");
            Assert.False(monitor.gameObject.activeInHierarchy);

            // Saves, reopens and fetches the profile again, so the exposure is checked on the
            // reloaded volume.
            _session.Do("key LeftControl+S");
            _session.Open(info);
            profile = Get<PostProcessVolume>(One<PostProcessingSystem3>(), "postProcessVolume").profile;
            Assert.Equal(1.5f, profile.GetSetting<ColorGrading>().postExposure.value);
        }

        [Fact]
        public void AControlsGroupCollapsesAndExpandsAndKeepsItsState()
        {
            ProjectInfo3 project = _session.OpenInEditor("Groups");
            const string group = Inspector + "editPostProcessing/viewport/groupScopes/";
            // The group is looked up again on every call, so the check after Restart reads the new
            // scene's object.
            GameObject Scopes() => One<UiEditPostProcessing3>().transform.Find("viewport/groupScopes/controlsGroup").gameObject;
            _session.Do("key LeftControl+Alpha3");
            // The scopes group starts collapsed.
            Assert.False(Scopes().activeSelf);

            Click(group + "buttonSetState");
            Assert.True(Scopes().activeSelf);

            // Restart and reopen show that the expanded state was kept with the project.
            _session.Restart();
            _session.Open(project);
            _session.Do("key LeftControl+Alpha3");
            Assert.True(Scopes().activeSelf);
            Click(group + "buttonSetState");
            Assert.False(Scopes().activeSelf);
        }

        [Fact]
        public void ProjectLengthAndOverlayLogoReachTheProjectAndTheOverlayMaterial()
        {
            _session.OpenInEditor("Settings");
            // Ctrl+4 opens the project settings panel.
            _session.Do("key LeftControl+Alpha4");
            const string panel = Inspector + "editProjectSettings/viewport/";
            ProjectSettings3 settings = ProjectSystem3.currentProject.projectSettings;
            _session.Do("type " + panel + "cgProjectDuration/inputField 600");
            Assert.Equal(600, settings.projectDurationFrames);
            Click(panel + "cgProjectDuration/buttonReset");
            // Reset sets the duration to 30 frames, in the model and in the field's text.
            Assert.Equal(30, settings.projectDurationFrames);
            Assert.Contains(panel + "cgProjectDuration/inputField: 30", _session.Show());

            string logo = Path.Combine(_session.DataFolder, "logo.png");
            // A 5x2 logo is written so that its width can be recognised on the overlay material.
            File.WriteAllBytes(logo, new Texture2D(5, 2).EncodeToPNG());
            _session.Do("slide " + panel + "cgLogoOpacity 0.8");
            Click(panel + "cgLogoLoad/buttonLoad");
            _session.Do("file " + logo);
            Click(panel + "cgLogoLoad/toggleUseImage");
            // The loaded logo is copied into the project's media folder under overlayLogoFileName.
            Assert.True(File.Exists(Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, settings.overlayLogoFileName)));
            Assert.Equal((true, 0.8f), (settings.useOverlayLogo, settings.overlayLogoOpacity));
            Material overlay = One<OverlaysImageEffect3>().material;
            // The overlay image effect material takes the opacity and the logo texture, which is 5
            // wide.
            Assert.Equal((0.8f, 5), (Float(overlay, "_LogoOpacity"), Get<Dictionary<int, Texture>>(overlay, "_textures")[Shader.PropertyToID("_LogoOverlay")].width));
        }

        public void Dispose()
        {
            // Ends the session that this test instance created.
            _session.Dispose();
        }

        private void Click(string path)
        {
            _session.Do("click " + path);
        }

        private static T One<T>() where T : Object
        {
            // Returns the first object Unity finds; with none it throws, and with several which
            // one comes first depends on FindObjectsOfType.
            return Object.FindObjectsOfType<T>()[0];
        }

        private static float Float(Material material, string property)
        {
            // Reads a shader float by its property id from the material.
            return material.GetFloat(Shader.PropertyToID(property));
        }

        private CompositionClip3 AddClip(CompositionClipType3 type, string name = "clip.png")
        {
            // The one 8x8 texture is both the PNG source for image clips and the pool item's icon.
            var image = new Texture2D(8, 8);
            bool video = name.EndsWith(".mp4");
            // A ".mp4" name selects a generated video of 64x36 with 90 frames at 30 fps, matching
            // durationFrames 90; any other name gets the PNG.
            File.WriteAllBytes(Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, name), video ? TestMedia.Mp4(64, 36, 90, 30) : image.EncodeToPNG());
            // Builds the pool item by hand with the file name as uid, so no import runs and the
            // file only needs to exist in the media folder.
            var item = new MediaPoolItem3 { type = video ? MediaType3.Video : MediaType3.Image, uid = name, customName = name, fileName = name, icon = image, durationFrames = 90 };
            // Creates the clip at frame 0; one rendered frame then lets the selection catch up
            // before the last selected clip is returned.
            Api3.CreateClipFromMediaPoolItemAtFrame(type, item, 0);
            _session.Frame();
            return ClipSelection3.GetLastClipInSelection();
        }

        private static GameObject Find(string path)
        {
            // Splits at the first slash only, into a root object name and the rest; the path must
            // contain a slash.
            string[] parts = path.Split('/', 2);
            foreach (GameObject root in Engine.RootObjects())
            {
                // Returns null if no root matches, while a missing child under a matching root
                // makes .gameObject throw.
                if (root.name == parts[0]) return root.transform.Find(parts[1]).gameObject;
            }
            return null;
        }

        private static T Get<T>(object target, string field)
        {
            // Walks up the base types, because GetField on a derived type does not return private
            // fields declared in a base class.
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null) return (T)info.GetValue(target);
            }
            // Throws MissingFieldException when no type in the chain declares the field; a wrong T
            // makes the cast throw.
            throw new System.MissingFieldException(field);
        }
    }
}
