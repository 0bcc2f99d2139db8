/*
 * Exposes a Java class's static methods to C# for device control, live image transfer and
 * recording. Every call goes through GetJavaClass, which creates the AndroidJavaClass on first use
 * and then reuses it; nothing here disposes it. Each method forwards its arguments unchanged. The
 * C# types chosen here (int, long, bool, float, string, string[]) therefore decide which Java
 * method signature is looked up.
 */
using UnityEngine;

public class JLBridge
{

    /// <summary>
    /// Fully qualified Java class name that GetJavaClass resolves.
    /// </summary>
    private static string AndroidBridge = "com.ralsaro.unity.jlvideoplugin.AndroidBridge";

    private static AndroidJavaClass javaClass;

    private static AndroidJavaClass GetJavaClass()
    {
        // Lazy creation: the first bridge call of any kind pays for the class lookup, and later
        // calls share the cached instance.
        if (javaClass == null)
        {
            javaClass = new AndroidJavaClass(AndroidBridge);
        }
        return javaClass;
    }

    public static void Init(string objName) {
        GetJavaClass().CallStatic("init", objName);
    }

    public static int CreateTexture()
    {
        return GetJavaClass().CallStatic<int>("createTexture");
    }

    public static bool HasFrameUpdated()
    {
        return GetJavaClass().CallStatic<bool>("hasFrameUpdated");
    }

    public static void CreateClient()
    {
        GetJavaClass().CallStatic("createClient");
    }

    public static void CloseClient()
    {
        GetJavaClass().CallStatic("closeClient");
    }

    public static void SetRTPlayOn(bool isON)
    {
        GetJavaClass().CallStatic("setRTPlayOn", isON);
    }

    public static void RequestStatus(string id, string cmd)
    {
        GetJavaClass().CallStatic("requestStatus", id, cmd);
    }

    /// <summary>
    /// Builds a log line from the arguments: args "1","5" gives "[ 1 5]" and no args gives "[]".
    /// args must not be null, since args.Length is read.
    /// </summary>
    public static void SendCommand(string id, string cmd, params string[] args)
    {
        string log = "[";
        for (int i = 0; i < args.Length; i++)
        {
            log = log + " " + args[i];
        }
        log += "]";
        Debug.Log("sendcommand id " + id + " cmd " + cmd + " args " + log);
        // args is handed over as one string[] argument, so the Java method receives the whole
        // array as a single parameter after id and cmd.
        GetJavaClass().CallStatic("sendCommand", id, cmd, args);
    }

    public static void TakePhoto(string path)
    {
        GetJavaClass().CallStatic("takePhoto", path);
    }

    /// <summary>
    /// All six values go over in this order and with these types, so the Java method is looked up
    /// as taking two strings followed by four ints.
    /// </summary>
    public static void StartNoCardRecord(string savePath,string videoName, int frameRate, int videoWidth, int videoHeight, int intervalTime)
    {
        GetJavaClass().CallStatic("startNoCardRecord", savePath, videoName, frameRate, videoWidth, videoHeight, intervalTime);
    }

    public static void StopNoCardRecord()
    {
        GetJavaClass().CallStatic("stopNoCardRecord");
    }

    public static bool IsRecording()
    {
        return GetJavaClass().CallStatic<bool>("isRecording");
    }
    
    /// <summary>
    /// Both values are passed as Java ints, heartbeat first and timeout second.
    /// </summary>
    public static void SetHeartTime(int hearttime,int timeout)
    {
        GetJavaClass().CallStatic("setHeartTime", hearttime,timeout);
    }
    //获取rtdata 实时队列大小
    public static int GetRTDataCaches()
    {
        return GetJavaClass().CallStatic<int>("getRTDataCaches");
    }
    //获取镜头返回的图片队列大小
    public static int GetImageCaches()
    {
        return GetJavaClass().CallStatic<int>("getImageCaches");
    }

    public static int GetReuseImageCaches()
    {
        return GetJavaClass().CallStatic<int>("getReuseImageCaches");
    }

    public static long GetReceiveDataCount()
    {
        return GetJavaClass().CallStatic<long>("getReceiveDataCount");
    }

    /// <summary>
    /// count is passed as a Java long, the same type that GetReceiveDataCount returns.
    /// </summary>
    public static void SetReceiveDataCount(long count)
    {
        GetJavaClass().CallStatic("setReceiveDataCount", count);
    }

    public static int GetImageWidth()
    {
        return GetJavaClass().CallStatic<int>("getImageWidth");
    }

    public static int GetImageHeight()
    {
        return GetJavaClass().CallStatic<int>("getImageHeight");
    }

    public static int GetPackageCount()
    {
        return GetJavaClass().CallStatic<int>("getPackageCount");
    }

    public static void SetPackageCount(int count)
    {
        GetJavaClass().CallStatic("setPackageCount", count);
    }

    public static int GetBufferSize()
    {
        return GetJavaClass().CallStatic<int>("getBufferSize");
    }

    public static void SetBufferSize(int size)
    {
        GetJavaClass().CallStatic("setBufferSize", size);
    }

    public static void SetOpenBuffering(bool opend)
    {
        GetJavaClass().CallStatic("setOpenBuffering", opend);
    }

    public static void SetMinBufferFrames(int frames)
    {
        GetJavaClass().CallStatic("setMinBufferFrames", frames);
    }

    public static void SetInterval(int interval)
    {
        GetJavaClass().CallStatic("setInterval", interval);
    }

    public static float GetRecordingTime()
    {
        return GetJavaClass().CallStatic<float>("getRecordingTime");
    }

}
