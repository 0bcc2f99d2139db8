/*
 * The camera and Wi-Fi module of the drone that the phone is connected to, picked from the SSID:
 * JieLi (the JL plugin, UDP control and FTP) or Realtek (HTTP control and RTSP video).
 */
public enum HardwardType
{
	Unknown,
	JieLi,
	Realtek
}
