/*
 * The byte cipher of the device verification: each byte is XORed with a running key that starts at
 * key1 and moves on by key2 and the last output byte.
 */
public class Cipher
{
	private byte key1;
	private byte key2;

	public Cipher (byte key1, byte key2)
	{
		this.key1 = key1;
		this.key2 = key2;
	}

	public byte[] Encrypt (byte[] data)
	{
		byte[] result = new byte[data.Length];
		byte key = key1;
		for (int i = 0; i < data.Length; i++) {
			result [i] = (byte)(data [i] ^ key);
			key = (byte)(result [i] + key2);
		}
		return result;
	}
}
