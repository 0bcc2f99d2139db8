/*
 * Plays a video through a native Android player object and shows its frames in Unity. Awake
 * creates the Java bridge object, Start can load videoPath, and every Update polls the native side
 * for new frames and for its state. While the cached state is playing, the native texture id is
 * wrapped once in an external Texture2D and re-pointed on later frames. That texture is then
 * assigned to a RawImage or, without one, to the Renderer's material. State changes seen in Update
 * raise onReady, onError and onEnd, the public methods forward to the native calls, and the native
 * object is disposed in OnDestroy.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IjkPlayer : MonoBehaviour
{
    public string videoPath = null;
    /// <summary>
    /// Starts at 0, because STATE_NOT_READY has no initializer and holds the default int value.
    /// Only Update changes it, by copying the native state when it differs.
    /// </summary>
    public int state = STATE_NOT_READY;

    /// <summary>
    /// When set, Start loads videoPath and the first READY state seen in Update calls VideoStart.
    /// The flag is then cleared, so later READY states don't restart playback.
    /// </summary>
    public bool autoPlay = false;
    /// <summary>
    /// While true, Update skips texture updates even in the playing state, but the native player
    /// keeps running.
    /// </summary>
    public bool softPause = false;
    /// <summary>
    /// Sent to the native player by VideoLoad before each load.
    /// </summary>
    public int minFrames = 5;

    private Texture2D texture = null;
    /// <summary>
    /// Texture handle last returned by the native updateTexture call; 0 means no texture is
    /// available yet.
    /// </summary>
    private int textureId = 0;
    private float refreshTime = 0.02f;

    public VideoReadyEvent onReady;
    public VideoEndEvent onEnd;
    public VideoErrorEvent onError;

    public static int STATE_NOT_READY;
    public static int STATE_READY = 1;
    public static int STATE_PLAYING = 2;
    public static int STATE_PAUSED = 3;
    public static int STATE_STOPPED = 4;
    public static int STATE_END = 5;
    public static int STATE_ERROR = -1;

    /// <summary>
    /// Property ids passed unchanged to the native side: the FLOAT_ ones through
    /// ijkmp_get_property_float and the INT64_ ones through ijkmp_get_property_int64.
    /// </summary>
    public static int FFP_PROP_FLOAT_VIDEO_DECODE_FRAMES_PER_SECOND = 10001;
    public static int FFP_PROP_FLOAT_VIDEO_OUTPUT_FRAMES_PER_SECOND = 10002;
    public static int FFP_PROP_INT64_VIDEO_CACHED_DURATION = 20005;
    public static int FFP_PROP_INT64_AUDIO_CACHED_DURATION = 20006;
    public static int FFP_PROP_INT64_VIDEO_CACHED_BYTES = 20007;
    public static int FFP_PROP_INT64_AUDIO_CACHED_BYTES = 20008;
    public static int FFP_PROP_INT64_VIDEO_CACHED_PACKETS = 20009;
    public static int FFP_PROP_INT64_AUDIO_CACHED_PACKETS = 20010;

    long frames = 0;
    float timeUsed = 0;
    /// <summary>
    /// Counts the Update calls in the last window of just over one second in which the native side
    /// reported a new frame. If 30 such calls fall in that window, fps becomes 30.
    /// </summary>
    public long fps=0;
    /// <summary>
    /// Set true at the first updated frame and never reset by this class, so from then on a playing
    /// state alone drives texture updates.
    /// </summary>
    public bool canPlay = false;

    private AndroidJavaObject nativeObject;

    float countTime = 0;

    #region 原生方法

    private void Native_Load(string path)
    {
        nativeObject.Call("load", path);
    }

    private void Native_Start()
    {
        // Checks the state cached by Update. A start requested in the same frame as VideoLoad,
        // before Update has seen READY, is dropped without reaching the native side.
        if (state == STATE_READY || state == STATE_PAUSED || state == STATE_STOPPED)
        {
            nativeObject.Call("start");
        }
    }

    private void Native_Pause()
    {
        nativeObject.Call("pause");
    }

    private void Native_Stop()
    {
        nativeObject.Call("stop");
    }

    private void Native_Reset()
    {
        nativeObject.Call("reset");
    }

    private int Native_GetState()
    {
        if (nativeObject == null)
        {
            Debug.Log("Native_GetState nativeObject is null");
        }
        return nativeObject.Call<int>("getState");
    }

    public bool Native_IsFrameUpdated()
    {
        return nativeObject.Call<bool>("isFrameUpdated");
    }

    private void Native_SetFrameUpdated(bool frameUpdated)
    {
        nativeObject.Call("setFrameUpdated", frameUpdated);
    }

    private int Native_UpdateTexture()
    {
        return nativeObject.Call<int>("updateTexture");
    }

    private int Native_GetVideoWidth()
    {
        return nativeObject.Call<int>("getVideoWidth");
    }

    private int Native_GetVideoHeight()
    {
        return nativeObject.Call<int>("getVideoHeight");
    }

    private int Native_GetPercent()
    {
        return nativeObject.Call<int>("getPercent");
    }

    private long Native_GetDuration()
    {
        return nativeObject.Call<long>("getDuration");
    }

    private long Native_GetCurrentPosition()
    {
        return nativeObject.Call<long>("getCurrentPosition");
    }

    private void Native_SeekToPosition(long pos)
    {
        nativeObject.Call("seekToPosition", pos);
    }

    private bool Native_IsPlaying()
    {
        return nativeObject.Call<bool>("isPlaying");
    }

    private bool Native_IsRecording()
    {
        return nativeObject.Call<bool>("isRecording");
    }

    private void Native_SetRecordSavePath(string path)
    {
        nativeObject.Call("setRecordSavePath", path);
    }

    private void Native_Record(int started)
    {
        nativeObject.Call("record", started);
    }

    private void Native_TakePhoto()
    {
        nativeObject.Call("takePhoto");
    }

    private void Native_SetMute(int mute)
    {
        nativeObject.Call("setMute", mute);
    }

    private long Native_ijkmp_get_property_int64(int property)
    {
        return nativeObject.Call<long>("getPropertyLong", property);
    }

    private float Native_ijkmp_get_property_float(int property)
    {
        return nativeObject.Call<float>("getPropertyFloat", property);
    }

    private void Native_ijkmpSetMinFrames(int minFrames)
    {
        nativeObject.Call("setMinFrames", minFrames);
    }
	#endregion

    // Use this for initialization
    void Awake()
    {
        Debug.Log("ijkPlayer Awake");
        // Created in Awake so that it exists before Start, which may already call VideoLoad.
        nativeObject = new AndroidJavaObject("com.ralsaro.unity.ijkplayer.IjkPlayerPluginBridge");
        if (nativeObject == null)
        {
            Debug.Log("Start nativeObject is null");
        }
    }

    void Start()
    {
        if (autoPlay && videoPath != null)
        {
            VideoLoad();
        }
    }

    void Update()
    {
        timeUsed += Time.deltaTime;
        // The window closes only once more than one second has gathered, so each count covers
        // slightly more than a second.
        if(timeUsed > 1)
        {
            fps = frames;
            frames = 0;
            timeUsed = 0;
        }
        //判断帧数据是否可用
        if (Native_IsFrameUpdated())
        {
            frames++;
            canPlay = true;
        }

        countTime += Time.deltaTime;
        if (state == STATE_PLAYING && !softPause&&canPlay)
        {
            int lastTexId = textureId;
            // A new id is fetched on every playing frame; a return of 0 leaves the current texture
            // as it is.
            textureId = Native_UpdateTexture();
            if (texture==null)
            {
                if(textureId!=0){
                    Debug.Log("create external texture");
                    // Wraps the native texture handle without copying pixels. Its size comes from
                    // the native video width and height when the first non-zero id arrives, and
                    // later size changes do not rebuild it.
                    texture = Texture2D.CreateExternalTexture(GetVideoWidth(), GetVideoHeight(), TextureFormat.RGB565, false, false, (IntPtr)textureId);
                    texture.wrapMode = TextureWrapMode.Clamp;
                    texture.filterMode = FilterMode.Bilinear;

                }
            }
            else if (textureId != 0)
            {
                // Re-points the existing Texture2D at the current handle instead of creating a new
                // texture each frame.
                texture.UpdateExternalTexture((IntPtr)textureId);
            }
            // A RawImage takes priority; the Renderer's material is used only when the object has
            // no RawImage.
            if (GetComponent<RawImage>() != null)
            {
                GetComponent<RawImage>().texture = texture;
                GetComponent<RawImage>().color = Color.white;
            }
            else
            {
                GetComponent<Renderer>().material.mainTexture = texture;
            }
  
        }
        // The texture step above acted on the state from the previous frame. The new native state
        // is copied here, and each transition fires its event once.
        if (state != Native_GetState())
        {
            state = Native_GetState();
            Debug.Log("new state: " + state);
            if (state == STATE_READY)
            {
                onReady.Invoke();
                if (autoPlay)
                {
                    VideoStart();
                    autoPlay = false;
                }
            }
            if (state == STATE_ERROR)
            {
                onError.Invoke();
            }
            if(state == STATE_END)
            {
                onEnd.Invoke();
            }
        }
    }

    void OnDisable()
    {
        // When an enabled object is destroyed, Unity calls OnDisable before OnDestroy, so playback
        // is stopped before the native object is disposed.
        VideoStop();
    }

    void OnDestroy()
    {
        // After this, every method that reaches nativeObject can no longer be used.
        nativeObject.Dispose();
    }

    public void VideoLoad()
    {
        // Min frames are set before load so the value is already in place for this load.
        Native_ijkmpSetMinFrames(minFrames);
        Native_Load(videoPath);
    }

    public void VideoStart()
    {
        Native_Start();
    }

    public void VideoPause()
    {
        Native_Pause();
    }

    public void VideoStop()
    {
        Debug.Log("VideoStop");
        Native_Stop();
        // Dropping the texture makes the next playing Update build a fresh external texture from
        // the next non-zero id.
        texture = null;
        if (GetComponent<RawImage>() != null)
        {
            GetComponent<RawImage>().texture = texture;
            GetComponent<RawImage>().color = Color.white;
        }
        else
        {
            GetComponent<Renderer>().material.mainTexture = texture;
        }
    }

    public void VideoReset()
    {
        Native_Reset();
    }

    public int GetVideoWidth()
    {
        return Native_GetVideoWidth();
    }

    public int GetVideoHeight()
    {
        return Native_GetVideoHeight();
    }

    public int GetPercent()
    {
        return Native_GetPercent();
    }

    public long GetDuration()
    {
            return Native_GetDuration();
    }

    public long GetCurrentPosition()
    {
        return Native_GetCurrentPosition();
    }

    public void SeekToPosition(long pos)
    {
        Debug.Log("SeekToPosition "+pos);
        Native_SeekToPosition(pos);
    }

    public bool IsPlaying()
    {
        return Native_IsPlaying();
    }

    public bool IsRecording()
    {
        return Native_IsRecording();
    }

    public void SetRecordSavePath(string path)
    {
        Native_SetRecordSavePath(path);
    }

    public void Record(int started)
    {

        Native_Record(started);
    }

    public void TakePhoto()
    {
        Native_TakePhoto();
    }

    public void SetMute(int mute)
    {
        Debug.Log("SetMute " + mute);
        Native_SetMute(mute);
    }

    public long ijkmp_get_property_int64(int property)
    {
        return Native_ijkmp_get_property_int64(property);
    }

    public float ijkmp_get_property_float(int property)
    {
        return Native_ijkmp_get_property_float(property);
    }

    IEnumerator CopyStreamingAssertVideoAndLoad(string name)
    {
        name = name.Trim();
        // The copy lives in persistentDataPath because on Android streamingAssets sits inside the
        // package and has to be read through WWW rather than File.
        string writePath = Application.persistentDataPath + "/" + name;
        // An existing file is reused without being compared to the asset.
        if (!System.IO.File.Exists(writePath))
        {
            Debug.Log("Copy " + name + " to perisistentDataPath");
            WWW www = new WWW(Application.streamingAssetsPath + "/" + name);
            yield return www;

            // On failure only the error is logged: videoPath keeps its old value and nothing is
            // loaded.
            if (string.IsNullOrEmpty(www.error))
            {

                Debug.Log(writePath);
                File.WriteAllBytes(writePath, www.bytes);
                videoPath = writePath;
                VideoLoad();
            }
            else
            {
                Debug.LogError(www.error);
            }
            www.Dispose();
            www = null;
        }
        else
        {
            videoPath = writePath;
            VideoLoad();
        }
    }
    /// <summary>
    /// Serializable UnityEvent subclasses, so that the three event fields can be wired in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class VideoReadyEvent : UnityEvent{
    }
    [System.Serializable]
    public class VideoEndEvent :UnityEvent {
    }
    [System.Serializable]
    public class VideoErrorEvent : UnityEvent
    {
    }
}
