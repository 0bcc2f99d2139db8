/*
 * Drives the media list panel: it fills a ListView with one item per path, supplies preview images
 * when the ListView asks, and handles item taps by playing a video, opening a full image, or
 * asking to download an SD card video. List index i always matches paths[i], so SetPaths must run
 * whenever paths changes. Native dialogs answer through OnDialogButtonClick, and dialogTag plus
 * deletePath or downloadPath carry the pending request from showing a dialog to its answer.
 * Deletes, downloads and exports run on worker threads through Looper and return to the main
 * thread for UI updates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
/**
 * 列表面板总控制器
 * 
 * */
public class WoolListContainerController : MonoBehaviour {
    public GameObject itemPrefab;
	public ListView listView;
	public GameObject imagePreviewPrefab;
	public VideoPlayerController videoPlayerController;
	/// <summary>
	/// Source paths in list order; entry i is item i in listView, and DeleteFile and the dialog
	/// handler edit this list in place.
	/// </summary>
	private List<string> paths;
	public WoolMediaBrowserController mediaBrowserController;
	/// <summary>
	/// Remote listing set by the media browser after an SD card fetch; the download handler
	/// searches it for the entry whose path equals downloadPath.
	/// </summary>
	public FtpFile[] ftpFiles;
	public Button actionButton;
	public Button deleteButton;
	public Button exportButton;
	/// <summary>
	/// Path read when a delete is confirmed; set by the item tap or the player's delete button
	/// before the dialog opens.
	/// </summary>
	private string deletePath;
	private string downloadPath;
	private static int DELETE_DIALOG = 1;
	private static int DOWNLOAD_DIALOG = 2;
	private static int DELETE_SELECTION = 3;
	/// <summary>
	/// Which dialog is open, one of the three constants above; OnDialogButtonClick branches on it,
	/// so it must be set before ShowDialog.
	/// </summary>
	private int dialogTag;
	/// <summary>
	/// Indexes into paths of the checked items, rebuilt by DeleteSelection and ExportSelection.
	/// </summary>
	public List<int> selections;
	/// <summary>
	/// While true, item taps only toggle selection instead of opening media.
	/// </summary>
	public bool editedMode;
	
	// Use this for initialization
	void Start () {
		// Native dialog answers arrive here as a button index.
		GetComponent<NativeHelper>().onClickIndex.AddListener(OnDialogButtonClick);
		if (mediaBrowserController.mediaType == WoolMediaBrowserController.MediaType.Photo) {
			exportButton.gameObject.SetActive(false);
		} else {
			exportButton.gameObject.SetActive(true);
		}
		// ListView calls back with an item index and the RawImage to fill for it.
		listView.textureForIndex = textureForIndex;
		// This last call leaves the export button hidden whatever the media type.
		exportButton.gameObject.SetActive(false);
	}

