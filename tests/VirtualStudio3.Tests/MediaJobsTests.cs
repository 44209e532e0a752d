/*
 * Tests the media pool, soundtrack and audio mixer by driving a StartupSession: each test builds
 * its own session, opens a project named "Media", writes synthetic WAV, PNG or MP4 files into the
 * session's data folder and imports them with a keyboard shortcut followed by a file answer. The
 * checks cover the returned pool item, the files under the project's media and icon folders, the
 * text of the _MediaInfo file, the UI dump from Show, and the live media players and meters.
 * DropOnDisplayTrack turns a pool item into a display clip by dragging it, and SavedProject saves
 * with Ctrl+S and returns the saved text.
 */
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Audio;
using VirtualStudio3.Audio3;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Host;
using VirtualStudio3.Media3;
using VirtualStudio3.Project3;
using VirtualStudio3.Timing3;
using Xunit;

namespace VirtualStudio3.Tests
{
    /// <summary>
    /// Not disposable; each test owns its session in a using declaration instead.
    /// </summary>
    public class MediaJobsTests
    {
        private const string Panel = "UiInspector3/editMediaPoolItem/viewport/";
        private const string Dialog = "UiDialog3/viewport/";

        private static string SavedProject(StartupSession session, ProjectInfo3 project)
        {
            session.Do("key LeftControl+S");
            // Reads the version file named by the first entry of projectVersions.
            return File.ReadAllText(Path.Combine(project.versionsPath, project.projectVersions[0].fileName));
        }

        // A 16-bit WAV, 48 kHz stereo of one second unless told: the first half at one level, the second half at another.
        private static string Wav(StartupSession session, string name, float first, float second, int rate = 48000, int channels = 2, int seconds = 1)
        {
            var samples = new MemoryStream();
            var writer = new BinaryWriter(samples);
            // Samples are counted across interleaved channels, and the first half of that count
            // takes the first level; with the defaults, 96000 samples, the first 48000 at
            // first·32767, so 0.1 gives 3276.
            for (int i = 0; i < rate * channels * seconds; i++) writer.Write((short)((i < rate * channels * seconds / 2 ? first : second) * short.MaxValue));
            var file = new MemoryStream();
            var wav = new BinaryWriter(file);
            wav.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size is the data length plus 36: "WAVE" (4), the fmt chunk header and body
            // (8 + 16) and the data header (8).
            wav.Write(36 + (int)samples.Length);
            wav.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // A fmt chunk of 16 bytes with format tag 1 describes plain PCM.
            wav.Write(16);
            wav.Write((short)1);
            wav.Write((short)channels);
            wav.Write(rate);
            // Byte rate is rate·channels·2 and block align is channels·2, since each sample is two
            // bytes.
            wav.Write(rate * channels * 2);
            wav.Write((short)(channels * 2));
            wav.Write((short)16);
            wav.Write(Encoding.ASCII.GetBytes("data"));
            // The data chunk size is the byte count of the samples written above.
            wav.Write((int)samples.Length);
            wav.Write(samples.ToArray());
            string path = Path.Combine(session.DataFolder, name);
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        private static string Png(StartupSession session, string name, int width, int height)
        {
            string path = Path.Combine(session.DataFolder, name);
            // A new Texture2D of the given size, encoded as PNG; only its size matters to the
            // tests.
            File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
            return path;
        }

        private static string Mp4(StartupSession session, string name, int width, int height, int frames, int fps)
        {
            string path = Path.Combine(session.DataFolder, name);
            // TestMedia.Mp4 takes width, height, frame count and fps in that order.
            File.WriteAllBytes(path, TestMedia.Mp4(width, height, frames, fps));
            return path;
        }

        [Fact]
        public void ImportingAVideoReadsItsSizeFrameRateAndDuration()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");

            // 50 frames at 25 fps give a duration of 2 seconds, with the out point at frame 50.
            MediaPoolItem3 item = session.Import("LeftControl+LeftAlt+V", Mp4(session, "clip.mp4", 640, 360, 50, 25));

            Assert.Equal((MediaType3.Video, 640, 360, 25f, 2f, 50, 0, 50), (item.type, item.width, item.height, item.fps, item.durationSeconds, item.durationFrames, item.inFrame, item.outFrame));
            Assert.True(File.Exists(Path.Combine(project.mediaPath, "clip.mp4")));
            // The icon is saved as the media file name plus ".jpg" in the icons folder.
            Assert.True(File.Exists(Path.Combine(project.iconsPath, "clip.mp4.jpg")));
            Assert.Contains("\"durationFrames\": 50", File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));
            Assert.Contains("mediaItemTemplate(Clone)/textLabel: clip.mp4", session.Show());
            Assert.DoesNotContain("Importing video", session.Show());

