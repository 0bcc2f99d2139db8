/*
 * An FTP request to the drone's SD card with FtpWebRequest's members: made from the file's URI,
 * with credentials, binary, passive and keep-alive, and a method (LIST, RETR, DELE).
 * GetResponse gives a CustomFtpResponse. System.Net's FtpWebRequest does the work.
 */
using System.Net;

public class CustomFtpRequest
{
	private FtpWebRequest request;

	public CustomFtpRequest (string uri)
	{
		request = (FtpWebRequest)WebRequest.Create (uri);
	}

	public ICredentials Credentials {
		set { request.Credentials = value; }
	}

	public bool UseBinary {
		set { request.UseBinary = value; }
	}

	public bool UsePassive {
		set { request.UsePassive = value; }
	}

	public bool KeepAlive {
		set { request.KeepAlive = value; }
	}

	public string Method {
		set { request.Method = value; }
	}

	public WebResponse GetResponse ()
	{
		return new CustomFtpResponse ((FtpWebResponse)request.GetResponse ());
	}
}
