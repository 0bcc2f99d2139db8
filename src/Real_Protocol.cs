/*
 * Keeps stick and flag bytes on a lazily created singleton that survives scene loads, and packs
 * them into an eight-byte frame with fixed end bytes and an XOR checksum.
 */
using UnityEngine;

public class Real_Protocol:MonoBehaviour{
    private static Real_Protocol instance;
    private Real_Protocol() { }
    public static Real_Protocol Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Real_Protocol");
                instance = go.AddComponent<Real_Protocol>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }


    private bool started = false;
    public float duration = 0.04f;
    private float cost = 0;
    public bool paused = false;


    public byte AIL;
    public byte ELE;
    public byte THR;
    public byte RUDD;
    public byte FLAG;


    byte[] bytes = new byte[8];
    /// <summary>
    /// Rewrites and returns the same buffer on every read, so a caller that keeps an earlier result
    /// sees it change.
    /// </summary>
    public byte[] data
    {
        get
        {
            bytes[0] = 0xcc;
            bytes[1] = AIL;
            bytes[2] = ELE;
            bytes[3] = THR;
            bytes[4] = RUDD;
            bytes[5] = FLAG;
            // Example: AIL 1, ELE 2, THR 3, RUDD 4 and FLAG 0 give 1^2^3^4^0 = 4.
            bytes[6] = (byte)((bytes[1] ^ bytes[2] ^ bytes[3] ^ bytes[4] ^ bytes[5]) & 0xff);
            bytes[7] = 0x33;
            return bytes;
        }
    }

    

    public override string ToString()
    {

        string ret = string.Empty;
        foreach(byte b in data)
        {
            ret += " " +b;
        }
        return ret;
    }
}
