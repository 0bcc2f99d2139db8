/// <summary>
/// Holds the string codes exchanged with the device. CMD_ values name a command, and ARGS_ values
/// are the arguments sent with it or the replies read back; the AP mode address and ports are kept
/// here too. Codes are strings, so leading zeros as in "0001" are kept, and they fit the string id,
/// cmd and args parameters of JLBridge.SendCommand and RequestStatus. One ARGS string often stands
/// for different things under different commands, such as "0" for the first video size and also for
/// no 1080p support. A value therefore only has meaning next to its CMD code.
/// </summary>
public class JLCommon
{
    public static string CMD_ID_CUSTOM = "2";
    public static string CMD_CUSTOM_FLY = "2001";
    public static string CMD_CUSTOM_VERIFY = "2010";
    
    /// <summary>
    /// Control endpoint in AP mode. The video, real-time stream and thumbnail ports below follow
    /// the control port one by one.
    /// </summary>
    public static string AP_MODE_DEVICE_IP = "192.168.1.1";
    public static int AP_MODE_DEVICE_PORT = 2222;
    //AP模式下设备返回视频数据的端口号
    public static int AP_VIDEO_PORT = 2223;
    //AP模式下设备返回实施数据的端口号
    public static int AP_RT_STREAM_PORT = 2224;
    //AP模式下设备返回缩略图的端口号
    public static int AP_THUMBNAIL_PORT = 2225;
    
    /// <summary>
    /// The default id is a string, while the heartbeat id CTP_ID_ALIVE is an int. The heartbeat id
    /// has to be turned into a string before it can go through the string-typed bridge calls.
    /// </summary>
    public static string CTP_ID_DEFAULT = "1";

    //存活时间的心跳协议id
    public static int CTP_ID_ALIVE = 9999;
    /// <summary>
    /// Negative strings here and in several replies below, such as "-1" and "-2", are separate
    /// codes from the non-negative option values. Replies must be compared as exact strings.
    /// </summary>
    public static string CMD_NULL = "-404";
    public static string ARGS_NULL = "-403";
    public static string ARGS_CMD_NOT_REALIZE = "-3";
    //设备工作模式
    public static string CMD_DEVICE_MODE = "0001";
    //视频模式
    public static string ARGS_VIDEO_MODE = "0";
    //拍照模式
    public static string ARGS_PHOTO_MODE = "1";
    //图传模式
    public static string ARGS_PLAY_MODE = "2";
    
    //usb模式
    public static string ARGS_USB_MODE = "10";
    
    /// <summary>
    /// Failure reply for the device mode command, kept apart from the mode values "0", "1", "2" and
    /// "10".
    /// </summary>
    public static string ARGS_DEVICE_MODE_FAILURE = "-1";
    //设备复位
    public static string CMD_RESET_DEVICE = "0004";
    /// <summary>
    /// The request argument and the success reply share the value "1", so a reply of "1" matches
    /// both constants.
    /// </summary>
    public static string ARGS_RESET_DEVICE = "1";
    //设备复位成功
    public static string ARGS_RESET_DEVICE_SUCCESS = "1";
    //无线名称
    public static string CMD_AP_SSID = "0005";
    //无线密码
    public static string CMD_AP_PASSWORD = "0006";
    //无密码
    public static string ARGS_AP_PWD_NONE = "0";
    
    //路由器SSID
    public static string CMD_SP_SSID = "0007";
    //路由器密码
    public static string CMD_SP_PASSWORD = "0008";
    //无密码
    public static string ARGS_SP_PWD_NONE = "0";

    //TF卡满或者电池电量不足拍照
    public static string CMD_PHOTO_STATE = "0009";
    //卡没满拍照
    public static string ARGS_NO_TAKING_PHOTO = "0";
    /// <summary>
    /// Paired with "0" for the photo state command; these two values are the whole set defined for
    /// it.
    /// </summary>
    public static string ARGS_TAKING_PHOTO = "1";
    //TF卡格式化
    public static string CMD_FORMAT_SDCARD = "0010";
    /// <summary>
    /// As with reset, the request and the success reply are both "1".
    /// </summary>
    public static string ARGS_FORMAT_SDCARD = "1";
    public static string ARGS_FORMAT_SDCARD_SUCCESS = "1";

    //TF卡状态
    public static string CMD_SDCARD_STATE = "0011";
    /// <summary>
    /// Three card states, "-1", "0" and "1"; the error state is the only negative one.
    /// </summary>
    public static string ARGS_SDCARD_ERROR = "-1";
    public static string ARGS_SDCARD_OFFLINE = "0";
    public static string ARGS_SDCARD_ONLINE = "1";