	private void test() {
		for (int i = 0; i < 10; i++) {			
			GameObject item = Instantiate(itemPrefab);
			listView.AddItem(item);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Replaces the whole list; clearing first keeps item indexes aligned with paths, which
	/// textureForIndex and the selection code rely on.
	/// </summary>
	public void SetPaths(List<string> paths) {
		this.paths = paths;
		listView.Clear();
        for (int i = 0; i < paths.Count; i++)
        {
            this.AddItem(paths[i]);
        }
	}


	/// <summary>
	/// Text after the last slash, e.g. "DCIMA/a.avi" gives "a.avi"; a path with no slash, or whose
	/// only slash is at index 0, is returned whole.
	/// </summary>
	string getFileName(string path) {
		int index = path.LastIndexOf ("/");
		if (index > 0) {
			string fileName = path.Substring (index + 1, path.Length - index - 1);
			return fileName;
		}
		return path;
	}

	/// <summary>
	/// Text before the last slash, e.g. "DCIMA/a.avi" gives "DCIMA"; with no slash past index 0 the
	/// path is returned unchanged.
	/// </summary>
	string getFileFolder(string path) {
		int index = path.LastIndexOf ("/");
		if (index > 0) {
			return path.Substring (0, index);
		}
		return path;
	}

	/// <summary>
	/// Accepts only a bare name with no separators, no "." or "..", and no invalid file name
	/// characters, so joining it to mediaPath names a file directly inside that folder.
	/// </summary>
	private static bool IsPlainFileName(string name) {
		return !string.IsNullOrEmpty(name)
			&& name != "." && name != ".."
			&& name.IndexOf('/') < 0 && name.IndexOf('\\') < 0
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	/// <summary>
	/// Picks the image for item index and loads it asynchronously. Images use the file itself in
	/// phone mode and the same-named copy in mediaPath in SD mode. Videos use a jpg named after the
	/// video: phone "/m/Record/a.mp4" gives "/m/Record/preview/a.mp4.jpg", SD "DCIMA/a.avi" gives
	/// previewPath + "/a.avi.jpg", the name ShowTFCardVideoList saves thumbnails under. Other
	/// extensions leave preview empty.
	/// </summary>
	public void textureForIndex(int index, RawImage rawImage) {
		string path = paths[index];
		
		string preview = string.Empty;
		// 如果是图片
		if (path.ToLower ().EndsWith ("jpg") || path.ToLower ().EndsWith ("png")) {
			if (WoolMediaBrowserController.BrowserMode.Phone == mediaBrowserController.browserMode) {
                preview = path;
			} else {
				string fileName = getFileName (path);
				preview = mediaBrowserController.mediaPath + "/" + fileName;
			}
		} else if (path.ToLower ().EndsWith ("avi") || path.ToLower ().EndsWith ("mp4")) {
			string fileName = getFileName (path);
			string folder = getFileFolder (path);

			if (WoolMediaBrowserController.BrowserMode.Phone == mediaBrowserController.browserMode) {
				folder = folder + "/preview/" + fileName + ".jpg";	
			} else {
				folder = mediaBrowserController.previewPath + "/" + fileName + ".jpg";	
				string local = mediaBrowserController.mediaPath + "/" + fileName;
				// An SD video with no local copy gets its top overlay shown; AddItem starts it at
				// alpha 0, so rebuilding the list after a download starts it hidden again.
				if (!File.Exists (local)) {
					GameObject item = listView.itemList[index];
					item.GetComponent<ListItem>().topGroup.alpha = 1;
				}	
			}
			preview = folder;
		}
		StartCoroutine(SetPreview(rawImage, preview));
	}

    /// <summary>
    /// Creates a list item labelled with the text after the last slash and wires its tap. The
    /// handler captures name, so each item acts on its own path.
    /// </summary>
    public void AddItem(string name)
    {
        GameObject item = Instantiate(itemPrefab);
        item.GetComponent<ListItem>().nameText.text = name.Substring(name.LastIndexOf('/') + 1);
        item.GetComponent<ListItem>().topGroup.alpha = 0;
        // Alpha 0 keeps the checkbox invisible until ToggleActionButton enters edit mode.
        item.GetComponent<ListItem>().checkbox.color = new Color(255,255,255,0);
        item.GetComponentInChildren<Button>().onClick.AddListener(() => {
        	string deleteMsg = I18n.Instance.s("DeleteMsg");
        	string cancelBtnText = I18n.Instance.s("Cancel");
        	string deleteBtnText = I18n.Instance.s("Delete");
        	
        	string downloadMessage = I18n.Instance.s("SDCardDownloadMsg");
        	string downloadButtonText = I18n.Instance.s("Download");
        	
            if (editedMode) {
            	item.GetComponent<ListItem>().toggle();
        		return;
        	}
			
			// 如果是视频
			if (name.ToLower().EndsWith("avi") || name.ToLower().EndsWith("mp4")) {
			    Debug.Log("播放视频 " + name);
				if (WoolMediaBrowserController.BrowserMode.Phone == mediaBrowserController.browserMode) {
					videoPlayerController.SetVideoPath(name);
					// The player is shared by all items, so old delete handlers are dropped and
					// only the current video's path is set for deletion.
					videoPlayerController.deleteButton.onClick.RemoveAllListeners();
					videoPlayerController.deleteButton.onClick.AddListener(() => {
                        dialogTag = DELETE_DIALOG;
                        deletePath = name;
						GetComponent<NativeHelper>().ShowDialog(string.Empty, deleteMsg, cancelBtnText, deleteBtnText);
					});
				} else {
					string folder = getFileFolder(name);
					string fileName = getFileName(name);
					// sd卡类型，需要先判断本地是否有文件
                    string localPath = mediaBrowserController.mediaPath + "/" + fileName;
					// An SD video plays only from a local copy with the same file name; without
					// one, downloadPath is recorded and the download dialog is shown for
					// OnDialogButtonClick.
					if (!File.Exists (localPath)) {
                        dialogTag = DOWNLOAD_DIALOG;
                        downloadPath = name;
                        GetComponent<NativeHelper>().ShowDialog (string.Empty, downloadMessage, cancelBtnText, downloadButtonText);
					} else {
						//如果本地文件存在		
						videoPlayerController.SetVideoPath (localPath);
						videoPlayerController.deleteButton.onClick.RemoveAllListeners ();
						videoPlayerController.deleteButton.onClick.AddListener (() => {
                            dialogTag = DELETE_DIALOG;
                            deletePath = name;
                            GetComponent<NativeHelper>().ShowDialog (string.Empty, deleteMsg, cancelBtnText, deleteBtnText);
						});
					}
				}
				
			} else if (name.ToLower().EndsWith("jpg") || name.ToLower().EndsWith("png")) {
                // Images open from mediaPath in both modes; SD images were downloaded there when
                // the list was fetched. deletePath is set here because the preview's delete
                // handler reads the field later.
                string fileName = getFileName(name);
                deletePath = name;
                StartCoroutine (ShowImage (mediaBrowserController.mediaPath + "/" + fileName));
		    } else {
                Debug.Log("没有匹配 " + name.ToLower());
            }
		});
		listView.AddItem(item);
	}

    /// <summary>
    /// Loads a file into an existing texture; LoadImageIntoTexture resizes it to the image. Errors
    /// are only logged.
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
	/// Same load, but assigns a new non-readable texture to the RawImage; on error the image keeps
	/// its previous texture.
	/// </summary>
	public IEnumerator SetPreview(RawImage rawImage, string filePath) {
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
	/// Opens a full-size preview: the 1x1 texture is handed to the preview and then filled, which
	/// resizes it, so the logged size is 1x1. Delete uses the deletePath field as it is when
	/// pressed; export uses the local filePath.
	/// </summary>
	public IEnumerator ShowImage(string filePath) {
		//大图
		Debug.Log("ShowImage");
		WWW www = new WWW("file://" + filePath);

		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			Texture2D texture = new Texture2D(1, 1);
			Debug.Log("texture width: " + texture.width + " height: " + texture.height);
			GameObject imageObj = Instantiate(imagePreviewPrefab);
            ImagePreview imagePreview = imageObj.GetComponent<ImagePreview>();
            imagePreview.texture = texture;
			imagePreview.onDelete.AddListener(() => {
                DeleteFile (deletePath);
				imagePreview.Hide ();
                mediaBrowserController.OnDeleteFile ();
			});
			imagePreview.onExport.AddListener(() => {
			    GetComponent<NativeHelper>().ExportImage(filePath);
			});
			www.LoadImageIntoTexture(texture);
			imagePreview.Show();
		} else {
			Debug.LogError("ShowImage error: " + www.error + " url: " + www.url);
		}
		www.Dispose();
		www = null;
	}
	
	/// <summary>
	/// Removes filePath from paths and rebuilds the list. Phone mode deletes the local file and
	/// rebuilds at once; SD mode deletes over FTP on a worker thread behind a HUD and rebuilds on
	/// the main thread afterwards.
	/// </summary>
	public void DeleteFile(string filePath) {
		if (WoolMediaBrowserController.BrowserMode.Phone == mediaBrowserController.browserMode) {
			foreach (string path in paths) {
                if (path.Equals(filePath))
                {
					// Break right after Remove, since continuing a foreach over a changed list
					// would throw. Only the first equal entry is removed.
					paths.Remove(path);
					break;
				}	
			}
			if (File.Exists(filePath)) {
				File.Delete (filePath);
				Debug.Log("删除文件: " + filePath);
			} else {
				Debug.Log ("路径不存在 " + filePath);
			}
			SetPaths(paths);
		} else {
			Debug.Log("删除sd卡里面的文件 " + filePath);
            foreach (string path in paths) {
                if (path.Equals(filePath))
                {
                    paths.Remove(path);
                    break;
                }	
            }
		    GameObject HUDObj = Instantiate(mediaBrowserController.hudPrefab);
			HUD hud = HUDObj.GetComponent<HUD>();
			hud.message = I18n.Instance.s("Waiting");
			hud.Show();
			// FTP work stays off the main thread; HUD and list changes are sent back because Unity
			// objects are used on the main thread.
			Looper.RunInNewThread(() => {
				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
				ftp.delete(filePath);
				Looper.RunInMainThread(() => {
					hud.message = I18n.Instance.s("Deleted");
					hud.type = HUD.Type.Success;
					hud.Hide(2);
					SetPaths(paths);
				});
			});
		}
	}

	/// <summary>
	/// Handles the dialog answer; index 1 is taken as confirmation and any other index does
	/// nothing. The branch is chosen by dialogTag, set when the dialog was shown.
	/// </summary>
	public void OnDialogButtonClick(int index) {
		if (dialogTag == DELETE_DIALOG) {
			if (index == 1) {
				DeleteFile (deletePath);
				videoPlayerController.Back ();
                mediaBrowserController.OnDeleteFile ();
            }
        } 

        if (dialogTag == DELETE_SELECTION) {
            if (index == 1) {
                // Paths are copied first because each DeleteFile removes from paths and rebuilds
                // the list, shifting later indexes. E.g. with items 1 and 3 selected, after
                // deleting 1 the old item 3 sits at index 2.
                List<string> deleteList = new List<string>();
                for (int i = 0; i < selections.Count; i++) {
                    deleteList.Add(paths[selections[i]]);   
                }
                
                for (int i = 0; i < deleteList.Count; i++) {
                    Debug.Log("Delete " + deleteList[i]);
                    DeleteFile(deleteList[i]);
                }
                mediaBrowserController.OnDeleteFile();
                // Leaves edit mode afterwards, resetting checkboxes.
                ToggleActionButton();   
            }
        }

		if (dialogTag == DOWNLOAD_DIALOG) {
			if (index == 1) {
				// Every remote entry whose path equals downloadPath and whose name is a plain file
				// name starts its own download into mediaPath under that name.
				foreach (FtpFile file in ftpFiles) {
					if (file.path.Equals(downloadPath) && IsPlainFileName(file.name)) {
						string folder = getFileFolder (downloadPath);
						string fileName = getFileName (downloadPath);
                        string videoPath = mediaBrowserController.mediaPath + "/" + file.name;
						Debug.Log("videoPath: " + videoPath + " sdcard path: " + file.name);
                        
						//把文件下载到本地

                        GameObject HUDObj = Instantiate(mediaBrowserController.hudWithActionPrefab);
                        Button actionButton = HUDObj.GetComponentInChildren<Button>();
                        HUD hud = HUDObj.GetComponent<HUD>();
                        hud.Show();
						FtpFile f = file;
						CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS, App.JL_FTP_USER, App.JL_FTP_PASS);
                        // The HUD button sets cancelDownload on the same client; a false result
                        // from download is shown as canceled.
                        actionButton.onClick.AddListener(() => {
                            ftp.cancelDownload = true;
						});
						Looper.RunInNewThread(() => {
							bool result = ftp.download (f, videoPath,
                              (long downloaded, long total) => {
							    // Progress as a whole percent, e.g. 512 of 2048 bytes gives 25.
							    int percent = (int)(downloaded * 1.0f / total * 100);
							    Looper.RunInMainThread(() => {
									hud.message = I18n.Instance.s("Download") + ":" + percent + "%";
								});
                            });
                              
                            if (result) {
    							Looper.RunInMainThread (() => {
                                    actionButton.gameObject.SetActive(false);
    								hud.message = I18n.Instance.s("DownloadFinished");
    								hud.type = HUD.Type.Success;
    								hud.Hide (2.0f);
    								// Rebuilding recreates items with the overlay at alpha 0;
    								// textureForIndex raises it again only if the local file is
    								// still missing.
    								SetPaths (paths);
    							});    
                            } else {
                                Looper.RunInMainThread(() => {
                                    actionButton.gameObject.SetActive(false);
                                    hud.message = I18n.Instance.s("Canceled");
                                    hud.type = HUD.Type.Error;
                                    hud.Hide(2.0f);
                                });
                            }
						});
					}
				}	
			}
		}
	}

	/// <summary>
	/// Flips edit mode, relabels the action button, and shows or hides every item's checkbox.
	/// Leaving edit mode toggles off each selected item, so no selection carries into the next
	/// edit.
	/// </summary>
	public void ToggleActionButton() {
		editedMode = !editedMode;
		if (editedMode) {
			actionButton.GetComponentInChildren<Text>().text = I18n.Instance.s("Cancel");
		} else {
			actionButton.GetComponentInChildren<Text>().text = I18n.Instance.s("Edit");
		}

		for (int i = 0; i < listView.itemList.Count; i++) {
			GameObject item = listView.itemList[i];
			item.GetComponent<ListItem>().selectionMode = editedMode;
			if (editedMode) {
				item.GetComponent<ListItem>().checkbox.color = new Color(255,255,255);
			} else {
				item.GetComponent<ListItem>().checkbox.color = new Color(255,255,255,0);
				if (item.GetComponent<ListItem>().isSelected) {
					item.GetComponent<ListItem>().toggle();
				}
			}
		}
	}

	/// <summary>
	/// Collects indexes of selected items and asks for confirmation; with none selected no dialog
	/// opens.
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
			string deleteMsg = I18n.Instance.s("DeleteMsg");        	
        	string cancelBtnText = I18n.Instance.s("Cancel");
        	string deleteBtnText = I18n.Instance.s("Delete");

			dialogTag = DELETE_SELECTION;
			GetComponent<NativeHelper>().ShowDialog(string.Empty, deleteMsg, cancelBtnText, deleteBtnText);
		}
	}

