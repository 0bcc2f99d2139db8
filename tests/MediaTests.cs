/*
 * Each test builds a fresh set of phone folders, fills the media folder or the simulated SD card
 * with files, opens a browser scene and drives it by presses and dialog answers, checking both the
 * screen and the files on disk. Media gives the folder every browser lists and downloads into,
 * under Settings.Storage. The card is Settings.CardFolder/DCIMA, filled either by a control screen
 * taking a photo and a video or by writing files directly. Rows counts the list rows on screen by
 * their ListItem component.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Ijk = com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge;

// The four media browsers: the phone's files, and the drone's SD card over FTP.
public class MediaTests
{
	static string Media (Settings settings)
	{
		return Path.Combine (settings.Storage, "Drone", "DroneRecord");
	}

	// The phone holds two photos and a video with its thumbnail.
	static Settings PhoneWithFiles ()
	{
		Settings settings = Phone.Settings ();
		string media = Media (settings);
		Directory.CreateDirectory (Path.Combine (media, "preview"));
		File.WriteAllBytes (Path.Combine (media, "a.jpg"), BlankMedia.Jpeg ());
		File.WriteAllBytes (Path.Combine (media, "b.jpg"), BlankMedia.Jpeg ());
		// The video itself is empty; only its thumbnail under preview, named after the video plus
		// .jpg, has image content.
		File.WriteAllBytes (Path.Combine (media, "v.avi"), new byte[0]);
		File.WriteAllBytes (Path.Combine (media, "preview", "v.avi.jpg"), BlankMedia.Jpeg ());
		return settings;
	}

	static int Rows (Player player)
	{
		// Counts only active objects, so rows of a hidden list are left out.
		return Engine.LiveObjects ().Count (o => Engine.ActiveInHierarchy (o) && o.GetComponent<ListItem> () != null);
	}

	[Theory]
	[InlineData ("MediaBrowser", "imageButton", "videoButton")]
	[InlineData ("HDMediaBrowser", "imageButton", "videoButton")]
	[InlineData ("ZendetecMediaBrowser", "pictureButton", "videoButton")]
	[InlineData ("360FMediaBrowser", "imageButton", "videoButton")]
	public void PhotosAreListedPreviewedExportedAndDeleted (string scene, string images, string videos)
	{
		Settings settings = PhoneWithFiles ();
		Player player = Phone.Start (scene, settings);
		player.Wait (0.5);
		Assert.Equal ("2", player.Text ("imageNumberText"));
		Assert.Equal ("1", player.Text ("videoNumberText"));
		player.Do ("press " + images, "wait 0.3");
		Assert.Equal (2, Rows (player));
		// Every visible thumbnail must have loaded into a texture 8 pixels wide.
		Assert.All (Engine.LiveObjects ().Where (o => o.name == "thumbnail" && Engine.ActiveInHierarchy (o)), t => Assert.Equal (8, t.GetComponent<RawImage> ().texture.width));
		player.Do ("press a.jpg", "wait 0.2");
		Assert.True (player.Shown ("Canvas/ImagePreview(Clone)"));
		player.Do ("press ImagePreview(Clone)/exportButton", "wait 0.1");
		// Export copies the photo into Storage/DCIM, and the original stays until the delete
		// below.
		Assert.True (File.Exists (Path.Combine (settings.Storage, "DCIM", "a.jpg")));
		player.Do ("press ImagePreview(Clone)/delButton", "wait 0.2");
		Assert.False (File.Exists (Path.Combine (Media (settings), "a.jpg")));
		Assert.Equal ("1", player.Text ("imageNumberText"));
		player.Do ("press closeButton", "press " + videos, "wait 0.3", "press v.avi", "wait 0.2");
		Assert.True (player.Shown ("videoPlayerController"));
		// The player plugin is given the video by its path, so only the end of the file name is
		// checked.
		Assert.EndsWith ("v.avi", Ijk.lastLoaded);
	}

	[Fact]
	public void EditModeDeletesTheSelectedFilesAfterTheDialog ()
	{
		Settings settings = PhoneWithFiles ();
		Player player = Phone.Start ("MediaBrowser", settings);
		player.Do ("wait 0.3", "press imageButton", "wait 0.2", "press actionButton");
		Assert.Equal ("Cancel", player.Text ("actionButton/Text"));
		// Answering the dialog with button 0 declines it, so both selected photos must still be on
		// disk.
		player.Do ("press a.jpg", "press b.jpg", "press deleteButton", "dialog 0", "wait 0.1");
		Assert.Equal (2, Directory.GetFiles (Media (settings), "*.jpg").Length);
		player.Do ("press deleteButton", "dialog 1", "wait 0.2");
		Assert.Empty (Directory.GetFiles (Media (settings), "*.jpg"));
		Assert.Equal (0, Rows (player));
		Assert.Equal ("0", player.Text ("imageNumberText"));
	}

	// Only the Zendetec browser offers to delete a photo of the card from its preview.
	[Theory]
	[InlineData ("MediaBrowser", false)]
	[InlineData ("ZendetecMediaBrowser", true)]
	[InlineData ("360FMediaBrowser", false)]
	public void TheCardsPhotosAndVideosComeOverFtp (string scene, bool deletes)
	{
		Settings settings = Phone.Settings ();
		Player player = Phone.Start ("VALLATROControl", settings);
		// Pressing record twice starts and stops one video, so the card ends with exactly one JPG
		// and one AVI, which Single enforces.
		player.Do ("wait 0.6", "press photoButton", "wait 0.3", "press recordButton", "wait 0.3", "press recordButton", "wait 0.3");
		string card = Path.Combine (settings.CardFolder, "DCIMA");
		string photo = Path.GetFileName (Directory.GetFiles (card, "*.JPG").Single ());
		string video = Path.GetFileName (Directory.GetFiles (card, "*.AVI").Single ());
		// Opening the card's photos downloads each one into the phone's media folder before
		// listing it.
		player.Do ("load " + scene, "wait 0.3", "press tfImageButton", "wait 1");
		Assert.True (File.Exists (Path.Combine (Media (settings), photo)));
		Assert.True (player.Says (photo));
		player.Do ("press " + photo, "wait 0.2");
		Assert.Equal (deletes, player.Shown ("ImagePreview(Clone)/delButton"));
		// Browsers without the delete button leave by Back, so there the card photo must survive.
		player.Do (deletes ? "press ImagePreview(Clone)/delButton" : "press ImagePreview(Clone)/backButton", "wait 1");
		Assert.Equal (deletes, !File.Exists (Path.Combine (card, photo)));
		player.Do ("press closeButton", "press tfVideoButton", "wait 1");
		Assert.True (File.Exists (Path.Combine (Media (settings), "preview", video + ".jpg")));
		// Pressing a card video asks whether to download it; answer 1 confirms, and the copy must
		// have the card file's length.
		player.Do ("press " + video, "dialog 1", "wait 1");
		Assert.Equal (new FileInfo (Path.Combine (card, video)).Length, new FileInfo (Path.Combine (Media (settings), video)).Length);
		Assert.True (player.Says ("Download finished"));
		// In edit mode the downloaded video is selected, and the confirmed delete must remove it
		// from the card itself.
		player.Do ("wait 2", "press actionButton", "press " + video, "press deleteButton", "dialog 1", "wait 1");
		Assert.False (File.Exists (Path.Combine (card, video)));
	}

	// A file that leaves the card before it is fetched, and a card that goes away during a download:
	// the download is reported as failed and leaves no file behind.
	[Fact]
	public void AFailedDownloadLeavesNoFile ()
	{
		Settings settings = Phone.Settings ();
		string card = Path.Combine (settings.CardFolder, "DCIMA");
		Directory.CreateDirectory (card);
		File.WriteAllBytes (Path.Combine (card, "GONE.AVI"), BlankMedia.Avi ());
		using (FileStream big = File.Create (Path.Combine (card, "BIG.AVI"))) {
			big.Write (BlankMedia.Avi ());
			// 256L << 20 is 268,435,456 bytes, large enough that the download can still be under
			// way when the card is released half a second after it starts.
			big.SetLength (256L << 20);
		}
		Player player = Phone.Start ("VALLATROControl", settings);
		player.Do ("wait 0.6", "load MediaBrowser", "wait 0.3", "press tfVideoButton", "wait 1");
		// Deleted after the list was fetched, so the row is still there but the file is not.
		File.Delete (Path.Combine (card, "GONE.AVI"));
		player.Do ("press GONE.AVI", "dialog 1", "wait 1");
		Assert.True (player.Says ("Canceled"));
		player.Do ("wait 2.5", "press BIG.AVI", "dialog 1", "wait 0.5");
		settings.Release ();
		player.Do ("wait 1.5");
		Assert.True (player.Says ("Canceled"));
		Assert.Empty (Directory.GetFiles (Media (settings), "*.AVI"));
	}

	[Fact]
	public void ADownloadCanBeCancelled ()
	{
		Settings settings = Phone.Settings ();
		string card = Path.Combine (settings.CardFolder, "DCIMA");
		Directory.CreateDirectory (card);
		using (FileStream big = File.Create (Path.Combine (card, "BIG.AVI"))) {
			big.Write (BlankMedia.Avi ());
			big.SetLength (256L << 20);
		}
		Player player = Phone.Start ("VALLATROControl", settings);
		// Cancel is pressed straight after confirming, before the large file can finish.
		player.Do ("wait 0.6", "load MediaBrowser", "wait 0.3", "press tfVideoButton", "wait 1", "press BIG.AVI", "dialog 1", "press cancelButton", "wait 1");
		Assert.True (player.Says ("Canceled"));
		Assert.False (File.Exists (Path.Combine (Media (settings), "BIG.AVI")));
	}
}
