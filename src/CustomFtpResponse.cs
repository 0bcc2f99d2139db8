/*
 * The answer to a CustomFtpRequest: the data (a file's bytes or the listing's lines) as a stream,
 * and Close, which ends the transfer.
 */
using System.IO;
using System.Net;

public class CustomFtpResponse : WebResponse
{
	private FtpWebResponse response;

	public CustomFtpResponse (FtpWebResponse response)
	{
		this.response = response;
	}

	public override Stream GetResponseStream ()
	{
		return response.GetResponseStream ();
	}

	public override void Close ()
	{
		response.Close ();
	}
}
