/*
 * One entry of an FTP directory listing (LIST, unix "ls -l" form): directory flag, owner, group,
 * size, date, name, and the path from the listed folder.
 */
public class FtpFile
{
	public bool isDir;
	public string user;
	public string group;
	public long size;
	public string month;
	public string day;
	public string time;
	public string name;
	public string path;
}
