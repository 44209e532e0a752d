/*
 * Inspector panel for a media pool item. It shows file info for the item under the project's media
 * path. Images get an info panel and no audio or in/out controls; any other type gets the in/out
 * editor and a volume slider. In/out edits refresh the media pool list. The delete button, wired
 * once in Awake, runs the delete-selected-clips menu command.
 */
using UnityEngine;
using UnityEngine.UI;

using VirtualStudio3.Composition3;
using VirtualStudio3.Media3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3.Cg3;
using VirtualStudio3.Ui3.MediaPool;

using VirtualStudio3.Base3;

namespace VirtualStudio3.Ui3.Inspector
{
    public class UiEditMediaPoolItem3 : MonoBehaviour, IInspectorPanel
    {
        [SerializeField] private CgMediaFile3 _cgMediaInfo;

        [SerializeField] private CgMediaInOutEditor3 _inOutEditor;
        [SerializeField] private CgSlider3 _sliderAudioVolume;

        [SerializeField] private Button _buttonDeleteMediaItem;

        [SerializeField] private GameObject _infoImage;

        public void OnOpen(InspectorArgs args)
        {
            BuildUi(args.mediaPoolItem);
        }

        public void OnClose()
        {

        }

        void Awake()
        {
            _buttonDeleteMediaItem.onClick.AddListener(delegate ()
            {
                Debug.Log("DeleteSelectedClips ...");
                MenuCommandsApi3.ExecuteMenuCommand(MenuCommand3.Edit_Delete_Selected_Clips);
            });
        }

        void BuildUi(MediaPoolItem3 mediaPoolItem)
        {
            string mediaPath = System.IO.Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, mediaPoolItem.fileName);
            _cgMediaInfo.Configure(mediaPath);

            // Every type other than Image is treated as having a time range and audio.
            if (mediaPoolItem.type == MediaType3.Image)
            {
                _infoImage.SetActive(true);
                _sliderAudioVolume.gameObject.SetActive(false);
                _inOutEditor.gameObject.SetActive(false);
            }
            else
            {
                _infoImage.SetActive(false);
                _sliderAudioVolume.gameObject.SetActive(true);
                _inOutEditor.gameObject.SetActive(true);

                // After an in/out edit the whole media pool list is updated, so the item's entry
                // there reflects the change.
                _inOutEditor.Configure(mediaPoolItem, delegate ()
                {
                    UiMediaPool3.UpdateItems();
                });

                // The slider writes the item's volume, then forwards the stored value to the
                // in/out editor.
                _sliderAudioVolume.Configure(mediaPoolItem.audioVolume, 0, 1, 1, 100, " %", "f1", delegate (float f)
                {
                    mediaPoolItem.audioVolume = f;
                    _inOutEditor.SetAudioVolume(mediaPoolItem.audioVolume);
                }, null);
            }
        }
    }
}
