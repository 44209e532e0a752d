/*
 * Inspector panel for an actor clip. OnOpen passes the clip to Initialize, which hands it to the
 * shared clip-params group and points the media info at the file in the project's media folder.
 * The in/out editor and the actor audio group are shown only for video media. Actor-specific
 * controls are built by InitializeControlGroups, which is also given to the video layout group as
 * a callback so that group can trigger a rebuild. Each rebuild re-wires the two actor buttons and
 * reloads the actor settings group for the chosen actor index, which is kept between opens.
 */
using UnityEngine;
using UnityEngine.UI;

using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.Timeline;

namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditActorClip3 : MonoBehaviour, IInspectorPanel
    {
        [SerializeField] private CgClipParams3 _cgClipParams;

        private CompositionClip3 _clip;

        [SerializeField] private CgMediaFile3 _cgMediaInfo;

        [SerializeField] private Button _buttonSetActor1;
        [SerializeField] private GameObject _checkmarkActor1;

        [SerializeField] private Button _buttonSetActor2;
        [SerializeField] private GameObject _checkmarkActor2;

        [SerializeField] private CgMediaInOutEditor3 _cgInOutEditor;
        [SerializeField] private CgGroup_ActorVideoLayout3 _cgVideoLayout;

        [SerializeField] private CgGroup_ActorSettings3 _cgGroupActor;
        [SerializeField] private CgGroup_ActorAudio3 _cgGroupAudio;

        /// <summary>
        /// Which actor the settings group edits: 0 for the first, 1 for the second. It can only
        /// stay at 1 while the clip's actor params are split, and it is kept across Initialize
        /// calls rather than reset on open.
        /// </summary>
        private int _actorIndex = 0;

        public void OnOpen(InspectorArgs args)
        {
            Initialize(args.clip);
        }

        public void OnClose()
        {

        }

        void Initialize(CompositionClip3 clip)
        {
            _clip = clip;
            _cgClipParams.Initialize(_clip);

            // media in / out
            if (clip.mediaParams.type == MediaType3.Video)
            {
                _cgInOutEditor.gameObject.SetActive(true);
                _cgGroupAudio.gameObject.SetActive(true);
                _cgGroupAudio.Initialize(_clip.actorAudioParams);
                // The callback looks up this clip's timeline entry by uid and applies the edited
                // in/out to it. It expects the clip to be present in UiTimeline3.timelineClips.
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

            // media file info
            string mediaPath = System.IO.Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, clip.mediaParams.mediaPoolFileName);
            _cgMediaInfo.Configure(mediaPath);

            // The layout group gets InitializeControlGroups as its callback so it can rebuild the
            // actor buttons and settings. The direct call on the next line builds them for the
            // first time.
            _cgVideoLayout.Initialize(_clip.actorParams, InitializeControlGroups);
            InitializeControlGroups();
        }

        private void InitializeControlGroups()
        {
            InitializeSetActorButtons();
            _cgGroupActor.Initialize(_clip.actorParams, _actorIndex);
        }

        private void InitializeSetActorButtons()
        {
            // Listeners are cleared before adding, because this runs on every rebuild. Without it,
            // one click would run the handler once per earlier rebuild.
            _buttonSetActor1.onClick.RemoveAllListeners();
            _buttonSetActor1.onClick.AddListener(delegate
            {
                _actorIndex = 0;

                _checkmarkActor1.SetActive(true);
                _checkmarkActor2.SetActive(false);

                InitializeControlGroups();
            });

            _buttonSetActor2.onClick.RemoveAllListeners();
            _buttonSetActor2.onClick.AddListener(delegate
            {
                _actorIndex = 1;

                _checkmarkActor1.SetActive(false);
                _checkmarkActor2.SetActive(true);

                InitializeControlGroups();
            });

            // The second actor's button is shown only when the clip is split. When it is not, the
            // index falls back to 0, so the settings group never targets a hidden second actor.
            // Example: actor 2 selected, then split turned off, gives index 0 with only the first
            // checkmark on.
            _buttonSetActor2.gameObject.SetActive(_clip.actorParams.split);
            if (!_clip.actorParams.split) _actorIndex = 0;

            // Checkmarks are derived from the index rather than left to the clicks, so they stay
            // correct after a fallback or a reopen.
            _checkmarkActor1.SetActive(_actorIndex == 0);
            _checkmarkActor2.SetActive(_actorIndex == 1);
        }
    }
}
