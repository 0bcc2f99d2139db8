// Blank media that the camera stand-ins write: an 8x8 grey baseline JPEG, and an AVI whose single
// video chunk (00dc) holds that JPEG.
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class BlankMedia
{
	public static byte[] Jpeg () {
		var bytes = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00 };
		for (int i = 0; i < 64; i++) bytes.Add (1);
		bytes.AddRange (new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x08, 0x00, 0x08, 0x01, 0x01, 0x11, 0x00 });
		foreach (byte tableClass in new byte[] { 0x00, 0x10 }) {
			bytes.AddRange (new byte[] { 0xFF, 0xC4, 0x00, 0x14, tableClass, 0x01 });
			bytes.AddRange (new byte[15]);
			bytes.Add (0x00);
		}
		bytes.AddRange (new byte[] { 0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, 0x3F, 0xFF, 0xD9 });
		return bytes.ToArray ();
	}

	public static byte[] Avi () {
		byte[] jpeg = Jpeg ();
		var movi = new MemoryStream ();
		Chunk (movi, "00dc", jpeg);
		Chunk (movi, "JUNK", new byte[4096]);
		var list = new MemoryStream ();
		list.Write (Encoding.ASCII.GetBytes ("movi"));
		list.Write (movi.ToArray ());
		var avi = new MemoryStream ();
		avi.Write (Encoding.ASCII.GetBytes ("AVI "));
		Chunk (avi, "LIST", list.ToArray ());
		var riff = new MemoryStream ();
		Chunk (riff, "RIFF", avi.ToArray ());
		return riff.ToArray ();
	}

	static void Chunk (Stream s, string id, byte[] data) {
		s.Write (Encoding.ASCII.GetBytes (id));
		s.Write (System.BitConverter.GetBytes (data.Length));
		s.Write (data);
	}
}
