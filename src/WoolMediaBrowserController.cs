/*
 * Runs the media library screen: it sets up the local storage folders, shows photo and video
 * counts, and slides a list panel in or out while handing it paths. Phone lists come straight from
 * files in mediaPath; SD card lists are fetched over FTP on a worker thread, where missing images
 * and video thumbnails are downloaded first, then the remote paths and full listing go to the list
 * controller on the main thread. The list controller reads browserMode, mediaPath and previewPath,
 * so each Show method sets the mode before filling the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
/**
 * 媒体浏览器控制器
 * **/
public class WoolMediaBrowserController : MonoBehaviour {
	/// <summary>
	/// Where list items come from: local files, or the remote SD card over FTP.
	/// </summary>
	public enum BrowserMode {
		Phone = 0,
		SDCard = 1
	}

	public enum MediaType {
		None = 0,
		Photo = 1,
		Video = 2
	}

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

    public Button pictureButton;
    public Button videoButton;

	/// <summary>
	/// Local folder holding media and downloaded copies; set in Start from GetMediaPath.
	/// </summary>
	public string mediaPath;
	/// <summary>
	/// Folder for video thumbnails, mediaPath + "/preview", created by GetMediaPath.
	/// </summary>
	public string previewPath;
	public BrowserMode browserMode;
	/// <summary>
	/// Name of the media subfolder; Start replaces the default with the product name plus "Record"
	/// before GetMediaPath uses it.
	/// </summary>
	public string saveFolder = "Record";
	public MediaType mediaType = MediaType.Photo;
	
	// Use this for initialization
	void Start () {
		Umeng.GA.StartLevel ("媒体库");

		saveFolder = Application.productName + "Record";
		// SD card wrappers stay hidden unless the device supports them and reports the card
		// online; the listener then keeps them in step with card state.
		if (!App.isVALLATRODevice) {
			TFCardImageWrapper.SetActive(false);
			TFCardVideoWrapper.SetActive(false);			
		} else {
			if (!JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
			    TFCardImageWrapper.SetActive(false);
			    TFCardVideoWrapper.SetActive(false);					
			}
			
		    JLRemoteDevice.GetInstance().onReceive.AddListener(JieLiOnReceive);
		}

		if (App.hardware == HardwardType.JieLi) {
			mediaPath = JLRemoteDevice.GetInstance().GetMediaPath();
		} else if (App.hardware == HardwardType.Realtek) {
			mediaPath = RealtekRemoteDevice.GetInstance().GetMediaPath();	
		}	
		
		// The device-reported path set above is replaced here by the local storage folder.
		mediaPath = GetMediaPath();
		previewPath = mediaPath + "/preview";
		imageNumberText.text = "" + GetImagePaths().Count;
		videoNumberText.text = "" + GetVideoPaths().Count;
	}

	/// <summary>
	/// Builds, creating any missing folder, storage/product/saveFolder and its preview subfolder,
	/// and returns the former. E.g. storage "/s" and product "Cam" give "/s/Cam/CamRecord".
	/// </summary>
	public string GetMediaPath() {
		string rootPath = base.GetComponent<NativeHelper>().GetStorageDirectory();
		string productPath = Path.Combine(rootPath, Application.productName);

		if (!Directory.Exists(productPath)) {
			Directory.CreateDirectory(productPath);
		}

		string subPath = Path.Combine(productPath, saveFolder);
		if (!Directory.Exists(subPath)) {
			Directory.CreateDirectory(subPath);
		}

		//创建预览缓存文件夹
		string previewDir = Path.Combine(subPath, "preview");
		if (!Directory.Exists(previewDir)) {
			Directory.CreateDirectory(previewDir);
		}
		return subPath;
	}