    //电池电量
    public static string CMD_BATTERY_STATE = "0012";
    //无格
    public static string ARGS_BATTERY_NONE_GRID = "0";
    //一格
    public static string ARGS_BATTERY_ONE_GRID = "1";
    //二格
    public static string ARGS_BATTERY_TWO_GRID = "2";
    //三格
    public static string ARGS_BATTERY_THREE_GRID = "3";
    //充电中
    public static string ARGS_BATTERY_CHARGING = "4";

    //拍照
    public static string CMD_TAKE_PHOTO = "0013";
    /// <summary>
    /// A photo is requested with "1", but its success reply is "0". Start record does the opposite
    /// and reports success as "1", so success must be checked against the constant of the same
    /// command.
    /// </summary>
    public static string ARGS_TAKE_PHOTO = "1";
    public static string ARGS_TAKE_PHOTO_SUCCESS = "0";

    //开始录像
    public static string CMD_START_RECORD = "0014";
    public static string ARGS_START_RECORD = "1";
    public static string ARGS_START_RECORD_SUCCESS = "1";

    //停止录像
    public static string CMD_STOP_RECORD = "0015";
    /// <summary>
    /// Stop record follows the photo pattern instead: request "1", success "0".
    /// </summary>
    public static string ARGS_STOP_RECORD = "1";
    public static string ARGS_STOP_RECORD_SUCCESS = "0";

    //定时拍照
    public static string CMD_TIMER_PICTURE = "1005";
    //定时拍照翻译控制码-关闭
    public static string ARGS_TIMER_PICTURE_OFF = "0";
    //定时拍照翻译控制码-3秒间隔
    public static string ARGS_TIMER_PICTURE_LEVEL_ONE = "1";
    //定时拍照翻译控制码-5秒间隔
    public static string ARGS_TIMER_PICTURE_LEVEL_TWO = "2";

    //删除录像设置
    public static string CMD_DELETE_FILE = "0018";
    /// <summary>
    /// Success is "0", while the delete request itself is "1".
    /// </summary>
    public static string ARGS_DELETE_FILE_SUCCESS = "0";
    //删除当前录像文件
    public static string ARGS_DELETE_FILE = "1";
    
    //删除所有录像设置
    public static string CMD_DELETE_ALL = "0019";
    //删除所有录像
    public static string ARGS_DELETE_ALL = "1";

    //录像分辨率0x2000
    public static string CMD_VIDEO_SIZE = "2000";
    //1280x720
    public static string ARGS_VIDEO_SIZE_LEVEL_ONE = "0";
    //1080P@30fps
    public static string ARGS_VIDEO_SIZE_LEVEL_TWO = "1";
    //2560x1440
    public static string ARGS_VIDEO_SIZE_LEVEL_THREE = "2";
    //2560x1440(12fps)
    public static string ARGS_VIDEO_SIZE_LEVEL_FOUR = "3";
    //3840x2160
    public static string ARGS_VIDEO_SIZE_LEVEL_FIVE = "4";
    //不支持1080p
    public static string ARGS_VIDEO_SIZE_NOT_SUPPORT_1080P = "0";
    //支持1080p录像参数
    public static string ARGS_VIDEO_SIZE_SUPPORT_1080P = "1";

    //拍照分辨率0x1000
    public static string CMD_PHOTO_SIZE = "1000";
    //4032 X 3024
    public static string ARGS_PHOTO_SIZE_LEVEL_ONE = "0";
    //4000 X 3000
    public static string ARGS_PHOTO_SIZE_LEVEL_TWO = "1";
    //1920 X 1080
    public static string ARGS_PHOTO_SIZE_LEVEL_THREE = "2";

    //白平衡0x1003
    public static string CMD_WHITE_BALANCE = "1003";
    //自动
    public static string ARGS_WHITE_BALANCE_AUTO = "0";
    //阳光
    public static string ARGS_WHITE_BALANCE_SUNLIGHT = "1";
    //阴天
    public static string ARGS_WHITE_BALANCE_CLOUDY = "2";
    //钨丝灯
    public static string ARGS_WHITE_BALANCE_TUNGSTEN = "3";
    //荧光灯
    public static string ARGS_WHITE_BALANCE_FLUORESCENT = "4";

    //连拍0x1004
    public static string CMD_CONTINUOUS_SHOOTING = "1004";
    //不连拍
    public static string ARGS_CONTINUOUS_SHOOTING_OFF = "0";
    //三连拍
    public static string ARGS_CONTINUOUS_SHOOTING_LEVEL_ONE = "1";
    //五连拍
    public static string ARGS_CONTINUOUS_SHOOTING_LEVEL_TWO = "2";
    //7连拍
    public static string ARGS_CONTINUOUS_SHOOTING_LEVEL_THREE = "3";

