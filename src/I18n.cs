/*
 * The app's texts by key for the current locale. EN_US, ZH_CN, PLK and ES have tables; any other
 * locale uses the EN_US one, and a key that no table holds shows as itself.
 */
using System.Collections.Generic;

/// <summary>
/// A single I18n is reached through Instance and holds only CurrentLocale; the four tables are
/// static, so every lookup reads the same shared dictionaries.
/// </summary>
public class I18n
{
	/// <summary>
	/// Locale codes are compared with CurrentLocale by exact, case-sensitive string equality in s,
	/// so a code such as "zh-cn", "zh" or "es-MX" matches none of them and falls back to the
	/// English table.
	/// </summary>
	public const string ZH_CN = "zh-CN";
	public const string EN_US = "en-US";
	public const string ES = "es-ES";
	public const string PLK = "pl-PL";

	private static I18n instance;

	/// <summary>
	/// Starts as EN_US and nothing in this class changes it; callers assign it, and any value other
	/// than ZH_CN, PLK or ES, null included, selects enUS.
	/// </summary>
	public string CurrentLocale = EN_US;

	/// <summary>
	/// The English table, which also serves every unknown locale. All four tables hold the same
	/// thirty keys, so a key missing here is missing everywhere and s returns it unchanged. Keys
	/// are matched ordinally and case-sensitively, so "TakePhotoSuccess" would miss
	/// "takephotoSuccess".
	/// </summary>
	private static Dictionary<string, string> enUS = new Dictionary<string, string> {
		{ "Cancel", "Cancel" },
		{ "Canceled", "Canceled" },
		{ "Close", "Close" },
		{ "Delete", "Delete" },
		{ "DeleteMsg", "Delete the selected files?" },
		{ "Deleted", "Deleted" },
		{ "Download", "Download" },
		{ "DownloadFinished", "Download finished" },
		{ "Edit", "Edit" },
		{ "Error", "Error" },
		{ "Exporting", "Exporting..." },
		{ "FetchingSDCardFiles", "Fetching the SD card's files..." },
		{ "Finished", "Finished" },
		{ "OFF", "OFF" },
		{ "ON", "ON" },
		{ "ResetSuc", "Reset done" },
		{ "SDCSuc", "Photo saved on the SD card" },
		{ "SDCardDownloadMsg", "This video is on the SD card. Download it to play it?" },
		{ "SDCardError", "SD card error" },
		{ "SDCardOffline", "SD card offline" },
		{ "SDCardOnline", "SD card online" },
		{ "SDCardStartRecord", "Recording on the SD card" },
		{ "SDCardStopRecord", "SD card recording stopped" },
		{ "SDNotOnline", "The SD card is not online" },
		{ "StartRecord", "Recording started" },
		{ "StopRecord", "Recording stopped" },
		{ "UnknownDevice", "Unknown device" },
		{ "Version", "Version: " },
		{ "Waiting", "Please wait..." },
		{ "takephotoSuccess", "Photo saved" },
	};

	/// <summary>
	/// The collection initializer calls Add for each pair, so a duplicate key in any table throws
	/// while the class is first being initialized, which makes Instance unusable.
	/// </summary>
	private static Dictionary<string, string> zhCN = new Dictionary<string, string> {
		{ "Cancel", "取消" },
		{ "Canceled", "已取消" },
		{ "Close", "关闭" },
		{ "Delete", "删除" },
		{ "DeleteMsg", "确定删除所选文件吗？" },
		{ "Deleted", "已删除" },
		{ "Download", "下载" },
		{ "DownloadFinished", "下载完成" },
		{ "Edit", "编辑" },
		{ "Error", "错误" },
		{ "Exporting", "正在导出..." },
		{ "FetchingSDCardFiles", "正在获取SD卡文件..." },
		{ "Finished", "完成" },
		{ "OFF", "关" },
		{ "ON", "开" },
		{ "ResetSuc", "重置成功" },
		{ "SDCSuc", "照片已保存到SD卡" },
		{ "SDCardDownloadMsg", "该视频在SD卡中，是否下载后播放？" },
		{ "SDCardError", "SD卡错误" },
		{ "SDCardOffline", "SD卡不在线" },
		{ "SDCardOnline", "SD卡在线" },
		{ "SDCardStartRecord", "SD卡开始录像" },
		{ "SDCardStopRecord", "SD卡停止录像" },
		{ "SDNotOnline", "SD卡不在线" },
		{ "StartRecord", "开始录像" },
		{ "StopRecord", "停止录像" },
		{ "UnknownDevice", "未知设备" },
		{ "Version", "版本: " },
		{ "Waiting", "请稍候..." },
		{ "takephotoSuccess", "拍照成功" },
	};

