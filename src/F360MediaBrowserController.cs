/*
 * Browses photos and videos kept in a local folder and, for JieLi hardware, on the camera's SD
 * card. Start builds the local folder, fills the photo and video counts and, after a short wait,
 * opens the photo list. Each Show method sets browserMode and mediaType, slides the list panel in
 * and hands it a list of paths. SD-card listings do their FTP work on a background thread behind a
 * HUD, then switch back to the main thread to update the panel. On a VALLATRO device, a message
 * listener added in Start and removed in OnDisable toggles the SD-card entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// Its list panel is ListContainerController.
using F360ListContainerController = ListContainerController;

public class F360MediaBrowserController : MonoBehaviour {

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
	public string saveFolder = "Record"; 

	// media path
	public string mediaPath;
	public string previewPath;

	public BrowserMode browserMode = BrowserMode.Phone;
	public MediaType mediaType = MediaType.Photo;

	// Use this for initialization
	void Start () {
		Umeng.GA.StartLevel("媒体库");
		// Replaces any inspector value, so Start names the local folder after the product, for
		// example "F360Record" for a product named F360.
		saveFolder = UnityEngine.Application.productName + "Record";


		if (!App.isVALLATRODevice) {
			TFCardImageWrapper.SetActive (false);
			TFCardVideoWrapper.SetActive (false);
		} else {
			// SD-card entries stay visible only while the remote device reports its card online;
			// JieLiOnReceive updates them when the state changes later.
			if (JLRemoteDevice.GetInstance ().sdCardState.Equals (JLCommon.ARGS_SDCARD_ONLINE) == false) {
				TFCardImageWrapper.SetActive (false);
				TFCardVideoWrapper.SetActive (false);
			}
			JLRemoteDevice.GetInstance ().onReceive.AddListener (JieLiOnReceive);
		}

		// get media path from camera
		if (App.hardware == HardwardType.JieLi) {
			mediaPath = JLRemoteDevice.GetInstance().GetMediaPath();
		} else if (App.hardware == HardwardType.Realtek) {
			mediaPath = RealtekRemoteDevice.GetInstance().GetMediaPath();
		} 
		// Whatever the device returned above is replaced by the local storage folder, which the
		// counts, the lists and previewPath all use.
		mediaPath = GetMediaPath();
		previewPath = mediaPath + "/preview";

		imageNumberText.text = string.Empty + GetImagePaths().Count;
		videoNumberText.text = string.Empty + GetVideoPaths().Count;

		StartCoroutine(starListContent()); 
	}

	private IEnumerator starListContent ()
	{
		// Waits 0.2 seconds, then opens the local photo list in both this controller and the
		// panel.
		yield return new WaitForSeconds(0.2f); 

		ShowImageList ();
		listContainer.GetComponent<F360ListContainerController> ().ShowImageList();
	}
	/// <summary>
	/// Builds storage/productName/saveFolder and its preview subfolder, creating any that are
	/// missing, and returns the middle one; with storage "/sdcard" and product "F360" it returns
	/// "/sdcard/F360/F360Record".
	/// </summary>
	public string GetMediaPath(){
		string dirPath = GetComponent<NativeHelper>().GetStorageDirectory();
		string productPath = Path.Combine(dirPath, UnityEngine.Application.productName);
		if (!Directory.Exists (productPath)) {
			Directory.CreateDirectory (productPath);
		}
		string path = Path.Combine(productPath, saveFolder);

		bool exists = Directory.Exists(path);
		if (!exists) {
			Directory.CreateDirectory(path);
		}
		string previewDir = Path.Combine(path, "preview");
		exists = Directory.Exists(previewDir);
		if (!exists) {
			Directory.CreateDirectory(previewDir);
		}
		return path;
	}

	private void OnDisable(){
		if (App.isVALLATRODevice) {
			JLRemoteDevice.GetInstance ().onReceive.RemoveListener (JieLiOnReceive);
		}
	}
	private void JieLiOnReceive(JLMessage msg){
		if (JLCommon.CMD_SDCARD_STATE.Equals (msg.name)) {
			// The first argument of an SD-card state message carries the card state, and any value
			// other than online hides both entries.
			if (JLCommon.ARGS_SDCARD_ONLINE.Equals (msg.args [0])) {
				TFCardImageWrapper.SetActive (true);
				TFCardVideoWrapper.SetActive (true);
			} else {
				TFCardImageWrapper.SetActive (false);
				TFCardVideoWrapper.SetActive (false);
			}
		}
	}
	// Update is called once per frame
	void Update () {

	}

	private IEnumerator ShowListContainer(float duration){
		RectTransform rect = listContainer.GetComponent<RectTransform> ();
		Vector2 offsetMin = rect.offsetMin;
		Vector2 offsetMax = rect.offsetMax;
		float startX = offsetMin.x;
		float endX = offsetMax.x;

		float used = 0;

		// Lerp with t fixed at 1 returns its target, so the offsets are set to 0 on the first
		// frame and the loop then ends; a panel already at 0 or less is left alone.
		while (offsetMin.x > 0) {
			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp (startX, 0f, 1f);
			offsetMax.x = Mathf.Lerp (endX, 0f, 1f);
			Debug.Log ("minx " + offsetMin.x);
			rect.offsetMax = offsetMax;
			rect.offsetMin = offsetMin;
			yield return null;
		}
	}
	private IEnumerator HideListContainer(float duration){

		// Edit mode is left and the list emptied before the panel moves off screen.
		if (listContainer.GetComponent<F360ListContainerController> ().editedMode) {
			listContainer.GetComponent<F360ListContainerController> ().ToggleActionButton ();
		}
		listContainer.GetComponent<F360ListContainerController>().listView.Clear();

		RectTransform rect = listContainer.GetComponent<RectTransform> ();
		Vector2 offsetMin = rect.offsetMin;
		Vector2 offsetMax = rect.offsetMax;
		float startX = offsetMin.x;
		float endX = offsetMax.x;

		float used = 0;

		// As in ShowListContainer, the offsets jump to 1280 on the first frame; a panel already at
		// 1280 or beyond is left alone.
		while (offsetMin.x < 1280) {
			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp (startX, 1280f, 1f);
			offsetMax.x = Mathf.Lerp (endX, 1280f, 1f);
			Debug.Log ("minx " + offsetMin.x);
			rect.offsetMax = offsetMax;
			rect.offsetMin = offsetMin;
			yield return null;
		}
	}
	public List<string> GetImagePaths(){
		string videoDir = mediaPath;
		// Directory.GetFiles lists only the top level, so thumbnails in the preview subfolder are
		// not counted; the lowercased suffix test matches both "a.jpg" and "A.JPG".
		string[] files = Directory.GetFiles (videoDir);
		List<string> imagePaths = new List<string>();
		foreach(string f in files){
			if(f.ToLower().EndsWith("jpg")){
				imagePaths.Add(f);
			}
		}
		return imagePaths;
	} 
	public List<string> GetVideoPaths(){
		// avi
		string videoDir = mediaPath;
		string[] files = Directory.GetFiles (videoDir);
		List<string> videoPaths = new List<string>();
		foreach(string f in files){
			// Each matching video is also passed to ScanMediaFile, so every count refresh,
			// including OnDeleteFile, scans the videos again.
			if(f.ToLower().EndsWith("avi") || f.ToLower().EndsWith("mp4")){
				videoPaths.Add(f);
				GetComponent<NativeHelper>().ScanMediaFile(f);
			}
		}
		return videoPaths;
	} 

	// show local image list
	public void ShowImageList(){
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Photo;
		StartCoroutine(ShowListContainer (0.2f));
		listContainer.GetComponent<F360ListContainerController>().SetPaths (GetImagePaths ());; 
	}

	public void HideImageList(){
		StartCoroutine (HideListContainer (0.2f));
	}

	// show local video list
	public void ShowVideoList(){
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Video;
		StartCoroutine(ShowListContainer (0.2f));
		listContainer.GetComponent<F360ListContainerController>().SetPaths (GetVideoPaths ());
	}

	/// <summary>
	/// Recounts both folders after a deletion so the labels match the files on disk.
	/// </summary>
	public void OnDeleteFile(){
		imageNumberText.text = string.Empty + GetImagePaths().Count;
		videoNumberText.text = string.Empty + GetVideoPaths().Count;
	}
	public void ShowTFCardImageList(){
		browserMode = BrowserMode.SDCard;
		// Both SD-card listings reset mediaType to None; on hardware other than JieLi they set the
		// mode and do nothing more.
		mediaType = MediaType.None;
		if (App.hardware == HardwardType.JieLi) {
			Debug.Log("Show TF Card Image List");
			if (JLCommon.ARGS_SDCARD_ONLINE.Equals (JLRemoteDevice.GetInstance ().sdCardState) == false) {
				ShowToast ("SD卡不在线"); 
				return;
			} 
			GameObject HUDObj = UnityEngine.Object.Instantiate(hudPrefab);
			HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
			HUDObj.GetComponent<HUD>().Show();

			// The FTP listing and downloads run off the main thread so the HUD keeps drawing; a
			// JPEG is downloaded only if mediaPath holds no file of that name.
			Looper.RunInNewThread(() => {

				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS); 
				FtpFile[] files = ftp.list("DCIMA/");

				List<string> localFiles = new List<string>();

				foreach(FtpFile f in files){
					if(f.name.ToLower().EndsWith("jpg")){
						string localPath = mediaPath + "/" + f.name; 
						bool exists = File.Exists (localPath);
						if (!exists) {
							ftp.download (f, mediaPath + "/" + f.name, null);
						}
						// The panel receives the remote paths, while the downloaded copies sit in
						// mediaPath under the same file name.
						localFiles.Add (f.path);
					}
				}

				// Unity objects may be touched only on the main thread, so the HUD, the coroutine
				// and the panel are handled back there.
				Looper.RunInMainThread(() => {
					HUDObj.GetComponent<HUD>().Hide(); 
					StartCoroutine(ShowListContainer(0.2f));
					listContainer.GetComponent<F360ListContainerController>().SetPaths(localFiles);
					listContainer.GetComponent<F360ListContainerController>().ftpFiles = files;
				});
			});
		} 
	}

	public void ShowTFCardVideoList(){
		browserMode = BrowserMode.SDCard;
		mediaType = MediaType.None;
		if (App.hardware == HardwardType.JieLi) {
			if (JLCommon.ARGS_SDCARD_ONLINE.Equals (JLRemoteDevice.GetInstance ().sdCardState) == false) {
				ShowToast ("SD卡不在线"); 
				return;
			} 
			GameObject HUDObj = UnityEngine.Object.Instantiate(hudPrefab);
			HUDObj.GetComponent<HUD>().message = I18n.Instance.s("FetchingSDCardFiles");
			HUDObj.GetComponent<HUD>().Show();

			Looper.RunInNewThread(() => {

				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS); 
				FtpFile[] files = ftp.list("DCIMA/");

				List<string> localFiles = new List<string>();

				foreach(FtpFile f in files){
					if(f.name.ToLower().EndsWith("avi")){
						// Only .avi files are listed; each thumbnail goes to previewPath with
						// ".jpg" added to the unchanged name, so "VID1.AVI" is stored as
						// "preview/VID1.AVI.jpg".
						string localPath = previewPath + "/" + f.name + ".jpg"; 
						ftp.tryToDownloadThumbnail (f, localPath);
						localFiles.Add (f.path);
					}
				}

				Looper.RunInMainThread(() => {
					HUDObj.GetComponent<HUD>().Hide(); 
					StartCoroutine(ShowListContainer(0.2f));
					listContainer.GetComponent<F360ListContainerController>().SetPaths(localFiles);
					listContainer.GetComponent<F360ListContainerController>().ftpFiles = files;
				});
			});
		}
	}

	public void ShowToast(string text){
		GameObject toastObj = UnityEngine.Object.Instantiate(toastPrefab);

		Toast toast = toastObj.GetComponent<Toast>();
		// The message goes into the first Text found on the toast or its children.
		Text textObj = toastObj.GetComponentInChildren<Text>();
		textObj.text = text;
		toast.Show(1);
	}
	/// <summary>
	/// Returns the HUD so the caller can hide it once its work ends.
	/// </summary>
	public HUD ShowHUD(){
		GameObject HUDObj = UnityEngine.Object.Instantiate(hudPrefab);
		HUDObj.GetComponent<HUD>().Show ();
		return HUDObj.GetComponent<HUD>();
	}
	public enum BrowserMode{
		Phone, SDCard
	}

	public enum MediaType{
		None, Photo, Video
	}
}