	/// <summary>
	/// Same plain-name check as the list controller, used to filter FTP entries before their names
	/// are joined to local folders.
	/// </summary>
	private static bool IsPlainFileName(string name) {
		return !string.IsNullOrEmpty(name)
			&& name != "." && name != ".."
			&& name.IndexOf('/') < 0 && name.IndexOf('\\') < 0
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	/// <summary>
	/// Removes the listener Start adds, under the same condition.
	/// </summary>
	void OnDisable() {
		if (App.isVALLATRODevice) {
			JLRemoteDevice.GetInstance().onReceive.RemoveListener(JieLiOnReceive);			
		}
	}

	/// <summary>
	/// SD state messages show the wrappers only when the first argument is the online value; other
	/// messages are ignored.
	/// </summary>
	void JieLiOnReceive(JLMessage msg) {
	    if (msg.name.Equals(JLCommon.CMD_SDCARD_STATE)) {
			if (msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE)) {
				TFCardImageWrapper.SetActive(true);
				TFCardVideoWrapper.SetActive(true);		
			}else{
				TFCardImageWrapper.SetActive(false);
				TFCardVideoWrapper.SetActive(false);		
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Slides the panel's horizontal offsets from where they are to 0 over duration seconds.
	/// Mathf.Lerp clamps t to 1, so once used reaches duration the offset is exactly 0 and the loop
	/// ends; 0.2 s at 60 fps takes about 12 frames. If offsetMin.x is already 0 or less nothing
	/// moves.
	/// </summary>
	IEnumerator ShowListContainer(float duration) {
		RectTransform rectTransform = listContainer.GetComponent<RectTransform>();
		Vector2 offsetMin = rectTransform.offsetMin;
		Vector2 offsetMax = rectTransform.offsetMax;
		
		float minX = offsetMin.x;
		float maxX = offsetMax.x;
		
		float used = 0;
		while (offsetMin.x > 0) {
			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp(minX, 0, used / duration);
			offsetMax.x = Mathf.Lerp(maxX, 0, used / duration);
			Debug.Log("minx " + offsetMin.x);
			rectTransform.offsetMax = offsetMax;
			rectTransform.offsetMin = offsetMin;
			yield return null;
		}
	}

	/// <summary>
	/// Leaves edit mode and clears the list first, then slides both offsets toward 1280 the same
	/// way until offsetMin.x reaches it.
	/// </summary>
	IEnumerator HideListContainer(float duration) {
		if (listContainer.GetComponent<WoolListContainerController>().editedMode) {
			listContainer.GetComponent<WoolListContainerController>().ToggleActionButton();
		}
		listContainer.GetComponent<WoolListContainerController>().listView.Clear();

		RectTransform rectTransform = listContainer.GetComponent<RectTransform>();
		Vector2 offsetMin = rectTransform.offsetMin;
		Vector2 offsetMax = rectTransform.offsetMax;
		
		float minX = offsetMin.x;
		float maxX = offsetMax.x;
		
		float used = 0;
		while (offsetMin.x < 1280) {
			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp(minX, 1280, used / duration);
			offsetMax.x = Mathf.Lerp(maxX, 1280, used / duration);
			Debug.Log("minx " + offsetMin.x);
			rectTransform.offsetMax = offsetMax;
			rectTransform.offsetMin = offsetMin;
			yield return null;
		}
	}

	/// <summary>
	/// Top-level files in mediaPath ending in jpg, matched without case; png files are not
	/// included.
	/// </summary>
	public List<string> GetImagePaths() {
		string jlMediaPath = mediaPath;
		string[] files = Directory.GetFiles(jlMediaPath);
		List<string> paths = new List<string>();
		
		foreach (string filePath in files) {
			if (filePath.ToLower().EndsWith("jpg")) {
				paths.Add(filePath);
			}
		}
		
		
		return paths;
	}
	
	/// <summary>
	/// Same for avi and mp4; each match is also passed to ScanMediaFile, so every count refresh
	/// rescans them.
	/// </summary>
	public List<string> GetVideoPaths() {
		string jlMediaPath = mediaPath;
		string[] files = Directory.GetFiles(jlMediaPath);
		List<string> paths = new List<string>();
		
		foreach (string filePath in files) {
            if (filePath.ToLower().EndsWith("avi") || filePath.ToLower().EndsWith("mp4")) {
				paths.Add(filePath);
                base.GetComponent<NativeHelper>().ScanMediaFile(filePath);
			}
		}
		
		return paths;
	}
	
	/// <summary>
	/// Mode and type are set before filling the list because the list controller reads them for
	/// previews and taps.
	/// </summary>
	public void ShowImageList() {
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Photo;
                                    
		StartCoroutine(ShowListContainer(0.2f));
		listContainer.GetComponent<WoolListContainerController>().SetPaths(GetImagePaths());
	}
	
	public void HideImageList() {
        pictureButton.gameObject.SetActive(true);
        videoButton.gameObject.SetActive(true);
		StartCoroutine(HideListContainer(0.2f));
	}

	public void ShowVideoList() {
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Video;

		StartCoroutine(ShowListContainer(0.2f));
		listContainer.GetComponent<WoolListContainerController>().SetPaths(GetVideoPaths());
	}
	
	public void OnPictureButtonTouch() {
        pictureButton.gameObject.SetActive(false);
        videoButton.gameObject.SetActive(false);
		ShowImageList();
	}

	public void OnVideoButtonTouch() {
		ShowVideoList();
        pictureButton.gameObject.SetActive(false);
        videoButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Recounts both kinds from disk after a delete.
	/// </summary>
	public void OnDeleteFile() {
		imageNumberText.text = "" + GetImagePaths().Count;
		videoNumberText.text = "" + GetVideoPaths().Count;
	}

	/// <summary>
	/// Acts only for the hardware type checked here; otherwise only the mode changes. The worker
	/// lists "DCIMA/", downloads each plain-named jpg missing from mediaPath, and collects remote
	/// paths, which the list controller maps to local copies by file name. The full listing is kept
	/// on the controller for later downloads.
	/// </summary>
	public void ShowTFCardImageList() {
		browserMode = BrowserMode.SDCard;
		mediaType = MediaType.None;

		if (App.hardware == HardwardType.JieLi) {
			Debug.Log("Show TF Card Image List");
			if (!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState))	{
                ShowToast ("SD卡不在线");
			} else {
				GameObject HUDObj =Instantiate(hudPrefab);
				HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
				HUDObj.GetComponent<HUD>().Show();
				
				Looper.RunInNewThread(() => {
					CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
					FtpFile[] files = ftp.list("DCIMA/");
					List<string> localFiles = new List<string>();
					foreach (FtpFile file in files) {
						if (IsPlainFileName(file.name) && file.name.ToLower().EndsWith("jpg")) {
							string local = mediaPath + "/" + file.name;
							if (!File.Exists(local)) {
								//下载文件
								ftp.download (file, mediaPath + "/" + file.name, null);
							}
							// The remote path is listed even when the download is skipped because
							// a local copy exists.
							localFiles.Add(file.path);
						}
					}
					
					Looper.RunInMainThread(() => {
						HUDObj.GetComponent<HUD>().Hide();
						StartCoroutine(ShowListContainer(0.2f));
						listContainer.GetComponent<WoolListContainerController>().SetPaths(localFiles);
						listContainer.GetComponent<WoolListContainerController>().ftpFiles = files;
					});
				});
			}
		}
	}

	/// <summary>
	/// Same flow for avi files, but only a thumbnail is fetched, saved as previewPath + name +
	/// ".jpg", the name textureForIndex looks up; the video itself is downloaded on tap.
	/// </summary>
	public void ShowTFCardVideoList() {
		browserMode = BrowserMode.SDCard;
		mediaType = MediaType.None;

		if (App.hardware == HardwardType.JieLi) {
			if (!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState))	{
                ShowToast ("SD卡不在线");
			} else {
				GameObject HUDObj = Instantiate(hudPrefab);
				HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
				HUDObj.GetComponent<HUD>().Show();
				
				Looper.RunInNewThread(() => {
					CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
					FtpFile[] files = ftp.list("DCIMA/");
					List<string> localFiles = new List<string>();
					foreach (FtpFile file in files) {
						if (IsPlainFileName(file.name) && file.name.ToLower().EndsWith("avi")) {
							string local = previewPath + "/" + file.name + ".jpg";
                            ftp.tryToDownloadThumbnail(file, local);
						    localFiles.Add(file.path);
						}
					}
					
					Looper.RunInMainThread(() => {
						HUDObj.GetComponent<HUD>().Hide();
						StartCoroutine(ShowListContainer(0.2f));
						listContainer.GetComponent<WoolListContainerController>().SetPaths(localFiles);
						listContainer.GetComponent<WoolListContainerController>().ftpFiles = files;
					});
				});
			}
		}
	}

	public void ShowToast(string text) {
		GameObject obj = Instantiate(toastPrefab);
		Toast toast = obj.GetComponent<Toast>();
		obj.GetComponentInChildren<Text>().text = text;
		toast.Show(1);
	}

	/// <summary>
	/// Creates and shows a HUD and returns it so the caller can set its message and hide it.
	/// </summary>
	public HUD ShowHUD() {
        GameObject obj = Instantiate(hudPrefab);
        obj.GetComponent<HUD>().Show();
        return obj.GetComponent<HUD>();
    }
}