	/// <summary>
	/// Values used as prefixes keep their trailing space: "Wersja: " followed by a version number
	/// reads "Wersja: 1.0".
	/// </summary>
	private static Dictionary<string, string> plPL = new Dictionary<string, string> {
		{ "Cancel", "Anuluj" },
		{ "Canceled", "Anulowano" },
		{ "Close", "Zamknij" },
		{ "Delete", "Usuń" },
		{ "DeleteMsg", "Usunąć wybrane pliki?" },
		{ "Deleted", "Usunięto" },
		{ "Download", "Pobierz" },
		{ "DownloadFinished", "Pobieranie zakończone" },
		{ "Edit", "Edytuj" },
		{ "Error", "Błąd" },
		{ "Exporting", "Eksportowanie..." },
		{ "FetchingSDCardFiles", "Pobieranie plików z karty SD..." },
		{ "Finished", "Zakończono" },
		{ "OFF", "WYŁ." },
		{ "ON", "WŁ." },
		{ "ResetSuc", "Zresetowano" },
		{ "SDCSuc", "Zdjęcie zapisane na karcie SD" },
		{ "SDCardDownloadMsg", "Ten film jest na karcie SD. Pobrać go, aby odtworzyć?" },
		{ "SDCardError", "Błąd karty SD" },
		{ "SDCardOffline", "Karta SD niedostępna" },
		{ "SDCardOnline", "Karta SD dostępna" },
		{ "SDCardStartRecord", "Nagrywanie na kartę SD" },
		{ "SDCardStopRecord", "Nagrywanie na kartę SD zatrzymane" },
		{ "SDNotOnline", "Karta SD jest niedostępna" },
		{ "StartRecord", "Nagrywanie rozpoczęte" },
		{ "StopRecord", "Nagrywanie zatrzymane" },
		{ "UnknownDevice", "Nieznane urządzenie" },
		{ "Version", "Wersja: " },
		{ "Waiting", "Proszę czekać..." },
		{ "takephotoSuccess", "Zdjęcie zapisane" },
	};

	/// <summary>
	/// Selected only when CurrentLocale is exactly "es-ES"; other Spanish codes get English texts.
	/// </summary>
	private static Dictionary<string, string> esES = new Dictionary<string, string> {
		{ "Cancel", "Cancelar" },
		{ "Canceled", "Cancelado" },
		{ "Close", "Cerrar" },
		{ "Delete", "Eliminar" },
		{ "DeleteMsg", "¿Eliminar los archivos seleccionados?" },
		{ "Deleted", "Eliminado" },
		{ "Download", "Descargar" },
		{ "DownloadFinished", "Descarga terminada" },
		{ "Edit", "Editar" },
		{ "Error", "Error" },
		{ "Exporting", "Exportando..." },
		{ "FetchingSDCardFiles", "Obteniendo los archivos de la tarjeta SD..." },
		{ "Finished", "Terminado" },
		{ "OFF", "NO" },
		{ "ON", "SÍ" },
		{ "ResetSuc", "Restablecido" },
		{ "SDCSuc", "Foto guardada en la tarjeta SD" },
		{ "SDCardDownloadMsg", "Este vídeo está en la tarjeta SD. ¿Descargarlo para reproducirlo?" },
		{ "SDCardError", "Error de la tarjeta SD" },
		{ "SDCardOffline", "Tarjeta SD desconectada" },
		{ "SDCardOnline", "Tarjeta SD conectada" },
		{ "SDCardStartRecord", "Grabando en la tarjeta SD" },
		{ "SDCardStopRecord", "Grabación en la tarjeta SD detenida" },
		{ "SDNotOnline", "La tarjeta SD no está conectada" },
		{ "StartRecord", "Grabación iniciada" },
		{ "StopRecord", "Grabación detenida" },
		{ "UnknownDevice", "Dispositivo desconocido" },
		{ "Version", "Versión: " },
		{ "Waiting", "Espere, por favor..." },
		{ "takephotoSuccess", "Foto guardada" },
	};

	/// <summary>
	/// The instance is created on first access; the static tables are built before it, when the
	/// class initializes.
	/// </summary>
	public static I18n Instance {
		get {
			if (instance == null) {
				instance = new I18n ();
			}
			return instance;
		}
	}

	public string s (string key)
	{
		// The nested conditionals pick one table. For example, "pl-PL" gives plPL and "zh-CN"
		// gives zhCN, while "en-GB" falls through every test to enUS, so s("Cancel") gives
		// "Cancel".
		Dictionary<string, string> table = CurrentLocale == ZH_CN ? zhCN : CurrentLocale == PLK ? plPL : CurrentLocale == ES ? esES : enUS;
		string text;
		// TryGetValue throws ArgumentNullException for a null key, so s(null) fails instead of
		// returning null.
		if (table.TryGetValue (key, out text)) {
			return text;
		}
		// An unknown key comes back as the text itself: s("Settings") returns "Settings" in every
		// locale.
		return key;
	}
}
