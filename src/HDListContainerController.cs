/*
 * Drives the media list screen: it fills a ListView from file paths, loads thumbnails, and reacts
 * to taps by playing videos, opening image previews or offering to download a video from the
 * camera's SD card. Flash mode works on files already on the phone. SDCard mode maps camera paths
 * to local copies under mediaPath and previewPath, and deletes or downloads over FTP on a
 * background thread before returning to the main thread through Looper. All confirmation dialogs
 * report to one native callback, so dialogTag, deletePath and downloadPath must be set before
 * ShowDialog. Edit mode collects checked rows for bulk delete or export.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;

public class HDListContainerController : MonoBehaviour
{
	public IjkPlayer ijkPlayer;
	public GameObject itemPrefab;
	public ListView listView;
	public GameObject imagePreviewPrefab;
	public VideoPlayerController videoPlayerController;
	/// <summary>
	/// Paths shown in the list, in row order; row index i in listView.itemList matches paths[i],
	/// which selections and textureForIndex rely on.
	/// </summary>
	private List<string> paths = null;
	public HDMediaBrowserController mediaBrowserController;

	/// <summary>
	/// Remote file entries; a download is only started for the entry whose path equals downloadPath
	/// exactly.
	/// </summary>
	public FtpFile[] ftpFiles;
	public Button actionButton;
	public Button deleteButton;
	public Button exportButton;
	private string deletePath;
	private string downloadPath;

	/// <summary>
	/// Values for dialogTag, telling OnDialogButtonClick which pending action the shared dialog
	/// callback belongs to.
	/// </summary>
	static int DELETE_DIALOG = 1;
	static int DOWNLOAD_DIALOG = 2;
	static int DELETE_SELECTION = 3;
	private int dialogTag;

	private void Start ()
	{
		// Every native dialog in this screen answers through this one listener.
		GetComponent<NativeHelper>().onClickIndex.AddListener(OnDialogButtonClick);
		if (mediaBrowserController.mediaType == HDMediaBrowserController.MediaType.Photo) {
			exportButton.gameObject.SetActive (false);
		} else {
			exportButton.gameObject.SetActive (true);
		}

		// The ListView asks for each row's thumbnail through this callback.
		listView.textureForIndex = textureForIndex;
		exportButton.gameObject.SetActive(false);
		if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.SDCard) {
			exportButton.gameObject.SetActive (false);
		}
	}

	private void test ()
	{
		for (int i = 0; i < 10; i++) {
			GameObject item = Instantiate (itemPrefab);
			listView.AddItem (item);
		}
	}

	private void Update ()
	{

	}



	/// <summary>
	/// Rebuilds every row from scratch, so each caller that changes paths calls this afterwards to
	/// keep rows and paths aligned.
	/// </summary>
	public void SetPaths (List<string> paths)
	{
		this.paths = paths;
		listView.Clear ();
		for (int i = 0; i < paths.Count; i++) {
			AddItem (paths [i]);
		}
	}

	/// <summary>
	/// Returns the text after the last slash, e.g. "a/b/c.jpg" gives "c.jpg"; a slash only at
	/// position 0 is not cut, so "/x.jpg" comes back unchanged.
	/// </summary>
	private string getFileName (string path)
	{
		int index = path.LastIndexOf ("/");
		if (index > 0) {
			return path.Substring (index + 1, path.Length - index - 1);
		}
		return path;
	}

	/// <summary>
	/// Returns the text before the last slash, e.g. "a/b/c.jpg" gives "a/b"; with no slash, or one
	/// only at position 0, the whole path is returned.
	/// </summary>
	private string getFileFolder (string path)
	{
		int index = path.LastIndexOf ("/");
		if (index > 0) {
			return path.Substring (0, index);
		}
		return path;
	}

	/// <summary>
	/// Picks the file a row's thumbnail is read from. Images use the path itself in Flash mode or
	/// mediaPath plus the file name otherwise. Videos use a sibling jpg, e.g. "/a/b/clip.mp4"
	/// becomes "/a/b/preview/clip.mp4.jpg" in Flash mode or previewPath + "/clip.mp4.jpg"
	/// otherwise. Any other extension leaves the path empty.
	/// </summary>
	public void textureForIndex (int index, RawImage rawImage)
	{
		
		string path = paths [index];

		string nativePath = string.Empty;

		if (path.ToLower ().EndsWith ("jpg") || path.ToLower ().EndsWith ("png")) {
			if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.Phone) {
				nativePath = path;
			} else {
				string filename = getFileName (path);
				nativePath = mediaBrowserController.mediaPath + "/" + filename;
			}
		} else if (path.ToLower ().EndsWith ("avi") || path.ToLower ().EndsWith ("mp4")) {
			string filename = getFileName (path);
			string filefolder = getFileFolder (path);
			if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.Phone) {
				filefolder += "/preview/" + filename + ".jpg";
			} else {
				filefolder =  mediaBrowserController.previewPath + "/" + filename + ".jpg";
				//here check video exists
				string videoPath =  mediaBrowserController.mediaPath + "/" + filename;
				// In SDCard mode, a video with no local copy yet gets its top overlay shown so the
				// row stands out as not downloaded.
				if(!File.Exists(videoPath)){
					GameObject obj = listView.itemList[index];
					obj.GetComponent<ListItem>().topGroup.alpha = 1;
				}
			}
			nativePath = filefolder;
		}
		StartCoroutine (SetPreview (rawImage, nativePath));
	}

	public void AddItem (string name)
	{
		
		GameObject item = Instantiate (itemPrefab);
		// LastIndexOf returns -1 when there is no slash, so the label falls back to the whole
		// name.
		item.GetComponent<ListItem> ().nameText.text =  name.Substring (name.LastIndexOf ('/') + 1);
		item.GetComponent<ListItem> ().topGroup.alpha = 0;
		// An alpha of 0 hides the checkbox until edit mode shows it.
		item.GetComponent<ListItem> ().checkbox.color = new Color (255f, 255f, 255f, 0f);
		item.GetComponentInChildren<Button> ().onClick.AddListener (() => {

			string deleteMsg = I18n.Instance.s ("DeleteMsg");
			string cancelBtnText = I18n.Instance.s ("Cancel");
			string deleteBtnText = I18n.Instance.s ("Delete");
			string tmpMsg = I18n.Instance.s ("SDCardDownloadMsg");
			string downloadBtnText = I18n.Instance.s ("Download");

			// In edit mode a tap only toggles the row's check mark and never opens the file.
			if (editedMode) {
				item.GetComponent <ListItem> ().toggle ();
				return;
			}
			if (name.ToLower ().EndsWith ("avi") || name.ToLower ().EndsWith ("mp4")) {
				Debug.Log ("播放视频 " + name);
				if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.Phone) {
					videoPlayerController.SetVideoPath (name);
					// Listeners are cleared first so the player's delete button acts only on the
					// video opened most recently.
					videoPlayerController.deleteButton.onClick.RemoveAllListeners ();
					videoPlayerController.deleteButton.onClick.AddListener (() => {
						dialogTag = DELETE_DIALOG;
						deletePath = name;
						GetComponent<NativeHelper>().ShowDialog (string.Empty, deleteMsg,
							cancelBtnText, deleteBtnText);
					});
				} else {
					string folderPath = getFileFolder (name);
					string mediaFilename = getFileName (name);
					string mediaPath = mediaBrowserController.mediaPath + "/" + mediaFilename;
					// The tapped SD card video is only played from its local copy; if none exists,
					// the user is asked to download it, and OnDialogButtonClick handles the
					// answer.
					if (!File.Exists (mediaPath)) {
						dialogTag = DOWNLOAD_DIALOG;
						downloadPath = name;
						GetComponent<NativeHelper>().ShowDialog (string.Empty, tmpMsg,
							cancelBtnText, downloadBtnText);
						return;
					} else {
						videoPlayerController.SetVideoPath (mediaPath);
						videoPlayerController.deleteButton.onClick.RemoveAllListeners ();
						videoPlayerController.deleteButton.onClick.AddListener (() => {
							dialogTag = DELETE_DIALOG;
							deletePath = name;
							GetComponent<NativeHelper>().ShowDialog (string.Empty, deleteMsg,
								cancelBtnText, deleteBtnText);
						});
					}
				}
			} else if (name.ToLower ().EndsWith ("jpg") || name.ToLower ().EndsWith ("png")) {
				// Images are always opened from mediaPath plus the file name, in either mode.
				string nativeImgPath = getFileName (name);
				deletePath = name;
				StartCoroutine (ShowImage (mediaBrowserController.mediaPath + "/" + nativeImgPath));
			} else {
				Debug.Log ("没有匹配 " + name.ToLower ());
			}
		});

		listView.AddItem (item);
    }
    
    //load texture for ListView
    public IEnumerator SetPreview(Texture2D texture, string filePath)
    {
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            www.LoadImageIntoTexture(texture);
        }
        else
        {
			Debug.LogError("ShowImage error: " + www.error);
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Sets the row image to a non-readable texture decoded from the file; on failure the old
    /// texture stays and only an error is logged.
    /// </summary>
    public IEnumerator SetPreview(RawImage rawImage, string filePath)
    {
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
           
            rawImage.texture = www.textureNonReadable;
        }
        else
        {
			Debug.LogError("ShowImage error: " + www.error);
        }
        www.Dispose();
        www = null;
    }

	/// <summary>
	/// Opens a full-screen preview for a local image file. It wires delete, which removes the file,
	/// closes the preview and tells the browser, and export, which is handed to the native helper.
	/// </summary>
	public IEnumerator ShowImage (string filePath)
	{
		Debug.Log ("ShowImage");
		WWW www = new WWW ("file://" + filePath);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D texture = new Texture2D (1, 1);
			Debug.Log ("texture width: " + texture.width + " height: " + texture.height);
			GameObject imageObj = Instantiate (imagePreviewPrefab);
			ImagePreview imagePreview = imageObj.GetComponent<ImagePreview> ();
			imagePreview.texture = texture;
			if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.SDCard) {
				// Deleting from the preview is not offered in SDCard mode.
				imagePreview.delButton.gameObject.SetActive (false);
			}
			imagePreview.onDelete.AddListener (() => {
				DeleteFile(filePath);
				imagePreview.Hide ();
				mediaBrowserController.OnDeleteFile();
			}
			);
			imagePreview.onExport.AddListener (() => {
				GetComponent<NativeHelper>().ExportImage (filePath);
			}
			);
			// The 1×1 texture is resized here to the decoded image, after the preview was set up
			// with it.
			www.LoadImageIntoTexture (texture);
			imagePreview.Show ();
		} else {
			Debug.LogError ("ShowImage error: " + www.error + " url: " + www.url);
		}
		www.Dispose ();
		www = null;
	}


	public void DeleteFile (string filePath)
	{
		if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.Phone) {
			// The loop breaks right after Remove, because modifying a List while enumerating it
			// throws on the next step.
			foreach (string path in this.paths) {
				if (path.Equals (filePath)) {
					this.paths.Remove (path);
					break;
				}
			}
			// A missing file is only logged, but its path has already been removed, so the row
			// still disappears.
			if (File.Exists (filePath)) {
				File.Delete (filePath);
				Debug.Log ("删除文件: " + filePath);
			} else
				Debug.Log ("路径不存在 " + filePath);

			SetPaths (this.paths);

		} else {
			Debug.Log ("删除sd卡里面的文件 " + filePath);
			foreach (string path in this.paths) {
				if (path.Equals (filePath)) {
					this.paths.Remove (path);
					break;
				}
			}

			// The entry leaves paths at once, but the list is only rebuilt after the FTP delete
			// returns, so the row stays visible under the waiting HUD until then.
			GameObject obj = Instantiate (this.mediaBrowserController.hudPrefab);
			HUD hud = obj.GetComponent<HUD>();
			hud.message = I18n.Instance.s("Waiting");
			hud.Show();
			Looper.RunInNewThread(delegate() {

				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
				ftp.delete(filePath);
				// HUD and list changes are sent back to the main thread, since Unity objects may
				// only be touched there.
				Looper.RunInMainThread(delegate() {
						hud.message = I18n.Instance.s("Deleted");
						hud.type = HUD.Type.Success;
						hud.Hide(2);
						SetPaths(this.paths);
					});
			});

		}
	}

	/// <summary>
	/// Index 1 is taken as the confirming button, the second of the two passed to ShowDialog. The
	/// action that runs depends on the dialogTag set just before the dialog opened.
	/// </summary>
	public void OnDialogButtonClick (int index)
	{
		if (dialogTag == DELETE_DIALOG && index == 1) {
			DeleteFile (deletePath);
			videoPlayerController.Back ();
			mediaBrowserController.OnDeleteFile ();
		}

		if (dialogTag == DELETE_SELECTION && index == 1) {
			// Paths are copied out first because each DeleteFile removes an entry and rebuilds the
			// list, which would shift the remaining indices in selections.
			List<string> deletePaths = new List<string> ();
			for (int i = 0; i <  selections.Count; i++) {
				deletePaths.Add (paths [selections [i]]);
			}
			
			for (int i = 0; i < deletePaths.Count; i++) {
				Debug.Log ("Delete " + deletePaths [i]);
				DeleteFile (deletePaths [i]);
			}

			mediaBrowserController.OnDeleteFile ();
			ToggleActionButton ();
		}

		if (dialogTag == DOWNLOAD_DIALOG && index == 1) {
			// The file is saved as mediaPath plus the remote entry's name. The HUD's action button
			// sets cancelDownload, and the transfer runs on a background thread. Progress is an
			// integer percent of bytes, e.g. 512 of 2048 gives 25%. A false result is reported as
			// cancelled, and a success rebuilds the list so the row drops its not-downloaded
			// marker.
			foreach (FtpFile file in ftpFiles) {
				if (file.path.Equals (downloadPath)) {
					string folderPath = getFileFolder (downloadPath);
					string mediaFilename = getFileName (downloadPath);
					string videoPath = mediaBrowserController.mediaPath + "/" + file.name;
					Debug.Log ("videoPath: " + videoPath + " sdcard path: " + file.name);
					GameObject obj = Instantiate (this.mediaBrowserController.hudWithActionPrefab);
					Button actionButton = obj.GetComponentInChildren<Button>();
					HUD hud = obj.GetComponent<HUD>();
					hud.message = string.Empty;
					hud.Show();
					CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
					actionButton.onClick.AddListener (delegate() {
						ftp.cancelDownload = true;
					});
				
					FtpFile localFile = file;
					Looper.RunInNewThread(delegate() {
					bool result= ftp.download(localFile, videoPath, delegate(long downloaded, long total) {
							int percent = (int)((float)downloaded * 1f/ total*100);
							Looper.RunInMainThread(delegate() {
								hud.message = I18n.Instance.s ("Download") +":"	+ percent + "%";
							});
						});
					if(result) {
							Looper.RunInMainThread(delegate() {
							actionButton.gameObject.SetActive(false);
							hud.message = I18n.Instance.s ("DownloadFinished");
							hud.type = HUD.Type.Success;
							hud.Hide(2);
							SetPaths (this.paths);
						});
					} else {
						Looper.RunInMainThread(delegate() {
							actionButton.gameObject.SetActive(false);
							hud.message = I18n.Instance.s ("Canceled");
							hud.type = HUD.Type.Error;
							hud.Hide(2);
						});
					}
				});
				}
			}
		}
	}


	/// <summary>
	/// Flips edit mode. Entering it shows the checkboxes and relabels the button as Cancel; leaving
	/// it hides them and unchecks every checked row.
	/// </summary>
	public void ToggleActionButton ()
	{
		editedMode = !editedMode;
		if (editedMode) {
			actionButton.GetComponentInChildren<Text> ().text = I18n.Instance.s ("Cancel");
		} else {
			actionButton.GetComponentInChildren<Text> ().text = I18n.Instance.s ("Edit");
		}
		for (int i = 0; i < listView.itemList.Count; i++) {
			GameObject obj = listView.itemList [i];
			obj.GetComponent<ListItem> ().selectionMode = editedMode;

			if (editedMode) {
				obj.GetComponent<ListItem> ().checkbox.color = new Color (255f, 255f, 255f);
			} else {
				obj.GetComponent<ListItem> ().checkbox.color = new Color (255f, 255f, 255f, 0f);
				if (obj.GetComponent<ListItem> ().isSelected) {
					obj.GetComponent<ListItem> ().toggle ();
				}
			}

		}
	}

	/// <summary>
	/// Records checked row indices and asks for confirmation only when at least one row is checked;
	/// deletion happens in OnDialogButtonClick.
	/// </summary>
	public void DeleteSelection ()
	{
		this.selections = new List<int> ();
		for (int i = 0; i < listView.itemList.Count; i++) {
			GameObject obj = listView.itemList [i];
			if (obj.GetComponent<ListItem> ().isSelected) {
				this.selections.Add (i);
			}
		}
		if (this.selections.Count > 0) {
			string deleteMsg = I18n.Instance.s ("DeleteMsg");
			string cancelBtnText = I18n.Instance.s ("Cancel");
			string deleteBtnText = I18n.Instance.s ("Delete");
			dialogTag = DELETE_SELECTION;
			GetComponent<NativeHelper>().ShowDialog (string.Empty, deleteMsg,
				cancelBtnText, deleteBtnText);
		}
	}

	public void ShowImageList ()
	{
		exportButton.gameObject.SetActive (false);
	}

	public void ShowVideoList ()
	{
		exportButton.gameObject.SetActive (false);
		if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.SDCard) {
			exportButton.gameObject.SetActive (false);
		}
	}


	/// <summary>
	/// Row indices checked when a bulk delete or export began; they are read against paths later,
	/// so they hold only while the list is unchanged.
	/// </summary>
	public List<int> selections;

	public bool editedMode;


	/// <summary>
	/// Exports checked avi files through the native helper, and only in Flash mode. Each file is
	/// also loaded into ijkPlayer so OnVideoReady can add its length to totalDuration. The HUD
	/// shows an estimated percentage until onMovConvertFinished stops the estimate and reports
	/// 100%.
	/// </summary>
	public void ExportSelection ()
	{
		if (mediaBrowserController.browserMode == HDMediaBrowserController.BrowserMode.SDCard) {
			return;
		}
		
		this.selections = new List<int> ();
		for (int i = 0; i < listView.itemList.Count; i++) {
			GameObject obj = listView.itemList [i];
			if (obj.GetComponent<ListItem> ().isSelected) {
				this.selections.Add (i);
			}
		}
		if (this.selections.Count == 0) {
			return;
		}
		HUD hud = mediaBrowserController.ShowHUD ();
		hud.message = I18n.Instance.s ("Exporting") + ":" + 0 + "%";
		NativeHelper nativeHelper = GetComponent<NativeHelper>();
		nativeHelper.onMovConvertFinished.RemoveAllListeners();
		nativeHelper.onMovConvertFinished.AddListener(delegate() {
			if (exportCoroutine != null) {
				StopCoroutine (exportCoroutine);
				exportCoroutine = null;
			}
			curDuration = totalDuration;
			hud.message = I18n.Instance.s ("Exporting") + ":" + 100 + "%";
			StartCoroutine (ExportSuc (hud));
		});
		// Starting at 1 keeps the progress division from ever dividing by zero before any duration
		// arrives.
		totalDuration = 1;
		curDuration = 0;
		Looper.RunInNewThread(delegate() {
			for (int i = 0; i < selections.Count; i++) {
			string videoPath = paths [selections [i]];
			if(videoPath.ToLower().EndsWith("avi")) {
						nativeHelper.ExportVideo(videoPath);
						ijkPlayer.videoPath = videoPath;
						ijkPlayer.VideoLoad();
						ijkPlayer.onReady.RemoveListener(OnVideoReady);
						ijkPlayer.onReady.AddListener(OnVideoReady);
					}
				}
			});
		
		StartCoroutine (DelayExportProgress (hud));
	}
	public IEnumerator ExportSuc (HUD hud)
	{
		yield return new WaitForSeconds (1f);
		hud.type = HUD.Type.Success;
		hud.message = I18n.Instance.s ("Finished");
		hud.Hide (2);
		ToggleActionButton ();
	}
	/// <summary>
	/// GetDuration is in milliseconds; dividing by 1000 adds whole seconds, e.g. 45300 adds 45.
	/// </summary>
	public void OnVideoReady ()
	{
		long duration = ijkPlayer.GetDuration ();
		Debug.Log ("ijkPlayer.GetDuration= " + duration);
		totalDuration += duration / 1000;
	}
	
	private Coroutine exportCoroutine;
	private long curDuration;
	private long totalDuration;

	/// <summary>
	/// Runs until stopped, advancing curDuration by one per second. The estimate is 100 × cur × 1.8
	/// / total, e.g. total 51 and cur 20 give 70.5, shown as 70%. Values from 90 to 99 are held at
	/// 92 and anything from 100 up at 99, so only the finish event shows 100%.
	/// </summary>
	public IEnumerator ExportProgress (HUD hud)
	{
		while (true) {
			Debug.Log ("totalDuration =  = " + totalDuration + "curDuration = " + curDuration);
			float progress = 100f * curDuration * 1.8f / totalDuration;
			if (progress >= 90 && progress <= 99) {
				progress = 92;
			}
			if (progress >= 100) {
				progress = 99;
			}
			hud.message = I18n.Instance.s ("Exporting") + ":" + Math.Floor (progress) + "%";
			curDuration += 1;
			yield return new WaitForSeconds (1.0f);
		}

	}

	/// <summary>
	/// Waits a second, then keeps the coroutine handle so the finish listener can stop it.
	/// </summary>
	public IEnumerator DelayExportProgress (HUD hud)
	{
		yield return new WaitForSeconds (1f);
		exportCoroutine = StartCoroutine (ExportProgress (hud));
	}
}
