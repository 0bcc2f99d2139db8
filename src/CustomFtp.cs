/*
 * An FTP client that downloads, lists and deletes files on one host using a stored login. The
 * public operations (download, tryToDownloadThumbnail, list, delete) each build a fresh
 * CustomFtpRequest for host + "/" + path. Each sets binary, passive and keep-alive mode, sends it,
 * and reads or closes the response. They share the request, response and stream fields, which each
 * call overwrites. Errors are caught and logged through Unity's Debug rather than thrown, so
 * callers see only a false result, an empty array, or no effect.
 */
using UnityEngine;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System;

public class CustomFtp
{
    private string host = null;
    private string user = null;
    private string pass = null;
    /// <summary>
    /// Per-call state: every public operation replaces these, and clears ftpRequest once it has
    /// closed its response.
    /// </summary>
    private CustomFtpRequest  ftpRequest = null;
    private CustomFtpResponse ftpResponse = null;
    private Stream ftpStream = null;
    /// <summary>
    /// Chunk size in bytes for each read in download; progress callbacks fire once per chunk.
    /// </summary>
    private int bufferSize = 2048;
	public string root = string.Empty;
	/// <summary>
	/// Checked after every chunk in download, so setting it from elsewhere stops the transfer at
	/// the next chunk boundary. download also sets it itself after a write error.
	/// </summary>
	public bool cancelDownload = false;

    /* Construct Object */
    public CustomFtp(string hostIP, string userName, string password)
    {
        this.host = hostIP;
        this.user = userName;
        this.pass = password;
    }

    /// <summary>
    /// Works on the ftpRequest field, not on its argument, so callers assign the field first.
    /// Credentials are attached only when a non-empty user name was given.
    /// </summary>
    void prepareRequest(CustomFtpRequest quest)
    {
        /* Construct special login */
        if ((this.user != null) && (!string.IsNullOrEmpty(this.user)))
        {
            this.ftpRequest.Credentials = new NetworkCredential(this.user, this.pass);
        }

        this.ftpRequest.UseBinary = true;
        this.ftpRequest.UsePassive = true;
        this.ftpRequest.KeepAlive = true;
    }

