/*
 * Inspector panel for a display clip. Initialize stores the clip, passes it to the shared
 * clip-params group and points the media info at the file under the project's media path. For
 * video media it shows and configures the in/out editor and the media audio group; for any other
 * type it hides both. In/out edits make the timeline entry with the clip's uid apply its changes.
 */
using UnityEngine;

using VirtualStudio3.Actor3;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.Timeline;


namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditDisplayClip3 : MonoBehaviour, IInspectorPanel
    {
        [SerializeField] private CgClipParams3 _cgClipParams;

        private CompositionClip3 _clip;

        [SerializeField] private CgMediaFile3 _cgMediaInfo;

        [SerializeField] private CgMediaInOutEditor3 _cgInOutEditor;
        [SerializeField] private CgGroup_MediaAudio3 _cgGroupAudio;

        public void OnOpen(InspectorArgs args)
        {
            Initialize(args.clip);
        }

        public void OnClose()
        {

        }

        private void Initialize(CompositionClip3 clip)
        {
            _clip = clip;
            _cgClipParams.Initialize(_clip);

            // Media file info
            string mediaPath = System.IO.Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, clip.mediaParams.mediaPoolFileName);
            _cgMediaInfo.Configure(mediaPath);

            // media in / out
            if (clip.mediaParams.type == MediaType3.Video)
            {
                _cgInOutEditor.gameObject.SetActive(true);
                _cgGroupAudio.gameObject.SetActive(true);
                // This panel's audio group reads mediaAudioParams, the clip's media audio
                // settings.
                _cgGroupAudio.Initialize(_clip.mediaAudioParams);
                _cgInOutEditor.Configure(_clip, delegate
                {
                    UiTimeline3.timelineClips[clip.uid].ApplyChanges();
                });
            }
            else     
            {
                _cgGroupAudio.gameObject.SetActive(false);
                _cgInOutEditor.gameObject.SetActive(false);
            }
        }
    }
}
