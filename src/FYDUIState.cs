/*
 * Holds the app's UI settings in one lazily created shared instance. Most toggles and the three
 * stick positions read and write PlayerPrefs on every access, storing booleans as 1 or 0 under the
 * PREF_ keys. noHeadMode, gravityMode, oneKeyReturn, enableGyroscope and vrMode are plain fields
 * and are not saved. speedIndex is loaded once when the instance is created and is written back
 * only by Save.
 */
using UnityEngine;

public class FYDUIState
{
    private static FYDUIState instance;

    #region 从MonoBehv 移入的固定配置的项目

    public static string PREF_SPEED_INDEX = "jl_pref_speed_index";
    public static string PREF_RIGHT_HAND_MODE = "jl_pref_right_hand_mode";
    public static string PREF_ELE_SEEKBAR_VALUE = "jl_pref_ele_seekbar_value";
    public static string PREF_AIL_SEEKBAR_VALUE = "jl_pref_ail_seekbar_value";
    public static string PREF_RUDD_SEEKBAR_VALUE = "jl_pref_rudd_seekbar_value";
    public static string PREF_AUTO_SAVE_PARAMETERS = "jl_pref_auto_save_paramters";
    public static string PREF_STATIC_HEIGHT_MODE = "jl_pref_static_height_mode";
    public static string PREF_LANGUAGE_IS_CN = "jl_pref_language_is_CN";
    public static string PREF_LANGUAGE_IS_PLK = "jl_pref_language_is_plk";


    /// <summary>
    /// <para>定高功能索引 0：关闭     1：打开</para>
    /// </summary>
    public bool staticHeightMode
    {
        get
        {
            // An unset key gives 0, so the mode starts off. Any stored value other than 1 also
            // reads as off.
            return PlayerPrefs.GetInt(PREF_STATIC_HEIGHT_MODE, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(PREF_STATIC_HEIGHT_MODE, value ? 1 : 0);
        }
    }
    /// <summary>
    /// <para>无头模式</para>
    /// </summary>
    public bool noHeadMode;
    /// <summary>
    /// <para>重力模式索引 0：关闭     1：打开</para>
    /// </summary>
    public bool gravityMode;
    /// <summary>
    /// <para>一键返航索引 0：关闭     1：打开</para>
    /// </summary>
    public bool oneKeyReturn;

    /// <summary>
    /// <para>右手模式索引 0：关闭     1：打开</para>
    /// </summary>
    public bool rightHandMode
    {
        get
        {
            return PlayerPrefs.GetInt(PREF_RIGHT_HAND_MODE, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(PREF_RIGHT_HAND_MODE, value ? 1 : 0);
        }
    }

    /// <summary>
    /// <para>Gyroscope陀螺仪 0：关闭     1：打开</para>
    /// </summary>
    public bool enableGyroscope;

    /// <summary>
    /// <para>true : 默认语言中文     false : language en</para>
    /// </summary>
    public bool iszh_cn
    {
        get
        {
            // The default is 1, so Chinese is assumed until the setter stores false.
            return PlayerPrefs.GetInt(PREF_LANGUAGE_IS_CN, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(PREF_LANGUAGE_IS_CN, value ? 1 : 0);
        }
    }
    public bool isPLK
    {
        get
        {
            // This also defaults to 1, so it reads true until it is explicitly set to false.
            return PlayerPrefs.GetInt(PREF_LANGUAGE_IS_PLK, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(PREF_LANGUAGE_IS_PLK, value ? 1 : 0);
        }
    }
    /// <summary>
    /// <para>vr模式</para>
    /// </summary>
    public bool vrMode;



    /// <summary>
    /// <para>用于设置自动保存参数</para>
    /// </summary>
    public bool autoSaveParamters
    {
        get
        {
            // The default is 1, so automatic saving is on until it is turned off.
            return PlayerPrefs.GetInt(PREF_AUTO_SAVE_PARAMETERS, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(PREF_AUTO_SAVE_PARAMETERS, value ? 1 : 0);
        }
    }

    /// <summary>
    /// <para>记住控制杆 升降滚轴上次的位置</para>
    /// </summary>
    public int ELESeekbarValue
    {
        get
        {
            // The default is 0 when nothing has been stored. The setter stores any int as given,
            // with no range check.
            return PlayerPrefs.GetInt(PREF_ELE_SEEKBAR_VALUE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(PREF_ELE_SEEKBAR_VALUE, value);
        }
    }

    /// <summary>
    /// <para>记住控制杆 副翼滚轴上次的位置</para>
    /// </summary>
    public int AILSeekbarValue
    {
        get
        {
            return PlayerPrefs.GetInt(PREF_AIL_SEEKBAR_VALUE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(PREF_AIL_SEEKBAR_VALUE, value);
        }
    }

    /// <summary>
    /// <para>记住控制杆 方向滚轴上次的位置</para>
    /// </summary>
    public int RUDDSeekbarValue
    {
        get
        {
            return PlayerPrefs.GetInt(PREF_RUDD_SEEKBAR_VALUE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(PREF_RUDD_SEEKBAR_VALUE, value);
        }
    }
    #endregion

    void init()
    {
        //这些不参与保存的项目在此设置默认值
        speedIndex = PlayerPrefs.GetInt(PREF_SPEED_INDEX, 2);
    }

    public static FYDUIState Instance
    {
        get
        {
            // The instance is created on first access. init runs before the instance is returned,
            // so callers always see speedIndex already loaded.
            if (instance == null)
            {
                instance = new FYDUIState();
                instance.init();
            }
            return instance;
        }
    }

    public void Save()
    {
        // Only speedIndex needs writing here, because the other stored properties write through in
        // their setters. There is no PlayerPrefs.Save call, so when the values reach disk depends
        // on Unity.
        PlayerPrefs.SetInt(PREF_SPEED_INDEX, speedIndex);
    }

    /// <summary>
    /// <para>飞行速度档位</para>
    /// </summary>
    public int speedIndex;

}