    /* Download File */
    public bool download(FtpFile file, string localFile, Action<long, long> callback)
    {
        try
        {
            Debug.Log("下载文件: " + file.name);
            // Reset so a cancel left over from an earlier download does not end this one.
            cancelDownload = false;
            /* Create an FTP Request */
            this.ftpRequest = new CustomFtpRequest(_resolve(file.path));
            prepareRequest(ftpRequest);
            this.ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            /* Establish Return Communication with the FTP Server */
            this.ftpResponse = this.ftpRequest.GetResponse() as CustomFtpResponse;
            /* Get the FTP Server's Response Stream */
            this.ftpStream = this.ftpResponse.GetResponseStream();

            /* Open a File Stream to Write the Downloaded File */
            FileStream localFileStream = new FileStream(localFile, FileMode.Create);
            /* Buffer for the Downloaded Data */
            byte[] byteBuffer = new byte[bufferSize];
            // The first chunk is read before the loop, so current already counts it. Each pass
            // then writes the previous chunk before reading the next.
            int bytesRead = this.ftpStream.Read(byteBuffer, 0, bufferSize);
            long current = bytesRead;

            try
            {
                while (bytesRead > 0)
                {
                    localFileStream.Write(byteBuffer, 0, bytesRead);
                    bytesRead = this.ftpStream.Read(byteBuffer, 0, bufferSize);
                    // current counts every byte read so far. The read that returns 0 adds nothing,
                    // so the last callback reports the full byte count against file.size.
                    current += bytesRead;

                    if(callback != null)
                        callback(current, file.size);

                    // On cancel the partial local file is removed, and cancelDownload stays true
                    // so the method returns false.
                    if (cancelDownload)
                    {
                        localFileStream.Close();
                        if (File.Exists(localFile))
                            File.Delete(localFile);
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                localFileStream.Close();
                File.Delete(localFile);
                // Marks the failed transfer so the method returns false even though the outer
                // cleanup still runs.
                cancelDownload = true;
            }
            /* Resource Cleanup */
            localFileStream.Close();
            this.ftpStream.Close();
            this.ftpResponse.Close();
            this.ftpRequest = null;

        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
            return false;
        }

        // Reached after cleanup or after an outer failure was already handled. A cancelled or
        // failed copy reports false, and a complete one reports true.
        if (cancelDownload)
            return false;

        return true;
    }

    /// <summary>
    /// Reads the bytes as a little-endian unsigned value by walking from the last byte to the
    /// first. Example: {0x10, 0x27, 0x00, 0x00} gives 0x2710 = 10000.
    /// </summary>
    long bufferToLong(byte[] buf)
    {
        long ret = 0;
        for (int i = buf.Length - 1; i >= 0; i--)
        {
            ret <<= 8;
            ret |= (long)buf[i] & 255;
        }
        return ret;
    }

    /* Download Thumbnail */
    public void tryToDownloadThumbnail(FtpFile file, string localFile)
    {
        try
        {
            /* Create an FTP Request */
            this.ftpRequest = new CustomFtpRequest(_resolve(file.path));
            prepareRequest(ftpRequest);
            this.ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            /* Establish Return Communication with the FTP Server */
            this.ftpResponse = this.ftpRequest.GetResponse() as CustomFtpResponse;
            /* Get the FTP Server's Response Stream */
            this.ftpStream = this.ftpResponse.GetResponseStream();

            /* Buffer for the Downloaded Data */
            byte[] byteBuffer = new byte[1024];
			// Holds the start of the stream. Chunks are copied in at offset current, the byte
			// count received before this chunk.
			byte[] allBuffer = new byte[1024 * 300];

            long current = 0;
            int bytesRead = 0;

			byte[] lenBytes = new byte[4];
			long length=0;

            try
            {
				while ((bytesRead = this.ftpStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
				{
					if (file.name.EndsWith ("AVI") || file.name.EndsWith ("avi")) {
						// Accumulation stops 1024 bytes short of the buffer's end, so later chunks
						// are read but not stored, and no file is saved past that point.
						if (current < allBuffer.Length - 1024) {
							if (current + bytesRead <= allBuffer.Length)
								Buffer.BlockCopy (byteBuffer, 0, allBuffer, (int)current, bytesRead);

							// The search only begins from the second chunk onward, when at least
							// 1024 bytes are already held.
							if (current >= 1024) {
								int foundIndex = -1;
								for (int i = 3; i < allBuffer.Length; i++) {
									if (allBuffer [i - 3] == (byte)'0'
										&& allBuffer [i - 2] == (byte)'0'
										&& allBuffer [i - 1] == (byte)'d'
										&& allBuffer [i] == (byte)'c') {
										// foundIndex points just past the marker, at the first of
										// the 4 length bytes.
										foundIndex = i + 1;
										break;
									}
								}
								if (foundIndex != -1) {
									Buffer.BlockCopy (allBuffer, foundIndex, lenBytes, 0, 4);
									length = bufferToLong (lenBytes);
								}
								// Waits until enough has arrived to cover the payload. Example:
								// marker ending at index 199 gives foundIndex 200. With length
								// 5000, current must reach 6224, and bytes 204 to 5203 are saved.
								if (length > 0 && current >= foundIndex + length + 1024) {
									byte[] jpgBuffer = new byte[length];
									if(length + foundIndex + 4 <= allBuffer.Length)
										Buffer.BlockCopy (allBuffer, foundIndex + 4, jpgBuffer, 0, jpgBuffer.Length);
									FileStream localFileStream = new FileStream(localFile, System.IO.FileMode.Create);
									localFileStream.Write(jpgBuffer, 0, jpgBuffer.Length);
									localFileStream.Flush ();
									localFileStream.Close ();
									Debug.Log ("保存预览图完成");
									break;
								}
							}
						}
					
					} else {
						Debug.Log ("图片跳过下载预览");
						break;
					}

					current += bytesRead;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }

            /* Resource Cleanup */
            this.ftpStream.Close();
            this.ftpResponse.Close();
            this.ftpRequest = null;

        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

	/// <summary>
	/// Joins host and path with one slash and no other normalization, so a path starting with "/"
	/// yields a double slash.
	/// </summary>
	private string _resolve(string path){
		return this.host + "/" + path;
	}

    /* Delete File */
    public void delete(string deleteFile)
    {
        Debug.Log("删除文件: " + deleteFile);
        try
        {
            /* Create an FTP Request */
            this.ftpRequest = new CustomFtpRequest(_resolve(deleteFile));
            /* Log in to the FTP Server with the User Name and Password Provided */
            if ((this.user != null) && (!string.IsNullOrEmpty(this.user)))
            {
                this.ftpRequest.Credentials = new NetworkCredential(this.user, this.pass);
            }
            /* When in doubt, use these options */
            this.ftpRequest.UseBinary = true;
            this.ftpRequest.UsePassive = true;
            this.ftpRequest.KeepAlive = true;
            /* Specify the Type of FTP Request */
            this.ftpRequest.Method = WebRequestMethods.Ftp.DeleteFile;
            /* Establish Return Communication with the FTP Server */
            this.ftpResponse = this.ftpRequest.GetResponse() as CustomFtpResponse;
            /* Resource Cleanup */
            this.ftpResponse.Close();
            this.ftpRequest = null;

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
        return;
    }

    /* List Directory Contents */
    public FtpFile[] list(string path)
    {
        try
        {
            /* Create an FTP Request */
            this.ftpRequest = new CustomFtpRequest(_resolve(path));
            /* Log in to the FTP Server with the User Name and Password Provided */
            if ((this.user != null) && (!string.IsNullOrEmpty(this.user)))
            {
                this.ftpRequest.Credentials = new NetworkCredential(this.user, this.pass);
            }
            /* When in doubt, use these options */
            this.ftpRequest.UseBinary = true;
            this.ftpRequest.UsePassive = true;
            this.ftpRequest.KeepAlive = true;
            /* Specify the Type of FTP Request */
            this.ftpRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            /* Establish Return Communication with the FTP Server */
            this.ftpResponse = this.ftpRequest.GetResponse() as CustomFtpResponse;
            /* Get the FTP Server's Response Stream */
            this.ftpStream = this.ftpResponse.GetResponseStream();

            /* Read the Response */
            StreamReader ftpReader = new StreamReader(this.ftpStream);
            /* Store the Raw Response */
            List<string> response = new List<string>();
            try
            {
                // Reads every line of the listing first so the stream can be closed before
                // parsing.
                while (ftpReader.Peek() != -1)
                {
                    string line = ftpReader.ReadLine();
                    response.Add(line);
                }
            }
            catch (Exception exc)
            {
                Debug.LogError(exc.ToString());
            }

            /* Resource Cleanup */
            ftpReader.Close();
            this.ftpStream.Close();
            this.ftpResponse.Close();
            this.ftpRequest = null;

            /* Populate Return Array */
            FtpFile[] ret = new FtpFile[response.Count];
            int count = 0;
            // Lines are split on single spaces and empty pieces are skipped, so runs of spaces
            // collapse. index counts only non-empty tokens: 0 permissions, 1 link count (ignored),
            // 2 user, 3 group, 4 size, 5 month, 6 day, 7 time, 8 name. Example: "drwxr-xr-x 2 u g
            // 4096 Jan 5 12:00 photos" gives a directory named photos of size 4096.
            foreach (string line in response)
            {
                string[] segments = line.Split(' ');
                int index = 0;
                FtpFile entry = new FtpFile();
                // Added before parsing, so a line with fewer tokens still yields an entry whose
                // fields keep their defaults.
                ret[count++] = entry;

                foreach (string segment in segments)
                {
                    if (!string.IsNullOrEmpty(segment))
                    {
                        if (index == 0)
                        {
                            if(segment.StartsWith("d"))
                            {
                                entry.isDir = true;
                            }else{
                                entry.isDir = false;
                            }
                        }

                        if (index == 2)
                        {
                            entry.user = segment;
                        }
                        if (index == 3)
                        {
                            entry.group = segment;
                        }
                        if (index == 4)
                        {
                            // A non-numeric size throws, which the outer catch turns into an empty
                            // result for the whole listing.
                            entry.size = long.Parse(segment);
                        }
                        if (index == 5)
                        {
                            entry.month = segment;
                        }
                        if (index == 6)
                        {
                            entry.day = segment;
                        }
                        if (index == 7)
                        {
                            entry.time = segment;
                        }
                        if (index == 8)
                        {
                            // Only token 8 is kept, so a name containing spaces is cut at its
                            // first space.
                            entry.name = segment;
                            // No separator is added, so path is expected to end with "/" for
                            // entry.path to resolve through _resolve.
                            entry.path = path + segment;
                        }       
                        index++;
                    }
                }
            }
            return ret;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        return new FtpFile[0];
    }
}