	public void ShowImageList() {
		exportButton.gameObject.SetActive(false);
	}

	public void ShowVideoList() {
		exportButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Exports the selected items on a worker thread, choosing video or image export by extension.
	/// The completion listener is replaced each time, dropping earlier handlers; it shows success
	/// and leaves edit mode.
	/// </summary>
	public void ExportSelection() {
		selections = new List<int>();
		for (int i = 0; i < listView.itemList.Count; i++) {
			GameObject item = listView.itemList[i];
			if (item.GetComponent<ListItem>().isSelected) {
				selections.Add(i);
			}
		}

		if (selections.Count == 0) {
            return;
        }

        HUD hud = mediaBrowserController.ShowHUD();
        hud.message = I18n.Instance.s("Exporting");

        NativeHelper nativeHelper = GetComponent<NativeHelper>();
        nativeHelper.onMovConvertFinished.RemoveAllListeners();
        nativeHelper.onMovConvertFinished.AddListener(() => {
            hud.type = HUD.Type.Success;
            hud.message = I18n.Instance.s("Finished");
            hud.Hide(2.0f);
            ToggleActionButton();
        });

        Looper.RunInNewThread(() => {
            for (int i = 0; i < selections.Count; i++) {
                string path = paths[selections[i]];
                if (path.ToLower().EndsWith("avi") || path.ToLower().EndsWith("mp4")) {
                    nativeHelper.ExportVideo(path);    
                } else {
                    nativeHelper.ExportImage(path);    
                }
            }
        });
	}
}
