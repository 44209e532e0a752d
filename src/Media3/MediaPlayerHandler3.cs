/*
 * Keeps a static map from clip uid to the MediaPlayer3 built for that clip, covering actor,
 * display and overlay clips. Players are built through MediaImporter3.CreateMediaPlayer, either
 * singly or all together in a coroutine. The coroutine waits for each player's ready callback
 * before starting the next. Removal destroys a player's GameObject and drops its entry, by uid,
 * for uids no longer among those clips, or all at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Composition3;

namespace VirtualStudio3.Media3
{
    public class MediaPlayerHandler3 : MonoBehaviour
    {
        /// <summary>
        /// Because the map is static, its entries outlive this component; OnDestroy clears only the
        /// instance reference, not the map.
        /// </summary>
        public static Dictionary<string, MediaPlayer3> mediaPlayers = new Dictionary<string, MediaPlayer3>();

        private static MediaPlayerHandler3 _instance;

        #region Unity API

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        #endregion

        public static void CreateMediaPlayer(CompositionClip3 clip)
        {
            // The ready callback is ignored here, so the player is registered and the clip is
            // flagged before its media has signalled readiness.
            var mediaPlayer = MediaImporter3.CreateMediaPlayer(clip, () => { });
            clip.hasMediaPlayer = true;
            mediaPlayers[clip.uid] = mediaPlayer;
        }

        public static void CreateMediaPlayers(UnityAction onFinish)
        {
            // A live instance is needed to host the coroutine; before Awake or after OnDestroy,
            // _instance is null and this call dereferences null.
            _instance.StartCoroutine(_instance.IeCreateMediaPlayers(onFinish));
        }

        private IEnumerator IeCreateMediaPlayers(UnityAction onFinish)
        {
            var clips = new List<CompositionClip3>();
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Actor));
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Display));
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Overlay));

            var done = false;
            foreach (var clip in clips)
            {
                done = false;
                var mediaPlayer = MediaImporter3.CreateMediaPlayer(clip, () => { done = true; });
                // Waits one frame at a time until the importer invokes the callback. If the
                // callback never comes, the coroutine waits indefinitely and onFinish is never
                // called.
                while (!done)
                    yield return null;
                
                clip.hasMediaPlayer = true;
                mediaPlayers[clip.uid] = mediaPlayer;
                yield return null;
            }
            yield return null;
            
            onFinish?.Invoke();
        }

        public static void RemoveMediaPlayer(string uid)
        {
            if (!mediaPlayers.ContainsKey(uid))
                return;
            
            Destroy(mediaPlayers[uid].gameObject);
            mediaPlayers.Remove(uid);
        }

        public static void RemoveUnusedMediaPlayers()
        {
            var clips = new List<string>();
            
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Actor).Select(clip => clip.uid));
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Display).Select(clip => clip.uid));
            clips.AddRange(CompositionSystem3.GetClips(CompositionClipType3.Overlay).Select(clip => clip.uid));

            // Iterates over a copy of the keys because entries are removed inside the loop, which
            // would otherwise invalidate the dictionary's enumerator.
            foreach (var key in new List<string>(mediaPlayers.Keys))
            {
                if (clips.Contains(key)) continue;
                
                if (mediaPlayers[key].gameObject != null)
                    Destroy(mediaPlayers[key].gameObject);
                
                if (mediaPlayers[key] != null) 
                    Destroy(mediaPlayers[key]);
                
                mediaPlayers.Remove(key);
            }
        }

        public static void Clear()
        {
            foreach (var mediaPlayer in mediaPlayers.Values)
            {
                Destroy(mediaPlayer.gameObject);
            }
            
            mediaPlayers.Clear();
        }
    }
}