    //图像质量0x0024
    public static string CMD_VIDEO_PICTURE_QUALITY = "0024";
    //优
    public static string ARGS_QUALITY_SUPERB = "0";
    //良
    public static string ARGS_QUALITY_GOOD = "1";
    //中
    public static string ARGS_QUALITY_GENERAL = "2";

    //测光0x0025
    public static string CMD_METERING = "0025";
    //矩阵测光
    public static string ARGS_METERING_OFF = "0";
    //中央区域测光
    public static string ARGS_METERING_ON = "1";

    //获取设备UUID
    public static string CMD_DEVICE_UUID = "0026";
    /// <summary>
    /// UUID replies mark success with "0".
    /// </summary>
    public static string ARGS_DEVICE_UUID_SUCCESS = "0";

    //返回当前录像状态0x0027
    public static string CMD_GET_RECORDING_STATUS = "0027";
    //未录像
    public static string ARGS_NO_RECORDING = "0";
    //录像中
    public static string ARGS_IN_RECORDING = "1";

    //返回当前定时拍照状态0x0028
    public static string CMD_TIMER_PICTURE_STATUS = "0028";

    //请求连接设备
    public static string CMD_APP_REQUEST_CONNECTION = "0029";
    /// <summary>
    /// Sent with the connection request. The accept reply uses the same "0", while "-1" and "-2"
    /// report the device states named below.
    /// </summary>
    public static string ARGS_APP_OPERATING_SYSTEM = "0";
    //设备已经拍照
    public static string ARGS_DEVICE_HAS_TAKEN = "-1";
    //设备处于usb模式
    public static string ARGS_DEVICE_IN_USB_MODE = "-2";
    //接受APP请求设备请求
    public static string ARGS_ACCEPT_CONNECTION = "0";

    //关闭WIFI关机 0x0030
    public static string CMD_DEVICE_WIFI_DISABLED = "0030";
    //进入浏览模式0x0031
    public static string CMD_ENTER_BROWSING_MODE = "0031";
    /// <summary>
    /// Entering and leaving browsing mode both send "1"; only the command code tells them apart.
    /// </summary>
    public static string ARGS_ENTER_BROWSING_MODE = "1";
    //退出浏览模式
    public static string CMD_EXIT_BROWSING_MODE = "0032";
    public static string ARGS_EXIT_BROWSING_MODE = "1";

    //固件升级设置0x0033
    public static string CMD_FIRMWARE_UPGRADE = "0033";
    /// <summary>
    /// Firmware upgrade, WiFi disable, restart and shutdown all send "1" and read "0" as success.
    /// </summary>
    public static string ARGS_FIRMWARE_UPGRADE = "1";
    public static string ARGS_FIRMWARE_UPGRADE_SUCCESS = "0";

    //关闭设备WIFI设置0x0034
    public static string CMD_DISABLE_DEVICE_WIFI = "0034";
    public static string ARGS_DISABLE_DEVICE_WIFI = "1";
    public static string ARGS_DISABLE_DEVICE_WIFI_SUCCESS = "0";

    //重启设备0x0035
    public static string CMD_RESTART_DEVICE = "0035";
    public static string ARGS_RESTART_DEVICE = "1";
    public static string ARGS_RESTART_DEVICE_SUCCESS = "0";

    //关闭设备0x0036
    public static string CMD_SHUTDOWN_DEVICE = "0036";
    /// <summary>
    /// Same request and success values as restart, under a different command code.
    /// </summary>
    public static string ARGS_SHUTDOWN_DEVICE = "1";
    public static string ARGS_SHUTDOWN_DEVICE_SUCCESS = "0";

    //设备语言设置0x0037
    public static string CMD_DEVICE_LANGUAGE = "0037";
    //设置为简体中文
    public static string ARGS_LANG_ZH_CN = "0";
    //设置为繁体中文
    public static string ARGS_LANG_ZH_TW = "1";
    //设置为英语
    public static string ARGS_LANG_EN_US = "2";
    //设置为德语
    public static string ARGS_LANG_DE_DE = "3";
    //设置为日语
    public static string ARGS_LANG_JA_JP = "4";

    //自定义设备SSID名称前缀0x0039
    public static string CMD_DEVICE_SSID_PREFIX = "0039";

    //设备时间设置0x0040
    public static string CMD_DEVICE_DATE = "0040";

    //获取所有视频描述名称0x0041
    public static string CMD_ALL_VIDEO_DESC_NAME = "0041";
    //成功
    public static string ARGS_ALL_VIDEO_DESC_NAME_SUCCESS = "0";
    //失败
    public static string ARGS_ALL_VIDEO_DESC_NAME_FAIL = "-1";

