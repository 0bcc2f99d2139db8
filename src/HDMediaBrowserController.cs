/*
 * Drives a media library screen that counts, lists and fetches photos and videos, either from a
 * local record folder or, on some hardware, from a device's SD card over FTP. Start builds the
 * local folder tree through GetMediaPath and fills the two count labels. The Show and Hide methods
 * set browserMode and mediaType, hand a path list to the list container's controller and slide
 * that panel with a coroutine. The SD card lists are fetched on a worker thread and handed back to
 * the main thread before any UI is touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HDMediaBrowserController : MonoBehaviour
{

    public GameObject itemPrefab;

    public ListView listView;

    public GameObject imagePreviewPrefab;

    public GameObject listContainer;

    public Text imageNumberText;

    public Text videoNumberText;

    public GameObject TFCardImageWrapper;

    public GameObject TFCardVideoWrapper;

    public RectTransform contentRect;

    public GameObject toastPrefab;

    public GameObject hudPrefab;

    public GameObject hudWithActionPrefab;

    /// <summary>
    /// Local folder holding saved media; every local listing and download in this class uses it, so
    /// it must be set before any of them runs.
    /// </summary>
    public string mediaPath;

    /// <summary>
    /// Subfolder of mediaPath that receives video thumbnails downloaded from the SD card.
    /// </summary>
    public string previewPath;

    public BrowserMode browserMode;


    public string saveFolder = "Record";
    public enum BrowserMode
    {
        Phone,
        SDCard
    }


    public MediaType mediaType = MediaType.Photo;

    public enum MediaType
    {
        None,
        Photo,
        Video
    }

    // Use this for initialization
    void Start()
    {

        Umeng.GA.StartLevel("媒体库");

        // This must run before GetMediaPath, which combines saveFolder into the path; with a
        // product name of "Cam" the folder becomes <storage>/Cam/CamRecord.
        saveFolder = Application.productName + "Record";

        // The TF card panels stay visible only when the device reports its card online; the
        // listener added here keeps them in step with later state changes.
        if (App.isVALLATRODevice)
        {
            if (!JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE))
            {
                TFCardImageWrapper.SetActive(false);
                TFCardVideoWrapper.SetActive(false);
            }

            JLRemoteDevice.GetInstance().onReceive.AddListener(JieLiOnReceive);
        } else
        {
            TFCardImageWrapper.SetActive(false);
            TFCardVideoWrapper.SetActive(false);
        }

        if (App.hardware == HardwardType.JieLi)
        {
            mediaPath = JLRemoteDevice.GetInstance().GetMediaPath();
        } else if (App.hardware == HardwardType.Realtek)
        {
            mediaPath = RealtekRemoteDevice.GetInstance().GetMediaPath();
        }

        // GetMediaPath also creates any missing folders, so the directory listings below cannot
        // fail on a missing folder.
        mediaPath = GetMediaPath();

        previewPath = mediaPath + "/preview";

        imageNumberText.text = string.Empty + GetImagePaths().Count;

        videoNumberText.text = string.Empty + GetVideoPaths().Count;
    }

    /// <summary>
    /// Creates &lt;storage&gt;/&lt;productName&gt;/&lt;saveFolder&gt;/preview one level at a time
    /// where missing and returns the saveFolder level, not the preview folder.
    /// </summary>
    public string GetMediaPath()
    {
        var storageDirectory = gameObject.GetComponent<NativeHelper>().GetStorageDirectory();

        var productPath = Path.Combine(storageDirectory, Application.productName);

        if (!Directory.Exists(productPath))
        {
            Directory.CreateDirectory(productPath);
        }

        var folderPath = Path.Combine(productPath, saveFolder);

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        var previewFolder = Path.Combine(folderPath, "preview");

        if (!Directory.Exists(previewFolder))
        {
            Directory.CreateDirectory(previewFolder);
        }

        return folderPath;

    }

    private void OnDisable()
    {
        // Removes the listener that Start added.
        if (App.isVALLATRODevice)
        {
            JLRemoteDevice.GetInstance().onReceive.RemoveListener(JieLiOnReceive);
        }
    }


    private void JieLiOnReceive(JLMessage msg)
    {
        // Only card state messages matter here; args[0] carries the state, which is compared with
        // the online constant.
        if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE))
        {
            if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE))
            {
                TFCardImageWrapper.SetActive(true);
                TFCardVideoWrapper.SetActive(true);
            }
            else
            {
                TFCardImageWrapper.SetActive(false);
                TFCardVideoWrapper.SetActive(false);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Slides the panel in by lerping the x of both offsets from their current values to 0. With
    /// offsetMin.x at 1280 and duration 0.2, after 0.1 s x is 640; Lerp clamps at 1, so x reaches
    /// exactly 0 and the loop ends. If x is already 0 or less, nothing moves.
    /// </summary>
    IEnumerator ShowListContainer(float duration)
    {
        RectTransform rt = listContainer.GetComponent<RectTransform>();

        Vector2 minVec = rt.offsetMin;
        Vector2 maxVec = rt.offsetMax;
        float minValue = minVec.x;
        float maxValue = maxVec.x;

        float used = 0;
        while (minVec.x > 0f)
        {
            used += Time.deltaTime;
            minVec.x = Mathf.Lerp(minValue, 0, used / duration);
            maxVec.x = Mathf.Lerp(maxValue, 0, used / duration);
            Debug.Log("minx " + minVec.x);
            rt.offsetMax = maxVec;
            rt.offsetMin = minVec;
            yield return null;
        }
    }


    IEnumerator HideListContainer (float duration)
    {

        // Edit mode is left and the list is cleared before the slide starts, so the hidden panel
        // holds no stale previews.
        if (listContainer.GetComponent<HDListContainerController>().editedMode)
        {
            // 移出来的时候退出编辑模式
            listContainer.GetComponent<HDListContainerController>().ToggleActionButton();
        }

        // 清空之前的预览图
        listContainer.GetComponent<HDListContainerController>().listView.Clear();

        RectTransform rt = listContainer.GetComponent<RectTransform>();

        Vector2 minVec = rt.offsetMin;
        Vector2 maxVec = rt.offsetMax;
        float minValue = minVec.x;
        float maxValue = maxVec.x;

        float used = 0;
        // Mirror of ShowListContainer: both offsets are lerped toward 1280 and the loop ends once
        // offsetMin.x reaches it.
        while (minVec.x < 1280f)
        {
            used += Time.deltaTime;
            minVec.x = Mathf.Lerp(minValue, 1280f, used / duration);
            maxVec.x = Mathf.Lerp(maxValue, 1280f, used / duration);
            Debug.Log("minx " + minVec.x);
            rt.offsetMax = maxVec;
            rt.offsetMin = minVec;
            yield return null;
        }
    }
    

    /// <summary>
    /// Matches any top-level file in mediaPath whose name ends in "jpg" in any letter case; files
    /// in the preview subfolder are not listed.
    /// </summary>
    public List<string> GetImagePaths()
    {
        var files = Directory.GetFiles(mediaPath);

        List<string> data = new List<string>();
        foreach (var f in files)
        {
            if (f.ToLower().EndsWith("jpg"))
            {
                data.Add(f);
            }
        }

        return data;
    }

    /// <summary>
    /// Keeps names ending in "avi" or "mp4", and passes each match to NativeHelper.ScanMediaFile,
    /// so every count refresh does this again for every video.
    /// </summary>
    public List<string> GetVideoPaths()
    {
        var files = Directory.GetFiles(mediaPath);

        List<string> data = new List<string>();
        foreach (var f in files)
        {
            if (f.ToLower().EndsWith("avi") || f.ToLower().EndsWith("mp4"))
            {
                data.Add(f);

                gameObject.GetComponent<NativeHelper>().ScanMediaFile(f);
            }
        }

        return data;
    }


    public void ShowImageList ()
    {

        // Mode and type are set before the list is filled; SetPaths runs at once while the slide
        // is still animating.
        browserMode = BrowserMode.Phone;
        mediaType = MediaType.Photo;

        StartCoroutine(ShowListContainer(0.2f));
        listContainer.GetComponent<HDListContainerController>().SetPaths(GetImagePaths());
    }

    public void HideImageList ()
    {
        StartCoroutine(HideListContainer(0.2f));
    }

    public void ShowVideoList()
    {

        browserMode = BrowserMode.Phone;
        mediaType = MediaType.Video;

        StartCoroutine(ShowListContainer(0.2f));
        listContainer.GetComponent<HDListContainerController>().SetPaths(GetVideoPaths());

    }

    /// <summary>
    /// Recounts both folders from disk rather than adjusting the labels, so they match whatever the
    /// delete left behind.
    /// </summary>
    public void OnDeleteFile()
    {
        imageNumberText.text = string.Empty + GetImagePaths().Count;

        videoNumberText.text = string.Empty + GetVideoPaths().Count;
    }


    public void ShowTFCardImageList ()
    {
        // Mode and type change even when the hardware check below fails, in which case nothing
        // else happens.
        browserMode = BrowserMode.SDCard;
        mediaType = MediaType.None; 

        if (App.hardware == HardwardType.JieLi)
        {
            Debug.Log("Show TF Card Image List");

            // Stops with a toast when the card is not online, before a HUD or thread is created.
            if (!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState))
            {
                ShowToast(I18n.Instance.s("SDNotOnline"));
                return;
            }

            var HUDObj = Instantiate(hudPrefab);
            HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
            HUDObj.GetComponent<HUD>().Show();

            Looper.RunInNewThread(() =>
            {
                var ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
                // Runs off the main thread, so the FTP listing and downloads do not block the UI
                // while the HUD is shown.
                var images = ftp.list("DCIMA/");

                List<string> localFiles = new List<string>();
                foreach (var file in images)
                {
                    if (file.name.ToLower().EndsWith("jpg"))
                    {
                        string localPath = mediaPath + "/" + file.name;
                        // A remote name such as "../x.jpg" would resolve outside mediaPath, so
                        // that entry is skipped and neither downloaded nor listed.
                        if (!IsInsideFolder(mediaPath, localPath))
                        {
                            continue;
                        }
                        // Files already present locally are not downloaded again.
                        if (!File.Exists(localPath))
                        {
                            ftp.download(file, mediaPath + "/" + file.name, null);
                        }

                        // The list keeps the remote path, not the local copy's path.
                        localFiles.Add(file.path);
                    }
                }

                // The HUD, the coroutine and the list are touched only here on the main thread, as
                // the engine requires for its objects.
                Looper.RunInMainThread(() =>
                {
                    HUDObj.GetComponent<HUD>().Hide();

                    StartCoroutine(ShowListContainer(0.2f));

                    listContainer.GetComponent<HDListContainerController>().SetPaths(localFiles);
                    // The controller gets the full remote listing, including entries that were
                    // filtered out above.
                    listContainer.GetComponent<HDListContainerController>().ftpFiles = images;
                    listContainer.GetComponent<HDListContainerController>().exportButton.gameObject.SetActive(false);
                });



            });

        }

    }

    public void ShowTFCardVideoList()
    {
        browserMode = BrowserMode.SDCard;
        mediaType = MediaType.None;

        if (App.hardware == HardwardType.JieLi)
        {

            if (!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState))
            {
                ShowToast(I18n.Instance.s("SDNotOnline"));
                return;
            }


            var HUDObj = Instantiate(hudPrefab);
            HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
            HUDObj.GetComponent<HUD>().Show();

            Looper.RunInNewThread(() =>
            {
                var ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
                var images = ftp.list("DCIMA/");
                List<string> localFiles = new List<string>();
                foreach (var file in images)
                {
                    // Only "avi" files are kept here, though the local video count also accepts
                    // "mp4".
                    if (file.name.ToLower().EndsWith("avi"))
                    {
                        // A remote "clip.avi" gets its thumbnail at preview/clip.avi.jpg; unlike
                        // the image list, no existing-file check stops it being fetched again.
                        var previewFilePath = previewPath + "/" + file.name + ".jpg";
                        if (!IsInsideFolder(previewPath, previewFilePath))
                        {
                            continue;
                        }
                        ftp.tryToDownloadThumbnail(file, previewFilePath);

                        localFiles.Add(file.path);
                    }
                }

                Looper.RunInMainThread(() =>
                {
                    HUDObj.GetComponent<HUD>().Hide();

                    StartCoroutine(ShowListContainer(0.2f));

                    listContainer.GetComponent<HDListContainerController>().SetPaths(localFiles);
                    listContainer.GetComponent<HDListContainerController>().ftpFiles = images;
                    listContainer.GetComponent<HDListContainerController>().exportButton.gameObject.SetActive(false);
                });


            });
        }

    }

    /// <summary>
    /// Sets the first Text found in the toast's children and shows it with a value of 1.0.
    /// </summary>
    public void ShowToast(string text)
    {
        var toastObj = Instantiate(toastPrefab);
        var toast = toastObj.GetComponent<Toast>();

        var textObj = toastObj.GetComponentInChildren<Text>();
        textObj.text = text;

        toast.Show(1.0f);
    }

    /// <summary>
    /// Shows a HUD with no message set and returns it so the caller can hide it.
    /// </summary>
    public HUD ShowHUD()
    {
        var HUDObj = Instantiate(hudPrefab);
        HUDObj.GetComponent<HUD>().Show();

        return HUDObj.GetComponent<HUD>();
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // Trailing separators are trimmed and exactly one is added, so "/a/Record" accepts
        // "/a/Record/x.jpg" but not "/a/RecordX/x.jpg"; both paths are made absolute first, which
        // resolves any ".." parts.
        var baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(path);
        return full.StartsWith(baseFull, StringComparison.Ordinal);
    }
}
