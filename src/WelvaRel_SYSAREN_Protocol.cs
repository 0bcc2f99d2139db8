/*
 * Packs four stick bytes and a flag byte into an eight-byte frame held by one persistent singleton
 * component. Callers set AIL, ELE, THR, RUDD and FLAG, then read data to get the framed bytes with
 * their checksum.
 */
using UnityEngine;
public class WelvaRel_SYSAREN_Protocol : MonoBehaviour
{
    private static WelvaRel_SYSAREN_Protocol instance;
    private WelvaRel_SYSAREN_Protocol() { }
    public static WelvaRel_SYSAREN_Protocol Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gObj = new GameObject("WelvaRel_SYSAREN_Protocol");
                instance = gObj.AddComponent<WelvaRel_SYSAREN_Protocol>();
                DontDestroyOnLoad(gObj);
            }
            return instance;
        }
    }
    private bool started = false;
    public bool paused = false;
    public float duration = 0.04f;
    private float cost = 0.0f;
    public byte AIL;
    public byte ELE;
    public byte THR;
    public byte RUDD;
    public byte FLAG;
    byte[] bytes = new byte[8];
    /// <summary>
    /// Every read rebuilds the frame into the same array, so a reference kept from an earlier read
    /// changes when data is read again.
    /// </summary>
    public byte[] data
    {
        get
        {
            bytes[0] = 0xCC;
            bytes[1] = AIL;
            bytes[2] = ELE;
            bytes[3] = THR;
            bytes[4] = RUDD;
            bytes[5] = FLAG;
            // The checksum is the XOR of bytes 1 to 5; for example 0x80, 0x80, 0x00, 0x80 and 0x01
            // give 0x81.
            bytes[6] = (byte)((bytes[1] ^ bytes[2] ^ bytes[3] ^ bytes[4] ^ bytes[5]) & 0xFF);
            bytes[7] = 0x33;
            return bytes;
        }
    }
    public override string ToString()
    {
        string str = string.Empty;
        foreach (byte b in data)
        {
            str += " " + b;
        }
        return str;
    }
}