    //获取视频缩略图0x0042
    public static string CMD_GET_VIDEO_THUMBNAIL = "0042";
    //成功
    public static string ARGS_GET_VIDEO_THUMBNAIL_SUCCESS = "0";
    //失败
    public static string ARGS_GET_VIDEO_THUMBNAIL_FAIL = "-1";

    //APP端视频开始回放0x0043
    public static string CMD_VIDEO_START_PLAYBACK = "0043";
    //播放控制码
    public static string ARGS_VIDEO_START_PLAYBACK = "0";
    //下载控制码
    public static string ARGS_VIDEO_START_DOWNLOAD = "1";
    //开始回放成功
    public static string ARGS_VIDEO_START_PLAYBACK_SUCCESS = "0";

    //APP端视频停止0x0046
    public static string CMD_VIDEO_STOP = "0046";
    /// <summary>
    /// Video stop uses the same pair: "1" as the request and "0" as success.
    /// </summary>
    public static string ARGS_VIDEO_STOP = "1";
    public static string ARGS_VIDEO_STOP_SUCCESS = "0";

    //RT图传数据流控制0x0050
    public static string CMD_RT_STREAM_OPEN = "0050";
    /// <summary>
    /// Opening the stream succeeds with "0", and the quality arguments are "1", "5" and "9", with
    /// hex forms given in the comments beside them. Under this command "0" also stands for a closed
    /// stream, for VGA and for no 720p support, depending on which reply field is read.
    /// </summary>
    public static string ARGS_RT_STREAM_OPEN_SUCCESS = "0";
    //流畅0x01
    public static string ARGS_RT_STREAM_OPEN_FLUENCY = "1";
    //SD0x05
    public static string ARGS_RT_STREAM_OPEN_SD = "5";
    //HD0x09
    public static string ARGS_RT_STREAM_OPEN_HD = "9";
    //图传数据流开启
    public static string ARGS_RT_STREAM_OPENED = "1";
    //RT实时图传数据流关闭
    public static string ARGS_RT_STREAM_CLOSED = "0";
    //VAG分辨率
    public static string ARGS_RT_STREAM_VGA = "0";
    //720P分辨率
    public static string ARGS_RT_STREAM_720P = "1";
    //镜头不支持720P
    public static string ARGS_NO_SUPPORT_720P = "0";

    //RT图传数据流关闭0x0051
    public static string CMD_RT_STREAM_CLOSE = "0051";
    /// <summary>
    /// Closing takes "1" and reports success as "0", like the other stop-style commands.
    /// </summary>
    public static string ARGS_RT_STREAM_CLOSE = "1";
    public static string ARGS_RT_STREAM_CLOSE_SUCCESS = "0";

    //拍摄快照0x0052
    public static string CMD_SNAPSHOT = "0052";

    //关闭或打开RT图传声音0x0054
    public static string CMD_CONTROL_RTS_VOICE = "0054";
    //关闭RT图传声音
    public static string ARGS_CLOSE_RTS_VOICE = "0";
    //打开RT图传声音
    public static string ARGS_OPEN_RTS_VOICE = "1";
    //控制RT图传声音成功
    public static string ARGS_CONTROL_RTS_VOICE_SUCCESS = "0";
    //关闭RT图传声音
    public static string ARGS_CLOSE_RTS_VOICE_STATE = "0";
    //打开RT图传声音
    public static string ARGS_OPEN_RTS_VOICE_STATE = "1";

    //数字变焦0x0056
    public static string CMD_DIGITAL_ZOOM = "0056";
    //窄焦距
    public static string ARGS_NARROW_FOCAL_LENGTH = "0";
    //变焦距
    public static string ARGS_ZOOM_FOCAL_LENGTH = "1";

    //环境亮度0x0057
    public static string CMD_ENV_LIGHT_LEVEL = "0057";

    //视频回放倍速0x0058
    public static string CMD_PLAYBACK_SPEED = "0058";
    //x1倍速0x0A
    public static string ARGS_PLAYBACK_SPEED_X1 = "0";
    //x2倍速0x0B
    public static string ARGS_PLAYBACK_SPEED_X2 = "1";
    //x4倍速0x09
    public static string ARGS_PLAYBACK_SPEED_X4 = "2";
    //x8倍速0x0D
    public static string ARGS_PLAYBACK_SPEED_X8 = "3";
    //x16倍速0x0C
    public static string ARGS_PLAYBACK_SPEED_X16 = "4";
    //x32倍速0x05
    public static string ARGS_PLAYBACK_SPEED_X32 = "5";
    //x64倍速0x0E
    public static string ARGS_PLAYBACK_SPEED_X64 = "6";

    //视频录像剩余时间0x0059
    public static string CMD_VIDEO_REMAINING_TIME = "0059";

    //视频录像剩余张数0x0060
    public static string CMD_PHOTO_REMAINING_NUMBER = "0060";
}
