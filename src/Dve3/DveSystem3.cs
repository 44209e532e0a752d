/*
 * Composites the Actor, Display and Overlay channels for each frame signalled by doUpdateDve. For
 * each channel it reads the in-range clips and the active transition that ClipUpdater3 stored,
 * then sets up the shared DVE material. It then blits the clips' media player textures into the
 * channel's render texture, which Awake assigns to a RawImage. Actor video first passes through a
 * keyer and a mask material via two scratch textures, and a channel with no in-range clip is
 * filled with the transparent texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Media3;

namespace VirtualStudio3.Dve3
{
    public class DveSystem3 : MonoBehaviour
    {
        /// <summary>
        /// Shader property IDs are cached once, so material updates avoid string lookups.
        /// </summary>
        private static readonly int _mode = Shader.PropertyToID("_Mode");
        private static readonly int _softness = Shader.PropertyToID("_Softness");
        private static readonly int _invert = Shader.PropertyToID("_Invert");
        private static readonly int _flipH = Shader.PropertyToID("_FlipH");
        private static readonly int _flipV = Shader.PropertyToID("_FlipV");
        private static readonly int _dveRamp = Shader.PropertyToID("_DveRamp");
        private static readonly int _transitionType = Shader.PropertyToID("_TransitionType");
        private static readonly int _transition = Shader.PropertyToID("_Transition");
        private static readonly int _foreground = Shader.PropertyToID("_Foreground");
        
        /// <summary>
        /// Ramp textures per transition effect, loaded in Awake from Resources/DveTextures by enum
        /// name.
        /// </summary>
        private readonly Dictionary<DveTransitionEffect3, Texture2D> _dveRamps = new Dictionary<DveTransitionEffect3, Texture2D>();

        [SerializeField] private RawImage _imageActor;
        [SerializeField] private RawImage _imageDisplay;
        [SerializeField] private RawImage _imageOverlay;

        [SerializeField] private Texture2D _transparent;      
       
        [SerializeField] private Material _blitMaterialDve;
        [SerializeField] private Material _blitMaterialFlipV;
        
        [SerializeField] private RenderTexture _rtActor;
        [SerializeField] private RenderTexture _rtDisplay;
        [SerializeField] private RenderTexture _rtOverlay;
        [SerializeField] private RenderTexture _rtTmp;
        [SerializeField] private RenderTexture _rtTmp2;
        
        [SerializeField] private Material _keyerMaterial;
        [SerializeField] private Material _maskMaterial;

        private static DveSystem3 _instance;
        
        private void Awake()
        {
            _instance = this;

            ApiEvents3.doUpdateDve.AddListener(UpdateDve);

            _imageActor.texture = _rtActor;
            _imageDisplay.texture = _rtDisplay;
            _imageOverlay.texture = _rtOverlay;

            // Casting i to the enum pairs each name with its value only when the enum's values run
            // 0, 1, 2 in declaration order. A missing resource loads as null.
            string[] names = System.Enum.GetNames(typeof(DveTransitionEffect3));
            for (int i = 0; i < names.Length; i++)
            {
                _dveRamps[(DveTransitionEffect3)i] = Resources.Load<Texture2D>("DveTextures/" + names[i]);
            }
        }

        private void OnDestroy()
        {
            _instance = null;
            
            ApiEvents3.doUpdateDve.RemoveListener(UpdateDve);
        }

        /// <summary>
        /// Channels are drawn in a fixed order and all three share _blitMaterialDve, so each
        /// channel's settings must be applied right before its own blits.
        /// </summary>
        private void UpdateDve(int frame)
        {
            UpdateDveChannel(frame, CompositionClipType3.Actor, _rtActor);
            UpdateDveChannel(frame, CompositionClipType3.Display, _rtDisplay);
            UpdateDveChannel(frame, CompositionClipType3.Overlay, _rtOverlay);
        }

        private void UpdateDveChannel(int frame, CompositionClipType3 clipType, RenderTexture rt)
        {
            float value = 0.0f;
            bool hasTransition = ClipUpdater3.HasTransition(clipType);
            if (hasTransition)
            {
                DveTransition3 transition = ClipUpdater3.GetTransition(clipType);
                // InverseLerp clamps to 0..1. For example, a transition from frame 100 to frame
                // 130 gives 0.5 at frame 115.
                value = Mathf.InverseLerp(transition.startFrame, transition.endFrame, frame);

                // Static effects ignore progress: Start and Cross hold the value at 1, and End
                // holds it at 0.
                if (transition.effect == DveTransitionEffect3.Static)
                {
                    if (transition.type == DveTransitionType3.Start) value = 1;
                    if (transition.type == DveTransitionType3.End) value = 0;
                    if (transition.type == DveTransitionType3.Cross) value = 1;
                }
                else if (transition.effect == DveTransitionEffect3.Crossfade)
                {
                    // Mode 0 selects crossfade. Every other effect uses mode 1, with a ramp
                    // texture and the softness, invert and flip options.
                    _blitMaterialDve.SetInt(_mode, 0);
                }
                else
                {
                    _blitMaterialDve.SetInt(_mode, 1);
                    _blitMaterialDve.SetFloat(_softness, transition.softness);
                    _blitMaterialDve.SetInt(_invert, transition.invert ? 1 : 0);
                    _blitMaterialDve.SetInt(_flipH, transition.flipH ? 1 : 0);
                    _blitMaterialDve.SetInt(_flipV, transition.flipV ? 1 : 0);
                    _blitMaterialDve.SetTexture(_dveRamp, _dveRamps[transition.effect]);
                }

                _blitMaterialDve.SetInt(_transitionType, (int) transition.type);
                _blitMaterialDve.SetFloat(_transition, value);
            }

            if (!ClipUpdater3.HasClip(clipType))
            {
                Graphics.Blit(_transparent, rt);
                return;
            }

            CompositionClip3[] clips = ClipUpdater3.GetClips(clipType);
            // If either in-range clip lacks a media player, nothing is drawn and the render
            // texture keeps its previous content.
            if (!clips[0].hasMediaPlayer || (clips[1] != null && !clips[1].hasMediaPlayer)) return;

            // With one clip, its texture goes through the DVE material while a transition is
            // running, and otherwise only through the vertical flip material.
            if (clips[1] == null)
            {
                if (clipType == CompositionClipType3.Actor)
                {
                    // Actor pipeline: the keyer writes into _rtTmp, the mask writes into _rtTmp2,
                    // then a final pass writes into the channel texture.
                    Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[0].uid].texture, _rtTmp, _keyerMaterial);
                    Graphics.Blit(_rtTmp, _rtTmp2 , _maskMaterial);
                    Graphics.Blit(_rtTmp2, rt, hasTransition ? _blitMaterialDve : _blitMaterialFlipV);
                    return;
                }
                Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[0].uid].texture, rt, hasTransition ? _blitMaterialDve : _blitMaterialFlipV);
            }
            else
            {
                // With two clips, the one that starts later becomes the foreground, and on equal
                // starts clips[0] takes that role. For non-actor channels the foreground is bound
                // to _Foreground and blended over the other clip by the DVE material.
                if (clips[0].clipParams.startFrame < clips[1].clipParams.startFrame)
                {
                    // For actors, only the foreground clip is keyed and drawn, with no DVE blend.
                    if (clipType == CompositionClipType3.Actor)
                    {
                        Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[1].uid].texture, _rtTmp, _keyerMaterial);
                        Graphics.Blit(_rtTmp, _rtTmp2 , _maskMaterial);
                        Graphics.Blit(_rtTmp2, rt, _blitMaterialFlipV);
                        return;
                    }
                    _blitMaterialDve.SetTexture(_foreground, MediaPlayerHandler3.mediaPlayers[clips[1].uid].texture);
                    Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[0].uid].texture, rt, _blitMaterialDve);
                }
                else
                {
                    if (clipType == CompositionClipType3.Actor)
                    {
                        Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[0].uid].texture, _rtTmp, _keyerMaterial);
                        Graphics.Blit(_rtTmp, _rtTmp2 , _maskMaterial);
                        Graphics.Blit(_rtTmp2, rt, _blitMaterialFlipV);
                        return;
                    }
                    _blitMaterialDve.SetTexture(_foreground, MediaPlayerHandler3.mediaPlayers[clips[0].uid].texture);
                    Graphics.Blit(MediaPlayerHandler3.mediaPlayers[clips[1].uid].texture, rt, _blitMaterialDve);
                }
            }
        }
    }
}
