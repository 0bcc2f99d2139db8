/*
 * Builds an eight-byte control packet from five public channel bytes, using a single Unity
 * component that is created on first access and kept across scene loads. Each read of data
 * switches to the other header and trailer pair.
 */
using UnityEngine;

public class UFO2017_SYSAREN_Protocol : MonoBehaviour
{

	private static UFO2017_SYSAREN_Protocol instance;

	private bool started;

	public bool paused;

	public float duration = 0.04f;

	private float cost;

	public byte AIL;

	public byte ELE;

	public byte THR;

	public byte RUDD;

	public byte FLAG;

	public bool changeHead;

	/// <summary>
	/// This buffer is reused, so each read of data overwrites the array an earlier caller still
	/// holds.
	/// </summary>
	private byte[] bytes = new byte[8];

	public static UFO2017_SYSAREN_Protocol Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject gObj = new GameObject("UFO2017_SYSAREN_Protocol");
				instance = gObj.AddComponent<UFO2017_SYSAREN_Protocol>();
				UnityEngine.Object.DontDestroyOnLoad(gObj);
			}
			return instance;
		}
	}

	public byte[] data
	{
		get
		{
			if (changeHead)
			{
				bytes[0] = 102;
			}
			else
			{
				bytes[0] = 204;
			}
			bytes[1] = AIL;
			bytes[2] = ELE;
			bytes[3] = THR;
			bytes[4] = RUDD;
			bytes[5] = FLAG;
			// The checksum is the XOR of bytes one to five. For example, 1,2,3,4,5 gives 1.
			bytes[6] = (byte)((bytes[1] ^ bytes[2] ^ bytes[3] ^ bytes[4] ^ bytes[5]) & 0xFF);
			if (changeHead)
			{
				bytes[7] = 153;
			}
			else
			{
				bytes[7] = 51;
			}
			// The flag flips after the packet is built, so the next read uses the other header and
			// trailer.
			changeHead = !changeHead;
			return bytes;
		}
	}

	private UFO2017_SYSAREN_Protocol()
	{
	}

	public override string ToString()
	{
		string text = string.Empty;
		byte[] array = data;
		// Reading data turns the header over; a printout leaves it as the next packet needs it.
		changeHead = !changeHead;
		foreach (byte b in array)
		{
			text = text + " " + b;
		}
		return text;
	}
}
