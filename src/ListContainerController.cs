/*
 * Shows a list of photo and video paths, one row per path, and handles taps on the rows: play or
 * preview the file, offer a download when an SD card video has no local copy, delete files, and
 * export several checked files at once. SetPaths rebuilds the rows from paths, and the list view
 * calls textureForIndex back for each row to load its thumbnail asynchronously. Confirmations go
 * through NativeHelper dialogs. Before showing one, the code stores dialogTag plus deletePath,
 * downloadPath or selections, and OnDialogButtonClick reads them back when the user answers. FTP
 * work is handed to Looper.RunInNewThread, and HUD and list updates are posted back through
 * Looper.RunInMainThread. Export progress is an estimate, advanced by a coroutine that ticks once
 * a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
// The list panel of the 360F media browser: its browser is F360MediaBrowserController, whose Phone mode is the local one.
using MediaBrowserController = F360MediaBrowserController;
public class ListContainerController : MonoBehaviour {
    public IjkPlayer ijkPlayer;
    public GameObject itemPrefab;
    public ListView listView;
    public GameObject imagePreviewPrefab;
    public VideoPlayerController videoPlayerController;
    /// <summary>
    /// Row order in listView matches this list, so an item index, a selection index and a paths
    /// index all name the same file. DeleteFile edits this list in place, and SetPaths rebuilds the
    /// rows from it.
    /// </summary>
    List<string> paths;
    public MediaBrowserController mediaBrowserController;
    /// <summary>
    /// SD card file entries. A download looks up the entry whose path equals downloadPath and names
    /// the local copy after that entry's name.
    /// </summary>
    public FtpFile[] ftpFiles;
    public UnityEngine.UI.Button actionButton;
    public UnityEngine.UI.Button deleteButton;
    public UnityEngine.UI.Button exportButton;
    /// <summary>
    /// deletePath, downloadPath and dialogTag are written just before a dialog is shown and read
    /// back in OnDialogButtonClick, so only the latest dialog's context survives.
    /// </summary>
    string deletePath;
    string downloadPath;
    int dialogTag;
    /// <summary>
    /// Values for dialogTag. OnDialogButtonClick acts only when one of these is set and the button
    /// index is 1.
    /// </summary>
    static int DELETE_DIALOG = 1;
    static int DOWNLOAD_DIALOG = 2;
    static int DELETE_SELECTION = 3;
    /// <summary>
    /// Indices into paths of the checked rows, filled by DeleteSelection or ExportSelection.
    /// </summary>
    public List<int> selections;
    /// <summary>
    /// While true, tapping a row toggles its checkbox instead of opening the file.
    /// </summary>
    public bool editedMode;

    /// <summary>
    /// Handle of the running ExportProgress coroutine, kept so the export-finished listener can
    /// stop it.
    /// </summary>
    Coroutine exportCoroutine;
    /// <summary>
    /// Export progress counters. curDuration grows by one per ExportProgress tick, and
    /// totalDuration starts at 1 and grows by each loaded video's GetDuration()/1000.
    /// </summary>
    long curDuration;
    long totalDuration;

	// Use this for initialization
    void Start () {
        // Every answer to a NativeHelper dialog from this panel lands in OnDialogButtonClick.
        GetComponent<NativeHelper>().onClickIndex.AddListener(OnDialogButtonClick);
        if(mediaBrowserController.mediaType == MediaBrowserController.MediaType.Photo)
            exportButton.gameObject.SetActive(false);
        else
            exportButton.gameObject.SetActive(true);

        // The list view calls this back for each row's thumbnail, and the callback reads paths, so
        // SetPaths must run before rows are drawn.
        listView.textureForIndex = textureForIndex;
        // Start ends with the export button inactive, whatever the media type branch above chose.
        exportButton.gameObject.SetActive(false);
        if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.SDCard)
            exportButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Fills the list with ten bare prefab rows, with no paths entries behind them.
	/// </summary>
	void test(){
		for(int i = 0;i < 10;i++){
			GameObject item = Instantiate (itemPrefab);
			listView.AddItem (item);
		}
	}

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Replaces the backing list and rebuilds every row from it, so rows and paths stay
    /// index-aligned. DeleteFile and a finished download call it again to refresh the list.
    /// </summary>
    public void SetPaths(List<string> paths) {
        this.paths = paths;
        listView.Clear();
        for (int i = 0; i < paths.Count; i++) {
            AddItem(paths[i]);
        }
    }
    /// <summary>
    /// Returns the text after the last slash. For example, "/sd/DCIM/a.mp4" gives lastIndex 8, and
    /// Substring(9, 5) returns "a.mp4". With no slash, or a slash only at position 0, the whole
    /// path comes back unchanged.
    /// </summary>
    string getFileName(string path) {
        int lastIndex = path.LastIndexOf("/");
        if (lastIndex > 0) {
            return path.Substring(lastIndex + 1, path.Length - lastIndex - 1);
        }
        return path;
    }
    /// <summary>
    /// Returns everything before the last slash, so "/sd/DCIM/a.mp4" gives "/sd/DCIM". As in
    /// getFileName, no slash or a slash only at position 0 returns the path itself.
    /// </summary>
    string getFileFolder(string path){
        int lastIndex = path.LastIndexOf("/");
        if (lastIndex > 0) {
            return path.Substring(0, lastIndex);
        }
        return path;
    }
    /// <summary>
    /// 返回缩略图
    /// </summary>
    /// <param name="index"></param>
    /// <param name="rawImage"></param>
    public void textureForIndex(int index, UnityEngine.UI.RawImage rawImage) {
        // Picks a thumbnail file from the extension (a case-insensitive suffix check, without the
        // dot) and the browser mode, then loads it into rawImage asynchronously through
        // SetPreview.
        string path = paths[index];
        string thumPath = "";
        if (path.ToLower().EndsWith("jpg") || path.ToLower().EndsWith("png")) {
            //直接返回
            if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.Phone) {
                // A local photo is its own thumbnail.
                thumPath = path;
            } else {
                //sd卡模式，判断缓存
                string fileName = getFileName(path);
                // For SD card photos, the thumbnail is read from the downloaded copy in mediaPath
                // under the same file name.
                thumPath = mediaBrowserController.mediaPath + "/" + fileName;
            }
        } else if (path.ToLower().EndsWith("avi") || path.ToLower().EndsWith("mp4")) {
            string fileName = getFileName(path);
            string fileFolder = getFileFolder(path);
            // In Phone mode, "/sd/DCIM/a.mp4" maps to "/sd/DCIM/preview/a.mp4.jpg": ".jpg" is
            // appended to the full file name, extension included.
            if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.Phone) {
                //本地模式，直接从预览文件夹取
                thumPath = fileFolder + "/preview/" + fileName + ".jpg";
            } else {
                //sd卡模式，判断缓存文件是否存在
                thumPath = mediaBrowserController.previewPath + "/" + fileName + ".jpg";
                // SD card videos take their thumbnail from previewPath, but the row's look depends
                // on whether the video itself is cached in mediaPath.
                string thumVideoPath = mediaBrowserController.mediaPath + "/" + fileName;
                if (!File.Exists(thumVideoPath)) {
                    //缩略图视频不存在，把缩略图变灰
                    GameObject itemGameObj = listView.itemList[index];
                    // Shows the row's top group, which AddItem set to alpha 0.
                    itemGameObj.GetComponent<ListItem>().topGroup.alpha = 1f;
                }
            }
        }
        // The load finishes on a later frame, and rawImage keeps its old texture until then.
        StartCoroutine(SetPreview(rawImage, thumPath));
    }

    /// <summary>
    /// Builds a row labelled with the text after the last slash, with the top group transparent and
    /// the checkbox color at alpha 0, and wires its button. The row's index is its position in
    /// listView.
    /// </summary>
    public void AddItem(string name) {
        GameObject item = Instantiate(itemPrefab);
        item.GetComponent<ListItem>().nameText.text = name.Substring(name.LastIndexOf('/') + 1);
        item.GetComponent<ListItem>().topGroup.alpha = 0f;
        item.GetComponent<ListItem>().checkbox.color = new Color(255, 255, 255, 0);
        // Dialog strings are looked up at tap time, so they follow the current I18n language.
        item.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => {
            string deleteMsg = I18n.Instance.s("DeleteMsg");
            string cancelBtnText = I18n.Instance.s("Cancel");
            string deleteBtnText = I18n.Instance.s("Delete");
            string downloadMsg = I18n.Instance.s("SDCardDownloadMsg");
            string downloadBtnText = I18n.Instance.s("Download");
            // In edit mode a tap only flips the row's selection.
            if (editedMode) {
                item.GetComponent<ListItem>().toggle();
                return;
            }
        if (name.ToLower().EndsWith("avi") || name.ToLower().EndsWith("mp4")) {
                UnityEngine.Debug.Log("播放视频 " + name);
                // Phone mode plays the listed path directly.
                if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.Phone){
            videoPlayerController.SetVideoPath(name);
                // Clearing first leaves the player's delete button with exactly one handler, for
                // the video now playing.
                videoPlayerController.deleteButton.onClick.RemoveAllListeners();
                    videoPlayerController.deleteButton.onClick.AddListener(() => {
                    dialogTag = DELETE_DIALOG;
                deletePath = name;
                GetComponent<NativeHelper>().ShowDialog(string.Empty,deleteMsg, cancelBtnText, deleteBtnText);
                });
            } else {
                //sdcard模式，判断本地是否下载
                string folder = getFileFolder(name);
                string fileName = getFileName(name);
                // SD card mode plays only a copy cached in mediaPath under the same file name.
                // Without one, it asks whether to download instead.
                string videoPath = mediaBrowserController.mediaPath + "/" + fileName;
                if (!File.Exists(videoPath)) {
                    // Context for OnDialogButtonClick, set before the dialog opens.
                    dialogTag = DOWNLOAD_DIALOG;
                    downloadPath = name;
                    GetComponent<NativeHelper>().ShowDialog(string.Empty, downloadMsg, cancelBtnText, downloadBtnText);
                }
                else {
                    // deletePath below stays the SD card path, so deleting from the player goes
                    // through DeleteFile's SD card branch.
                    videoPlayerController.SetVideoPath(videoPath);
                    videoPlayerController.deleteButton.onClick.RemoveAllListeners();
                    videoPlayerController.deleteButton.onClick.AddListener(() => {
                        dialogTag = DELETE_DIALOG;
                        deletePath = name;
                        GetComponent<NativeHelper>().ShowDialog(string.Empty, deleteMsg, cancelBtnText, deleteBtnText);
                    });
                }
            }

        } else if (name.ToLower().EndsWith("jpg") || name.ToLower().EndsWith("png")) {
                string fileName = getFileName(name);
                // The preview's own delete button acts on the mediaPath file passed to ShowImage,
                // not on this deletePath.
                deletePath = name;
                // Photos in both modes are opened from mediaPath by file name.
                StartCoroutine(ShowImage(mediaBrowserController.mediaPath + "/" + fileName));
            }
            else {
                UnityEngine.Debug.Log("没有匹配 " + name.ToLower());
            }
        });
        listView.AddItem(item);
    }

    /// <summary>
    /// Loads the image at filePath into an existing texture through a file URL. A failure is only
    /// logged.
    /// </summary>
    public IEnumerator SetPreview(Texture2D texture, string filePath) {
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            www.LoadImageIntoTexture(texture);
        } else {
            Debug.LogError("ShowImage error: " + www.error);
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Same file-URL load as the other overload, but assigns a new non-readable texture to the
    /// RawImage instead of filling an existing one.
    /// </summary>
    public IEnumerator SetPreview(UnityEngine.UI.RawImage rawImage, string filePath) {
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            rawImage.texture = www.textureNonReadable;
        } else {
            Debug.LogError("ShowImage error: " + www.error);
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Loads filePath and, on success, opens an ImagePreview wired to delete and export that same
    /// file. On failure nothing is shown, and the error is logged with the URL.
    /// </summary>
    public IEnumerator ShowImage(string filePath) {
        Debug.Log("ShowImage");
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            // A 1x1 placeholder, which LoadImageIntoTexture resizes to the image further down.
            Texture2D texture = new Texture2D(1, 1);
            Debug.Log("texture width: " + texture.width + " height: " + texture.height);
            GameObject imageObj = Instantiate(imagePreviewPrefab);
            ImagePreview imagePreview = imageObj.GetComponent<ImagePreview>();
            imagePreview.texture = texture;
            if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.SDCard)
            {
                // SD card previews offer no delete button.
                imagePreview.delButton.gameObject.SetActive(false);
            }
            // Delete removes the file, closes the preview and tells the browser through
            // OnDeleteFile.
            imagePreview.onDelete.AddListener(() => {
                DeleteFile(filePath);
                imagePreview.Hide();
                mediaBrowserController.OnDeleteFile();
            });
            imagePreview.onExport.AddListener(() => {
                GetComponent<NativeHelper>().ExportImage(filePath);
            });
            www.LoadImageIntoTexture(texture);
            imagePreview.Show();
        } else {
            UnityEngine.Debug.LogError("ShowImage error: " + www.error + " url: " + www.url);
        }
        www.Dispose();
        www = null;
    }


    /// <summary>
    /// Removes the first entry equal to filePath from paths in both modes. It then deletes the file
    /// from disk (Phone) or over FTP (SD card) and rebuilds the rows.
    /// </summary>
    public void DeleteFile(string filePath){
        if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.Phone) {
            foreach (string path in paths) {
                if (path.Equals(filePath)) {
                    paths.Remove(path);
                    // Leaving the foreach right after Remove is required, because continuing to
                    // iterate a modified List throws InvalidOperationException.
                    break;
                }
            }
            // A missing file is only logged, and the entry is already gone from paths either way.
            if (File.Exists(filePath)) {
                File.Delete(filePath);
			UnityEngine.Debug.Log("删除文件: " + filePath);
            } else {
                UnityEngine.Debug.Log("路径不存在 " + filePath);
            }
            SetPaths(paths);
        } else {
            //sd卡删除处理
            UnityEngine.Debug.Log("删除sd卡里面的文件 " + filePath);
            foreach (string path in paths) {
                if (path.Equals(filePath)) {
                    paths.Remove(path);
                    break;
                }
            }
            // The entry leaves paths at once, but the rows are rebuilt only after ftp.delete
            // returns. The HUD covers the wait.
            GameObject hudObj = Instantiate(mediaBrowserController.hudPrefab);
            HUD hud = hudObj.GetComponent<HUD>();
            hud.message = I18n.Instance.s("Waiting");
            hud.Show();
            Looper.RunInNewThread(() => {
                // Runs inside Looper.RunInNewThread; only the RunInMainThread block touches the
                // HUD and the list.
                CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
                ftp.delete(filePath);
                Looper.RunInMainThread(() => {
                    hud.message = I18n.Instance.s("Deleted");
                    hud.type = HUD.Type.Success;
                    hud.Hide(2f);
                    SetPaths(paths);
                });
            });
        }
    }

    /// <summary>
    /// Delete / Down CallBack
    /// </summary>
    /// <param name="index"></param>
    public void OnDialogButtonClick(int index){
        // Index 1 is treated as the confirming button, the one labelled Delete or Download when
        // the dialog was shown. Any other index does nothing.
        if(dialogTag == DELETE_DIALOG && index == 1){
            DeleteFile(deletePath);
            // A single delete comes from the video player's delete button, so the player is closed
            // afterwards.
            videoPlayerController.Back();
            mediaBrowserController.OnDeleteFile();
        }
        if (dialogTag == DELETE_SELECTION && index == 1) {
            // Paths are resolved before deleting, because each DeleteFile removes an entry from
            // paths and rebuilds the rows, shifting indices. With paths [a, b, c] and selections
            // [0, 2], deleteList is [a, c]. Deleting by index after a is gone would read index 2
            // of a two-item list.
            List<string> deleteList = new List<string>();
            for (int i = 0; i < selections.Count; i++) {
                deleteList.Add(paths[selections[i]]);
            }
            for (int i = 0; i < deleteList.Count; i++) {
                Debug.Log("Delete " + deleteList[i]);
                DeleteFile(deleteList[i]);
            }
            mediaBrowserController.OnDeleteFile();
            // Leaves edit mode once the selection is deleted.
            ToggleActionButton();
        }
        if (dialogTag == DOWNLOAD_DIALOG && index == 1) {
            // Every entry whose path equals downloadPath starts its own download, and the local
            // file is named after the entry's name.
            foreach (FtpFile ftpFile in ftpFiles) {
                if (ftpFile.path.Equals(downloadPath)) {
                    string folder = getFileFolder(downloadPath);
                    string fileName = getFileName(downloadPath);
                    string videoPath = mediaBrowserController.mediaPath + "/" + ftpFile.name;
                    Debug.Log("videoPath: " + videoPath + " sdcard path: " + ftpFile.name);
                    GameObject hudWithActionBtnObj = Instantiate(mediaBrowserController.hudWithActionPrefab);
                    // Shadows the actionButton field: this is the HUD's own button, used to
                    // cancel.
                    UnityEngine.UI.Button actionButton = hudWithActionBtnObj.GetComponentInChildren<UnityEngine.UI.Button>();
                    HUD hud = hudWithActionBtnObj.GetComponent<HUD>();
                    hud.message = "";
                    hud.Show();
                    // Per-entry values captured by the background lambdas.
                    FtpFile file = ftpFile;
                    CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
                    actionButton.onClick.AddListener(() => {
                        // Sets a flag on the same CustomFtp instance that the download thread
                        // uses.
                        ftp.cancelDownload = true;
                    });
                    Looper.RunInNewThread(() => {
                        bool suc = ftp.download(file, videoPath, (downloaded, total) => {
                            // Whole percent of the transfer. For example, 512 of 2048 gives 0.25 ×
                            // 100 = 25.
                            int percent = (int)((float)downloaded / (float)total * 100f);
                            Looper.RunInMainThread(() => {
                                hud.message = I18n.Instance.s("Download") + ":" + percent + "%";
                            });
                        });
                        if (suc) {
                            Looper.RunInMainThread(() => {
                                actionButton.gameObject.SetActive(false);
                                hud.message = I18n.Instance.s("DownloadFinished");
                                hud.type = HUD.Type.Success;
                                hud.Hide(2f);
                                // Rebuilt rows rerun textureForIndex, which now finds the cached
                                // copy and leaves the top group at alpha 0.
                                SetPaths(paths);
                            });
                        }
                        else {
                            Looper.RunInMainThread(() => {
                                actionButton.gameObject.SetActive(false);
                                // A false result from download is reported as cancelled.
                                hud.message = I18n.Instance.s("Canceled");
                                hud.type = HUD.Type.Error;
                                hud.Hide(2f);
                            });                           
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Flips edit mode, relabels the action button, and shows or hides every row's checkbox.
    /// Leaving edit mode also deselects checked rows through toggle, so their sprite resets.
    /// </summary>
    public void ToggleActionButton() {
        editedMode = !editedMode;
        if (editedMode) {
            actionButton.GetComponentInChildren<UnityEngine.UI.Text>().text = I18n.Instance.s("Cancel");
        } else {
            actionButton.GetComponentInChildren<UnityEngine.UI.Text>().text = I18n.Instance.s("Edit");
        }
        for (int i = 0; i < listView.itemList.Count; i++) {
            GameObject item = listView.itemList[i];
            item.GetComponent<ListItem>().selectionMode = editedMode;
            if (editedMode) {
                item.GetComponent<ListItem>().checkbox.color = new Color(255, 255, 255);
            } else {
                item.GetComponent<ListItem>().checkbox.color = new Color(255, 255, 255, 0);
                if (item.GetComponent<ListItem>().isSelected) {
                    item.GetComponent<ListItem>().toggle();
                }
            }
        }
    }

    /// <summary>
    /// Records the indices of checked rows into selections and opens a confirmation only when at
    /// least one is checked. OnDialogButtonClick does the deleting.
    /// </summary>
    public void DeleteSelection() {
        selections = new List<int>();
        for (int i = 0; i < listView.itemList.Count; i++) {
            GameObject item = listView.itemList[i];
            if (item.GetComponent<ListItem>().isSelected) {
                selections.Add(i);
            }
        }
        if (selections.Count > 0) {
            string message = I18n.Instance.s("DeleteMsg");
            string cancelString = I18n.Instance.s("Cancel");
            string deleteString = I18n.Instance.s("Delete");
            dialogTag = DELETE_SELECTION;
            GetComponent<NativeHelper>().ShowDialog(string.Empty, message, cancelString, deleteString);
        }
    }

    /// <summary>
    /// Both list switches leave the export button hidden.
    /// </summary>
    public void ShowImageList() {
        exportButton.gameObject.SetActive(false);
    }
    ///视频列表事件
    public void ShowVideoList() {
        exportButton.gameObject.SetActive(false);
        if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.SDCard) {
            exportButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Exports the checked rows ending in avi, and does nothing in SD card mode. Each file goes to
    /// NativeHelper.ExportVideo and is loaded in ijkPlayer, so OnVideoReady can add its duration to
    /// the progress total.
    /// </summary>
    public void ExportSelection() {
        if (mediaBrowserController.browserMode == MediaBrowserController.BrowserMode.SDCard)
            return;
        selections = new List<int>();
        for (int i = 0; i < listView.itemList.Count; i++) {
            GameObject item = listView.itemList[i];
            if (item.GetComponent<ListItem>().isSelected) {
                selections.Add(i);
            }
        }
        // With no checked rows, no HUD is shown and nothing is exported.
        if (selections.Count <= 0) return;
        HUD hud = mediaBrowserController.ShowHUD();
        hud.message = I18n.Instance.s("Exporting") + ":" + 0 + "%";
        NativeHelper helper = GetComponent<NativeHelper>();
        // Replaces any listener from an earlier export, so finishing drives only this run's HUD.
        helper.onMovConvertFinished.RemoveAllListeners();
        // On finish, the estimate coroutine is stopped, progress jumps to 100%, and ExportSuc
        // wraps up.
        helper.onMovConvertFinished.AddListener(() => {
            if (exportCoroutine != null) {
                StopCoroutine(exportCoroutine);
                exportCoroutine = null;
            }
            curDuration = totalDuration;
            hud.message = I18n.Instance.s("Exporting") + ":" + 100 + "%";
            StartCoroutine(ExportSuc(hud));
        });
        // Starting the total at 1 keeps the progress division away from zero before any video
        // reports its duration.
        totalDuration = 1;
        curDuration = 0;
        Looper.RunInNewThread(() => {
            for (int i = 0; i < selections.Count; i++) {
                string videoPath = paths[selections[i]];
                // Only names ending in avi, in any case, are exported; other files are skipped.
                if (videoPath.ToLower().EndsWith("avi")) {
                    helper.ExportVideo(videoPath);
                    ijkPlayer.videoPath = videoPath;
                    ijkPlayer.VideoLoad();
                    // Removing before adding keeps OnVideoReady registered once, however many
                    // files load.
                    ijkPlayer.onReady.RemoveListener(OnVideoReady);
                    ijkPlayer.onReady.AddListener(OnVideoReady);
                }
            }
        });
        // The estimate starts after a one-second delay.
        StartCoroutine(DelayExportProgress(hud));
    }

    /// <summary>
    /// Waits a second on the 100% message, then shows Finished, calls Hide(2f) and leaves edit
    /// mode.
    /// </summary>
    public IEnumerator ExportSuc(HUD hud) {
        yield return new WaitForSeconds(1f);
        hud.type = HUD.Type.Success;
        hud.message = I18n.Instance.s("Finished");
        hud.Hide(2f);
        ToggleActionButton();
    }

    public void OnVideoReady() {
        long duration = ijkPlayer.GetDuration();
        Debug.Log("ijkPlayer.GetDuration= " + duration);
        // Integer division by 1000 happens before the add, so a duration under 1000 adds nothing.
        totalDuration += duration / 1000;
    }

    public IEnumerator ExportProgress(HUD hud) {
        while (true) {
            Debug.Log("totalDuration =  = " + totalDuration + "curDuration = " + curDuration);
            // Estimate scaled by 1.8: with totalDuration 51 and curDuration 10, 1800 / 51 = 35.3,
            // shown as 35%. The loop runs until it is stopped, so the clamps below keep it from
            // showing 100 before the finish event.
            float progress = 100f * curDuration * 1.8f/ totalDuration;
            // Values from 90 through 99 all show 92, and 100 or more shows 99.
            if (progress >= 90 && progress <= 99) {
                progress = 92;
            }
            if (progress >= 100) {
                progress = 99;
            }
            hud.message = I18n.Instance.s("Exporting") + ":" + Math.Floor(progress) + "%";
            curDuration += 1;
            yield return new WaitForSeconds(1f);
        }
    }
    /// <summary>
    /// 延时启动
    /// </summary>
    /// <param name="hud"></param>
    /// <returns></returns>
    public IEnumerator DelayExportProgress(HUD hud){
        yield return new WaitForSeconds(1f);
        exportCoroutine = StartCoroutine(ExportProgress(hud));
    }

}
