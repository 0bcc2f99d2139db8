/*
 * Sends the latest string given to Send to a fixed device address over UDP from a background
 * thread. Start launches a loop that sleeps for duration seconds, then, when InitSocket has set
 * isInited and pause is false, encodes data with the system default encoding and sends it as one
 * datagram to port 5013. InitSocket ends the running loop by clearing isStared and joining the
 * thread, then starts a fresh loop. OnDisable clears isStared, so the loop exits after its current
 * sleep.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.UI;

public class CustomDataClient : MonoBehaviour
{
    //确定监听的端口
    private IPEndPoint endPoint;
    //创建Socket对象
    private Socket socket;
    //创建线程确认是否发送 
    private Thread sendThread;

    //是否已经连接到设备上
    public bool isInited = false;

    public Thread androidThread;

    public bool isStared;

    //数据相关

    public string data;

    //暂停发送数据
    public bool pause = false;

    private bool isSendData;
    //发送频率
    public float duration = 0.03f;



    void Start()
    {
        androidThread = new Thread(SendLoop);
        isStared = true;
        androidThread.Start();
    }

    private void OnDisable()
    {
        isStared = false;
        Debug.Log("多线程停止退出");
    }
    private void SendLoop()
    {

        while (isStared)
        {

            // The sleep comes before the send, so the first datagram goes out one period after
            // start. With 0.03 the sleep is 30 ms, about 33 sends per second, and the int cast
            // drops fractions of a millisecond.
            Thread.Sleep((int)(duration * 1000));

            //android连接成功并且处在发送数据的启动状态
            if (isInited && !pause)
            {
                Debug.Log("Send: " + data);
                byte[] bytes = System.Text.Encoding.Default.GetBytes(data);
                socket.SendTo(bytes, bytes.Length, SocketFlags.None, endPoint);
            }
        }

    }


    void Update()
    {
    }

    //UI初始化
    public void OnConnected()
    {
        InitSocket();
    }

    //初始话socket相关信息
    public void InitSocket()
    {
        //IP地址 发送数据 发送端口4个号码组成
        endPoint = new IPEndPoint(IPAddress.Parse(JLCommon.AP_MODE_DEVICE_IP), 5013);
        //创建Socket对象
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        isInited = true;
        isStared = false;
        if (androidThread != null)
        {
            // Join waits for the old loop to see isStared as false and exit, which takes at most
            // one sleep period, so the old loop has ended before the new thread starts.
            androidThread.Join();
        }
        androidThread = new Thread(SendLoop);
        isStared = true;
        androidThread.Start();
    }

    public void Send(string data)
    {
        this.data = data;
    }

    public void CloseSocket()
    {
        if (socket != null)
        {
            socket.Close();
            socket = null;
            isInited = false;
        }

    }
}
