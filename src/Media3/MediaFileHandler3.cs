/*
 * Keeps the project's media pool: imported image and video items that are read from and written to
 * a serialized file in the project folder, with one JPG thumbnail per item in the project's icon
 * folder. An import starts in a file browser and copies the chosen file into the project's media
 * folder, asking before it overwrites a file. MediaImporter3 then reads the file's info and
 * thumbnail, after which the icon is written, the item is added, the pool is saved and the update
 * event is raised. All state lives in the static _mediaPoolInfo, so Initialize must run for the
 * current project before any import, removal or GetMediaItems call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using VirtualStudio3.Audio3;
using VirtualStudio3.Base3;
using VirtualStudio3.Composition3;
using VirtualStudio3.Project3;
using VirtualStudio3.Ui3;
using VirtualStudio3.Ui3.Inspector;
using VirtualStudio3.Ui3.MainMenu;
using VirtualStudio3.Ui3.Overlays;

namespace VirtualStudio3.Media3 {

    public static class MediaFileHandler3 {

        /// <summary>
        /// Prefs key for the start folder of the image browser; the video browser uses a different
        /// key, so the two dialogs remember their folders separately.
        /// </summary>
        private const string _lastImportImageKey = "_lastImportDirectory";
        private const string _lastImportVideoKey = "_lastImportVideo"; 

        /// <summary>
        /// JPG quality on Unity's 1 to 100 scale, used for the thumbnails written to the icon
        /// folder.
        /// </summary>
        private static readonly int _iconJpgQuality = 65;
 
        private const string _mediaInfoFileName = "_MediaInfo";
        
        /// <summary>
        /// Null until Initialize has read the pool file.
        /// </summary>
        private static MediaPoolInfo3 _mediaPoolInfo = null;
        


        #region INIT
        
        /// <summary>
        /// Needs ProjectSystem3.currentProjectInfo to be set for the open project, because every
        /// path here is built from it.
        /// </summary>
        public static void Initialize() {
            ReadMediaPoolInfo();
        }
        
        private static void OnMediaPoolChanged() {
            ApiEvents3.Do_UpdateMediaPool();
        }
        #endregion
        
        #region MEDIA POOL INFO
        
        /// <summary>
        /// A missing file is first written out as an empty pool, so the read below finds a file in
        /// both cases. Icons are loaded before the change event fires, so listeners get items that
        /// already have textures.
        /// </summary>
        private static void ReadMediaPoolInfo() {
            string path = Path.Combine(ProjectSystem3.currentProjectInfo.path, _mediaInfoFileName);
            if (!File.Exists(path)) {
                _mediaPoolInfo = new MediaPoolInfo3 {
                    mediaItems = new List<MediaPoolItem3>()
                };
                // Saving also writes the project info with a size of zero and refreshes the
                // project icon.
                SaveMediaPoolInfo();
            }
            string fileContent = File.ReadAllText(path);
            _mediaPoolInfo = (MediaPoolInfo3)Serializer.Deserialize(typeof(MediaPoolInfo3), fileContent);
            LoadAllMediaPoolIcons(_mediaPoolInfo);
            
            OnMediaPoolChanged();
        }
        
        /// <summary>
        /// Writes in this order: the total media size into the project info, then the project icon,
        /// then the pool file itself.
        /// </summary>
        private static void SaveMediaPoolInfo() {
            // Calculate storage size
            float bytes = 0;
            foreach (MediaPoolItem3 item in _mediaPoolInfo.mediaItems) {
                bytes += item.fileSize;
            }
            // The sum of the byte sizes is divided by 2^30, so items totalling 536870912 bytes
            // give 0.5.
            _mediaPoolInfo.mediaGigaBytes = bytes / 1073741824;
            
            // Save storage size into project info
            ProjectSystem3.currentProjectInfo.projectGigaBytes = _mediaPoolInfo.mediaGigaBytes;
            ProjectsFileManager3.SaveProjectInfo(ProjectSystem3.currentProjectInfo);
            ProjectsFileManager3.SaveProjectIcon();
                    
            string path = Path.Combine(ProjectSystem3.currentProjectInfo.path, _mediaInfoFileName);
            string infoContent = Serializer.Serialize(typeof(MediaPoolInfo3), _mediaPoolInfo, true);
            File.WriteAllText(path, infoContent);
        }
        
        /// <summary>
        /// Every item needs a matching &lt;fileName&gt;.jpg in the icon folder, as written by
        /// SaveMediaPoolIcon during import. The 2x2 size is only a starting value, because
        /// LoadImage resizes the texture to the decoded JPG.
        /// </summary>
        private static void LoadAllMediaPoolIcons(MediaPoolInfo3 _info) {
            foreach (MediaPoolItem3 item in _info.mediaItems) {
                byte[] imageBytes = File.ReadAllBytes(Path.Combine(ProjectSystem3.currentProjectInfo.iconsPath, item.fileName + ".jpg"));
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(imageBytes);
                item.icon = tex;
            }
        }
        
        #endregion
        
        
        #region IMPORT VIDEO
        
        /// <summary>
        /// Browses asynchronously for .mov and .mp4 files, starting at the folder saved by the
        /// previous video import; the choice arrives in OnSelectVideoFile.
        /// </summary>
        public static void OpenFileBrowserToImportVideo() {
            string startFolder = Helpers3.ReadDirectoryFromPrefs(_lastImportVideoKey);
            string[] extensions = { "mov", "mp4" };
            MediaFileBrowser3.OpenFileAsync("Import Video", startFolder, extensions, OnSelectVideoFile);
        }
        
        /// <summary>
        /// A null or empty path means no file was chosen, so any blocking message is closed and
        /// nothing is imported.
        /// </summary>
        private static void OnSelectVideoFile(string path) {
            if (string.IsNullOrEmpty(path)) {
                UiBlockMessage3.Close();
                return;
            }
            Helpers3.SaveDirectoryToPrefs(_lastImportVideoKey, path);

            // The blocking message stays open through the copy, the overwrite dialog and the
            // asynchronous info read. It is closed in the callback below or by the dialog's cancel
            // action.
            UiBlockMessage3.Open("Importing video: \n\n" + Path.GetFileName(path));
            ImportVideo(path, (MediaPoolItem3 mediaItem) => {
                _mediaPoolInfo.mediaItems.Add(mediaItem);
                SaveMediaPoolInfo();
                OnMediaPoolChanged();
                UiBlockMessage3.Close();
            });
        }

        /// <summary>
        /// The target keeps the source file name, so sources with the same name in different
        /// folders map to the same media file.
        /// </summary>
        private static void ImportVideo(string sourceFilePath, UnityAction<MediaPoolItem3> onFinish) {
            string sourceFileName = Path.GetFileName(sourceFilePath);
            string targetFileName = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, sourceFileName);

            // If the target already exists the user must confirm. Confirming removes every pool
            // entry with that file name before the re-import, so the old entry does not stay next
            // to the new one.
            if (File.Exists(targetFileName)) {
                UiDialog3.Open(
                    $"File \"{sourceFileName}\" already exists in the media pool.\nDo you want to overwrite the existing file?", 
                    "Overwrite",
                    delegate {
                        // Check if media pool item with same name already exists
                        if (MediaPoolContainsFile(sourceFileName)) {
                            _mediaPoolInfo.mediaItems.RemoveAll(item => item.fileName == sourceFileName);
                        }
                        CopyAndImportVideo(sourceFilePath, sourceFileName, targetFileName, onFinish);
                    },
                    UiBlockMessage3.Close
                ); 
                return;
            }
            
            CopyAndImportVideo(sourceFilePath, sourceFileName, targetFileName, onFinish);
        }

        /// <summary>
        /// Copies with overwrite allowed and builds a new item with a fresh uid; fileSize is
        /// measured on the copy. MediaImporter3 fills in the dimensions, duration and icon
        /// asynchronously, and only after that is the icon saved and onFinish called.
        /// </summary>
        private static void CopyAndImportVideo(string sourceFilePath, string sourceFileName, string targetFileName, UnityAction<MediaPoolItem3> onFinish) {
            // Copy file
            File.Copy(sourceFilePath, targetFileName, true);
            
            // Create media pool item
            MediaPoolItem3 mediaItem = new MediaPoolItem3();
            mediaItem.uid = Helpers3.CreateUid();
            mediaItem.originalFilePath = sourceFilePath;
            mediaItem.fileName = sourceFileName;
            mediaItem.type = MediaType3.Video;
            mediaItem.customName = sourceFileName;
            mediaItem.fileSize = new FileInfo(targetFileName).Length;

            MediaImporter3.ReadMediaInfosFromFile(mediaItem, delegate {
                SaveMediaPoolIcon(mediaItem);
                onFinish.Invoke(mediaItem);
            });
        }
        
        #endregion

        #region IMPORT IMAGE
        
        /// <summary>
        /// Follows the video flow for .jpg, .jpeg and .png files, but uses its own prefs key and
        /// shows no blocking message.
        /// </summary>
        public static void OpenFileBrowserToImportImage() {
            string startFolder = Helpers3.ReadDirectoryFromPrefs(_lastImportImageKey);
            string[] extensions = { "jpg", "jpeg", "png" };
            MediaFileBrowser3.OpenFileAsync("Import Image", startFolder, extensions, OnSelectImageFile);
        }

        private static void OnSelectImageFile(string path) {
            if (string.IsNullOrEmpty(path)) {
                UiBlockMessage3.Close();
                return;
            }
            Helpers3.SaveDirectoryToPrefs(_lastImportImageKey, path);
            
            ImportMediaFile(path, MediaType3.Image, (MediaPoolItem3 mediaItem) => {
                _mediaPoolInfo.mediaItems.Add(mediaItem);
                SaveMediaPoolInfo();
                OnMediaPoolChanged();
            });
        }
        
        /// <summary>
        /// Uses the same overwrite rule as ImportVideo; cancelling does nothing here because no
        /// blocking message was opened.
        /// </summary>
        private static void ImportMediaFile(string sourceFilePath, MediaType3 type, UnityAction<MediaPoolItem3> onFinish) {
            string sourceFileName = Path.GetFileName(sourceFilePath);
            string targetFileName = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, sourceFileName);
            
            if (File.Exists(targetFileName)) {
                UiDialog3.Open(
                    $"File \"{sourceFileName}\" already exists in the media pool.\nDo you want to overwrite the existing file?", 
                    "Overwrite",
                    delegate {
                        // Check if media pool item with same name already exists
                        if (MediaPoolContainsFile(sourceFileName)) {
                            _mediaPoolInfo.mediaItems.RemoveAll(item => item.fileName == sourceFileName);
                        }
                        CopyAndImportMediaFile(type, sourceFilePath, sourceFileName, targetFileName, onFinish);
                    },
                    () => { } // Do nothing
                ); 
                return;
            }
            
            CopyAndImportMediaFile(type, sourceFilePath, sourceFileName, targetFileName, onFinish);
        }
        
        /// <summary>
        /// The type decides which MediaImporter3 reader fills in the item.
        /// </summary>
        private static void CopyAndImportMediaFile(MediaType3 type, string sourceFilePath, string sourceFileName, string targetFileName, UnityAction<MediaPoolItem3> onFinish) {
            // Copy file
            File.Copy(sourceFilePath, targetFileName, true);
            
            // Create media pool item
            MediaPoolItem3 mediaItem = new MediaPoolItem3();
            mediaItem.uid = Helpers3.CreateUid();
            mediaItem.originalFilePath = sourceFilePath;
            mediaItem.fileName = sourceFileName;
            mediaItem.type = type;
            mediaItem.customName = sourceFileName;
            mediaItem.fileSize = new FileInfo(targetFileName).Length;

            MediaImporter3.ReadMediaInfosFromFile(mediaItem, delegate {
                SaveMediaPoolIcon(mediaItem);
                onFinish.Invoke(mediaItem);
            });
        }
        
        #endregion
        
        #region MEDIA POOL ACTIONS
        
        /// <summary>
        /// Asks for confirmation first. On confirm it deletes the media file and its icon by file
        /// name, removes the item and saves the pool, then clears the selection and the inspector
        /// so the removed item is no longer shown.
        /// </summary>
        public static void RemoveItem(MediaPoolItem3 mediaPoolItem) {
            UiDialog3.Open(
                $"Do you really want to remove \"{mediaPoolItem.customName}\" from the project media pool?", 
                "Remove",
                delegate {
                    string mediaPath = Path.Combine(ProjectSystem3.currentProjectInfo.mediaPath, mediaPoolItem.fileName);
                    string iconPath = Path.Combine(ProjectSystem3.currentProjectInfo.iconsPath, mediaPoolItem.fileName + ".jpg");
                    File.Delete(mediaPath);
                    File.Delete(iconPath);
                    _mediaPoolInfo.mediaItems.Remove(mediaPoolItem);
                    SaveMediaPoolInfo();
                    Api3.selectedMediaPoolItem = null;
                    UiInspector3.OpenPanel(InspectorPanel.None, null);
                    ApiEvents3.Do_UpdateMediaPool();
                },
                () => { } // Do nothing
            );
        }
        
        /// <summary>
        /// Overwrites any earlier icon for the same file name; the item's icon must already have
        /// been set by MediaImporter3.
        /// </summary>
        private static void SaveMediaPoolIcon(MediaPoolItem3 mediaItem) {
            string path = Path.Combine(ProjectSystem3.currentProjectInfo.iconsPath, mediaItem.fileName + ".jpg");
            byte[] imageBytes = mediaItem.icon.EncodeToJPG(_iconJpgQuality);
            File.WriteAllBytes(path, imageBytes);
            Debug.Log("Saved icon: " + path);
        }
        
        /// <summary>
        /// File names are compared with ordinal, case-sensitive string equality.
        /// </summary>
        private static bool MediaPoolContainsFile(string sourceFileName) {
            return _mediaPoolInfo.mediaItems.Exists(item => item.fileName == sourceFileName);
        }

        
        #endregion
        
        
        /// <summary>
        /// Returns the live list rather than a copy, so callers that change it change the pool
        /// without saving it.
        /// </summary>
        public static List<MediaPoolItem3> GetMediaItems() {
            return _mediaPoolInfo.mediaItems;
        }
        

    }
}
