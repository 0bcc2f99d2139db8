/*
 * Holds the current stick and flag values in a lazily created singleton that survives scene loads.
 * It packs them on demand into an 8-byte packet with fixed first and last bytes and an XOR
 * checksum.
 */
using UnityEngine;

public class SYSAREN_Protocol : MonoBehaviour
{

    private SYSAREN_Protocol() { }

    private static SYSAREN_Protocol instance = null;

    public static SYSAREN_Protocol Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gObj = new GameObject("SYSAREN_Protocol");
                instance = gObj.AddComponent<SYSAREN_Protocol>();
                DontDestroyOnLoad(gObj);
            }
            return instance;
        }
    }

    private bool started = false;
    public bool paused = false;

    public float duration = 0.04f;

    private float cost = 0;

    private byte[] bytes = new byte[8];

    public byte AIL;
    public byte ELE;
    public byte THR;
    public byte RUDD;

    public byte FLAG;


    /// <summary>
    /// Rebuilds and returns the same buffer on every read, so an array a caller got earlier changes
    /// too. Byte 6 is the XOR of bytes 1–5: the values 127, 127, 0, 127, 1 give 126.
    /// </summary>
    public byte[] data
    {
        get
        {
            bytes[0] = 0x66;
            bytes[1] = AIL;
            bytes[2] = ELE;
            bytes[3] = THR;
            bytes[4] = RUDD;
            bytes[5] = FLAG;
            bytes[6] = (byte)((bytes[1] ^ bytes[2] ^ bytes[3] ^ bytes[4] ^ bytes[5]) & 0xff);
            bytes[7] = 0x99;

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
