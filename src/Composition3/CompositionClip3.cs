/*
 * Serializable composition clip that bundles its parameter groups with runtime state filled in by
 * ClipUpdater3. The clip forwards its frame and activity to the media player registered under its
 * uid in MediaPlayerHandler3. It also reports to OverlaySystem3 when it is an overlay and to
 * ActorSystem3 when it is an actor.
 */
using System;
using VirtualStudio3.Actor3;
using VirtualStudio3.Audio3;
using VirtualStudio3.Dve3;
using VirtualStudio3.Media3;
using VirtualStudio3.MotionAi3;
using VirtualStudio3.Overlays3;

namespace VirtualStudio3.Composition3
{
    [Serializable]
    public class CompositionClip3
    {
        /// <summary>
        /// Runtime fields excluded from serialization. relativeFrame is the current frame minus
        /// clipParams.startFrame and is set on each update by ClipUpdater3.
        /// </summary>
        [NonSerialized] public int relativeFrame;
        [NonSerialized] public int timelineIndex;

        [NonSerialized] public bool isInRange;
        [NonSerialized] public bool isActive;

        [NonSerialized] public float transitionValue;
        [NonSerialized] public DveTransitionType3 transitionType;

        [NonSerialized] public readonly ActorRenderer3[] actorRenderers = new ActorRenderer3[2];

        public string uid;

        public CompositionClipType3 clipType;

        public bool isSelected;
        public bool isLastSelected;

        public bool isMisplaced;

        public bool hasMediaPlayer;

        public ClipParams3 clipParams;
        public MediaParams3 mediaParams;
        public MotionAiParams3 motionAiParams;
        public ActorParams3 actorParams;
        public ActorAudioParams3 actorAudioParams;
        public MediaAudioParams3 mediaAudioParams;
        public OverlayClipParams3 overlayParams;

        /// <summary>
        /// The player is looked up by uid and skipped when absent, so a clip without a registered
        /// player still updates without error.
        /// </summary>
        public void UpdateClip()
        {
            if (clipType == CompositionClipType3.Overlay) OverlaySystem3.SetOverlayParams(this);

            if (hasMediaPlayer && MediaPlayerHandler3.mediaPlayers.ContainsKey(uid))
            {
                MediaPlayerHandler3.mediaPlayers[uid].UpdateFrame(relativeFrame);
                MediaPlayerHandler3.mediaPlayers[uid].inFrame = mediaParams.inFrame;
            }
        }

        /// <summary>
        /// Unlike UpdateClip, this indexes the player directly, so a clip with hasMediaPlayer must
        /// have a registered player. Example with startFrame 100 and duration 50: frame 120 seeks
        /// to 20, frame 90 seeks to 0, and frame 150 or later only sets inFrame.
        /// </summary>
        public void PrepareClipForPlay(int frame)
        {
            if (hasMediaPlayer)
            {
                MediaPlayerHandler3.mediaPlayers[uid].inFrame = mediaParams.inFrame;
                if (clipParams.endFrame <= frame) return;
                if (clipParams.startFrame >= frame)
                    MediaPlayerHandler3.mediaPlayers[uid].SeekToFrame(0);
                else
                    MediaPlayerHandler3.mediaPlayers[uid].SeekToFrame(frame - clipParams.startFrame);
            }
        }

        public void SetClipActive(bool active)
        {
            isActive = active;
            if (hasMediaPlayer && MediaPlayerHandler3.mediaPlayers.ContainsKey(uid))
                MediaPlayerHandler3.mediaPlayers[uid].SetActive(isActive);
            if (clipType == CompositionClipType3.Actor) ActorSystem3.SetCurrentActorClip(this, isActive);
        }

        public void DestroyClip()
        {
            if (actorRenderers[0] != null) UnityEngine.Object.Destroy(actorRenderers[0].gameObject);
            if (actorRenderers[1] != null) UnityEngine.Object.Destroy(actorRenderers[1].gameObject);
        }
    }
}