            string info = File.ReadAllText(Path.Combine(project.path, "_MediaInfo"));
            // Importing the same file again raises the "Importing video" dialog.
            session.Do("key LeftControl+LeftAlt+V");
            session.Do("file " + Path.Combine(session.DataFolder, "clip.mp4"));
            Assert.Contains("Importing video", session.Show());
            session.Do("click " + Dialog + "buttonCancel");
            session.Frame();
            Assert.DoesNotContain("Importing video", session.Show());
            Assert.Equal(item.uid, MediaFileHandler3.GetMediaItems().Single().uid);
            // Cancelling leaves one item with the same uid and a byte-identical _MediaInfo file.
            Assert.Equal(info, File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));
        }

        [Fact]
        public void ImportingAnImageCopiesItMakesItsIconAndListsItInThePool()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            session.Import("LeftControl+LeftAlt+I", Png(session, "logo.png", 64, 32));

            Assert.True(File.Exists(Path.Combine(project.mediaPath, "logo.png")));
            var icon = new Texture2D(2, 2);
            icon.LoadImage(File.ReadAllBytes(Path.Combine(project.iconsPath, "logo.png.jpg")));
            // The icon comes out 310x174 whatever the source size, here 64x32.
            Assert.Equal((310, 174), (icon.width, icon.height));
            Assert.Contains("\"width\": 64", File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));
            Assert.Contains("mediaItemTemplate(Clone)/textLabel: logo.png", session.Show());
        }

        [Fact]
        public void SelectingAVideoOpensItsPanelToPreviewItAndSetItsInOutAndVolume()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            session.OpenInEditor("Media");
            MediaPoolItem3 item = session.Import("LeftControl+LeftAlt+V", Mp4(session, "clip.mp4", 640, 360, 60, 30));

            session.Do("click UiMediaPool3/mediaItemTemplate(Clone)");
            session.Frame();
            // Clicking the pool entry makes it Api3's selected item and opens its panel.
            Assert.Same(item, Api3.selectedMediaPoolItem);
            Assert.Contains(Panel + "inOutEditor/textName: clip.mp4", session.Show());
            session.Do("click " + Panel + "inOutEditor/transport/buttonPlay");
            for (int i = 0; i < 10; i++) session.Frame();
            // Ten frames of playback are required to advance at least eight frames, which leaves
            // room for start-up delay.
            Assert.True(MediaPlayerTmp3.GetCurrentFrame() >= 8);
            session.Do("click " + Panel + "inOutEditor/transport/buttonPause");
            session.Do("slide " + Panel + "inOutEditor/transport/sliderFrame 12");
            Assert.Contains(Panel + "inOutEditor/transport/textTime: 12", session.Show());
            session.Do("click " + Panel + "inOutEditor/buttonMarkIn");
            session.Do("click " + Panel + "inOutEditor/transport/buttonNextFrame");
            // Mark In at 12, one frame forward, then Mark Out gives in 12 and out 13.
            session.Do("click " + Panel + "inOutEditor/buttonMarkOut");
            session.Do("slide " + Panel + "sliderAudioVolume 0.5");

            Assert.Equal((12, 13, 0.5f), (item.inFrame, item.outFrame, item.audioVolume));
            Assert.Contains(Panel + "sliderAudioVolume/textValue: 50.0 %", session.Show());
            // The volume of 0.5 reaches the preview's AudioSource, which is searched including
            // inactive objects.
            Assert.Equal(0.5f, StartupSession.Root("MediaPlayerTmp3").GetComponentInChildren<AudioSource>(true).volume);
        }

        [Fact]
        public void BackspaceAndThePanelsDeleteButtonRemoveTheSelectedItemAfterOneDialog()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            session.Import("LeftControl+LeftAlt+I", Png(session, "a.png", 8, 8));
            session.Import("LeftControl+LeftAlt+I", Png(session, "b.png", 8, 8));

            // Runs the same steps once with Backspace and once with the panel's delete button,
            // each removing whichever item the click selects.
            foreach (string delete in new[] { "key Backspace", "click " + Panel + "buttonDeleteMediaItem" })
            {
                session.Do("click UiMediaPool3/mediaItemTemplate(Clone)");
                // The name is read before deleting, since the selected item goes away.
                string file = Api3.selectedMediaPoolItem.fileName;
                session.Do(delete);
                Assert.Contains("Do you really want to remove \"" + file + "\"", session.Show());
                session.Do("click " + Dialog + "buttonSubmit");
                session.Frame();

                Assert.False(File.Exists(Path.Combine(project.mediaPath, file)));
                Assert.False(File.Exists(Path.Combine(project.iconsPath, file + ".jpg")));
                Assert.DoesNotContain(file, File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));
                Assert.DoesNotContain("textLabel: " + file, session.Show());
                session.Do("key Backspace");
                // A second Backspace with nothing selected opens no dialog.
                Assert.DoesNotContain(Dialog, session.Show());
            }
            Assert.Empty(MediaFileHandler3.GetMediaItems());
        }

        [Fact]
        public void ASoundtrackIsKeptInTheProjectAndPlaysFromTheCurrentFrameUntilStop()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            // One second of stereo, the first half at level 0.1 and the second at 0.3.
            string wav = Wav(session, "music.wav", 0.1f, 0.3f);

            session.Do("key LeftControl+LeftAlt+A");
            session.Do("file " + wav);
            Assert.Equal(wav, ProjectSystem3.currentProject.soundTrackParams.filePath);
            // JsonConvert.ToString quotes and escapes the path the way it appears in the saved
            // JSON.
            Assert.Contains(JsonConvert.ToString(wav), SavedProject(session, project));

            session.Do("slide UiTimeSlider/sliderFrame 20");
            RmsMeter3 meter = StartupSession.Root("RmsMeter3").GetComponent<RmsMeter3>();
            session.Do("key Space");
            for (int i = 0; i < 5; i++) session.Frame();
            Assert.True(TimeBase3.isPlaying);
            // Playing from frame 20 for five frames leaves the left meter between 0.55 and 0.65.
            Assert.InRange(meter.fillLeft.fillAmount, 0.55f, 0.65f);

            session.Do("key Space");
            for (int i = 0; i < 30; i++) session.Frame();
            Assert.False(TimeBase3.isPlaying);
            // After stopping, thirty frames let the meter fall to almost zero.
            Assert.InRange(meter.fillLeft.fillAmount, 0f, 0.01f);

            session.Do("key LeftControl+LeftAlt+A");
            // Replaces the soundtrack with two seconds of mono at 44.1 kHz; its louder half starts
            // after one second.
            session.Do("file " + Wav(session, "mono.wav", 0.1f, 0.3f, 44100, 1, 2));
            session.Do("key LeftControl+Alpha4");
            // The project length is raised to 40 frames before the playhead is moved to frames 15
            // and 30.
            session.Do("type UiInspector3/editProjectSettings/viewport/cgProjectDuration/inputField 40");
            session.Do("slide UiTimeSlider/sliderFrame 15");
            session.Do("key Space");
            for (int i = 0; i < 10; i++) session.Frame();
            Assert.InRange(meter.fillLeft.fillAmount, 0.15f, 0.25f);
            session.Do("key Space");
            session.Do("slide UiTimeSlider/sliderFrame 30");
            session.Do("key Space");
            for (int i = 0; i < 5; i++) session.Frame();
            Assert.InRange(meter.fillLeft.fillAmount, 0.55f, 0.65f);
            // The single mono channel drives both the left and the right meter.
            Assert.InRange(meter.fillRight.fillAmount, 0.55f, 0.65f);
            session.Do("key Space");
        }

        [Fact]
        public void MixerVolumesSetTheExposedParametersAndAreKeptInTheProject()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            AudioMixer mixer = AudioSystem3.Instance.mixer;

            string[] groups = { "Master", "Actor", "Display", "Overlay", "Soundtrack" };
            for (int i = 0; i < groups.Length; i++)
            {
                // The soundtrack slider is named cgSoundTrack while its mixer parameter uses
                // "Soundtrack"; the volumes run from -10 for Master down to -14.
                session.Do("slide UiAudioMixer3/cg" + (groups[i] == "Soundtrack" ? "SoundTrack" : groups[i]) + " " + (-10 - i));
                // GetFloat returns false when the mixer exposes no parameter of that name.
                Assert.True(mixer.GetFloat("Main-" + groups[i] + "-Volume", out float volume));
                Assert.Equal(-10 - i, volume);
            }
            AudioMixerParams3 kept = ProjectSystem3.currentProject.audioMixerParams;
            Assert.Equal((-10f, -11f, -12f, -13f, -14f), (kept.masterVolume, kept.actorVolume, kept.displayVolume, kept.overlayVolume, kept.soundtrackVolume));
            Assert.Contains("UiAudioMixer3/cgOverlay/textValue: -13.0 dB", session.Show());
            // The saved project keeps the soundtrack volume as -14.0.
            Assert.Contains("\"soundtrackVolume\": -14.0", SavedProject(session, project));
        }

        private static CompositionClip3 DropOnDisplayTrack(StartupSession session, MediaPoolItem3 item)
        {
            // The first pool entry has no "#" suffix; later ones get their 1-based position, such
            // as "#2" for index 1.
            int index = MediaFileHandler3.GetMediaItems().IndexOf(item);
            session.Do("drag UiMediaPool3/mediaItemTemplate(Clone)" + (index > 0 ? "#" + (index + 1) : "") + " targetTrackDisplay");
            for (int i = 0; i < 2; i++) session.Frame();
            // Single throws unless exactly one display clip uses the item's file.
            return ProjectSystem3.currentProject.clips[CompositionClipType3.Display].Single(clip => clip.mediaParams.mediaPoolFileName == item.fileName);
        }

        [Fact]
        public void ClipsMadeFromPoolItemsShowTheImageOrSeekTheVideoPastItsInFrame()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            session.OpenInEditor("Media");
            MediaPoolItem3 image = session.Import("LeftControl+LeftAlt+I", Png(session, "logo.png", 64, 32));
            MediaPoolItem3 video = session.Import("LeftControl+LeftAlt+V", Mp4(session, "clip.mp4", 640, 360, 60, 30));
            // The in point is set on the pool item after import, and the clip created afterwards
            // takes it into account.
            video.inFrame = 12;

            CompositionClip3 imageClip = DropOnDisplayTrack(session, image);
            Texture texture = MediaPlayerHandler3.mediaPlayers[imageClip.uid].texture;
            Assert.Equal((64, 32), (texture.width, texture.height));

            CompositionClip3 videoClip = DropOnDisplayTrack(session, video);
            session.Do("slide UiTimeSlider/sliderFrame " + (videoClip.clipParams.startFrame + 5));
            session.Frame();
            MediaPlayer player = MediaPlayerHandler3.mediaPlayers[videoClip.uid].GetComponent<MediaPlayer>();
            // Five frames past the clip's start with inFrame 12 makes the player seek to frame 17.
            Assert.Equal(17, player.Control.GetCurrentTimeFrames());
        }

        [Fact]
        public void AFileOfTheSameNameAsksToOverwriteAndACancelledDialogChangesNothing()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            string png = Png(session, "logo.png", 64, 32);
            string first = session.Import("LeftControl+LeftAlt+I", png).uid;
            string info = File.ReadAllText(Path.Combine(project.path, "_MediaInfo"));

            session.Do("key LeftControl+LeftAlt+I");
            // The file browser opens in the session's data folder; the bare "file" command answers
            // it with no file, so nothing happens.
            Assert.Equal(session.DataFolder, Crosstales.FB.FileBrowser.Pending.Directory);
            session.Do("file");
            session.Do("key LeftControl+LeftAlt+I");
            session.Do("file " + png);
            Assert.Contains("File \"logo.png\" already exists in the media pool.", session.Show());
            session.Do("click " + Dialog + "buttonCancel");
            session.Frame();
            Assert.Equal(info, File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));

            // Rewrites the same path at 40x20, so submitting the overwrite brings in a different
            // image under the same name.
            Png(session, "logo.png", 40, 20);
            session.Do("key LeftControl+LeftAlt+I");
            session.Do("file " + png);
            session.Do("click " + Dialog + "buttonSubmit");
            // Waits for an item with a new uid, since the overwrite replaces the old item rather
            // than editing it.
            session.RunUntil(() => MediaFileHandler3.GetMediaItems().Any(item => item.uid != first), "the overwrite");
            session.Frame();
            Assert.Equal(40, MediaFileHandler3.GetMediaItems().Single().width);
            Assert.Contains("\"width\": 40", File.ReadAllText(Path.Combine(project.path, "_MediaInfo")));
        }

        [Fact]
        public void AVideoWhoseFileIsMissingOpensTheMediaOfflinePlaceholder()
        {
            using var session = new StartupSession(scene: Scenes.ProjectsManager);
            ProjectInfo3 project = session.OpenInEditor("Media");
            MediaPoolItem3 video = session.Import("LeftControl+LeftAlt+V", Mp4(session, "clip.mp4", 640, 360, 60, 30));
            string uid = DropOnDisplayTrack(session, video).uid;
            session.Do("key LeftControl+S");
            // The clip was saved in the project, and deleting its file now makes it missing on
            // reopen.
            File.Delete(Path.Combine(project.mediaPath, "clip.mp4"));

            session.Open(project);
            session.Do("click UiMediaPool3/mediaItemTemplate(Clone)");
            // Selecting the pool item starts its preview; the test waits until the preview reports
            // the media as opened.
            session.RunUntil(() => MediaPlayerTmp3.MediaOpened, "the preview");

            Assert.True(Api3.hasMediaLoadErrors);
            // The clip's player and the preview both report 1920x1080 rather than the 640x360 of
            // the deleted file.
            Assert.Equal(1920, MediaPlayerHandler3.mediaPlayers[uid].GetComponent<MediaPlayer>().Info.GetVideoWidth());
            Assert.Equal(new Vector2Int(1920, 1080), MediaPlayerTmp3.GetVideoSize());
        }
    }
}
