/*
 * Builds the settings screen by restoring saved choices and then saving each change straight away.
 * Start reads the video format, quality, save location, channel and voice flag from PlayerPrefs,
 * and the hand mode, language and joystick-save flag from FYDUIState. It sets every control to
 * match, then attaches the listeners. Because each control is set before its listener is added,
 * restoring a value never writes it back. Each handler persists its own control, to PlayerPrefs,
 * FYDUIState, App or the JLBridge buffer size.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Controller for the settings scene; the toggles and switches are assigned in the Inspector and
/// wired up in Start.
/// </summary>
public class BYSettingController : MonoBehaviour
{
    public Toggle toggle720;
    public Toggle toggleVGA;
    public Toggle toggleFluency;
    public Toggle toggleSD;
    public Toggle toggleHD;
    public Toggle togglePhone;
    public Toggle toggleTF;
    public Switch autoSaveParametersSwitch;
    public Dropdown channelDropdown;
    public Switch rtsVoiceSwitch;

    public Switch rightHandModeSwitch;

    public Button resetParameters;

    public GameObject hudPrefabs;

    public Switch debugMode;

    public Switch dontLossData;

    public Switch languageChange;

    /// <summary>
    /// Holds the last chosen format constant and mirrors the "JL_SizeMode" preference.
    /// </summary>
    private string sizeMode; //支持720P和VGA格式

    private string videoQuality; //支持流畅、普清、高清

    /// <summary>
    /// 1 means phone and 0 means TF card; this mirrors "JL_SaveInPhone".
    /// </summary>
    private int saveInPhone; //支持保存在手机和TF卡

    private int channel;

    private FYDUIState uiState;
    
    void Start()
    {
        sizeMode = PlayerPrefs.GetString("JL_SizeMode");
        videoQuality = PlayerPrefs.GetString("JL_VideoQuality");
        // When nothing has been saved yet, the phone location (1) is the default.
        saveInPhone = PlayerPrefs.GetInt("JL_SaveInPhone", 1);
        channel = PlayerPrefs.GetInt("JL_Channel", 0);
		bool isSupportHD = PlayerPrefs.GetInt("JL_SupportHD", 0) == 1;

        //如果不是专用遥控器则不展示有关手机的设置
        if (!App.isVALLATRODevice)
        {
            // The parent of each control is hidden, so the whole row disappears and not just the
            // toggle.
            togglePhone.gameObject.transform.parent.gameObject.SetActive(false);
            channelDropdown.transform.parent.gameObject.SetActive(false);
        }

        if (!isSupportHD)
        {
            // The toggle is only hidden here; it can still be switched on by the fallback below.
            toggle720.gameObject.SetActive(false);
        }

        // Any saved value other than the VGA constant selects 720, including when nothing was
        // saved.
        if (sizeMode.Equals(JLCommon.ARGS_RT_STREAM_VGA))
        {
            toggleVGA.isOn = true;
        }
        else
        {
            toggle720.isOn = true;
        }

        // Quality falls back to HD when the saved value matches neither fluency nor SD.
        if (videoQuality.Equals(JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY))
        {
            toggleFluency.isOn = true;
        }
        else if (videoQuality.Equals(JLCommon.ARGS_RT_STREAM_OPEN_SD))
        {
            toggleSD.isOn = true;
        }
        else 
        {
            toggleHD.isOn = true;
        }

        if (saveInPhone == 1)
        {
            togglePhone.isOn = true;
        }
        else
        {
            toggleTF.isOn = true;
        }

        channelDropdown.value = channel;

        toggle720.onValueChanged.AddListener(OnFormatToggleChanged);
        toggleVGA.onValueChanged.AddListener(OnFormatToggleChanged);
        toggleFluency.onValueChanged.AddListener(OnQualityToggleChanged);
        toggleSD.onValueChanged.AddListener(OnQualityToggleChanged);
        toggleHD.onValueChanged.AddListener(OnQualityToggleChanged);
        togglePhone.onValueChanged.AddListener(OnSaveLocationChanged);
        toggleTF.onValueChanged.AddListener(OnSaveLocationChanged);
        // Reads channelDropdown.value instead of the argument; both hold the same index.
        channelDropdown.onValueChanged.AddListener((int value) => {
            channel = channelDropdown.value;
            PlayerPrefs.SetInt("JL_Channel", channel);
        });

        if (PlayerPrefs.GetInt("JL_RTSVoiceOpened", 0) == 1)
        {
            rtsVoiceSwitch.isOn = true;
        }
        else
        {
            rtsVoiceSwitch.isOn = false;
        }

        rtsVoiceSwitch.UpdatePosition();
        rtsVoiceSwitch.onValueChanged.AddListener(OnRTSVoiceValueChanged);

        uiState = FYDUIState.Instance;
        rightHandModeSwitch.isOn = uiState.rightHandMode;
        rightHandModeSwitch.UpdatePosition();
        // Writes straight into the shared FYDUIState; nothing is saved to PlayerPrefs here.
        rightHandModeSwitch.onValueChanged.AddListener((bool isOn) => {
            uiState.rightHandMode = isOn;
        });

       //重置参数
       resetParameters.onClick.AddListener(()=> {
            uiState.AILSeekbarValue = 0;
            uiState.ELESeekbarValue = 0;
            uiState.RUDDSeekbarValue = 0;
            GameObject obj = Instantiate(hudPrefabs);
            obj.GetComponent<HUD>().message = I18n.Instance.s("ResetSuc");
            obj.GetComponent<HUD>().type = HUD.Type.Success;
            obj.GetComponent<HUD>().Show();
            obj.GetComponent<HUD>().Hide(2f);
       });

        //中英文切换
        languageChange.isOn = uiState.iszh_cn;
        languageChange.UpdatePosition();
        // On selects ZH_CN and off selects EN_US. The scene is then reloaded, so Start runs again
        // and fills the controls from the updated state.
        languageChange.onValueChanged.AddListener((bool isOn) => {
            uiState.iszh_cn = isOn;
            if (uiState.iszh_cn)
            {
                I18n.Instance.CurrentLocale = I18n.ZH_CN;

            }
            else
            {
                I18n.Instance.CurrentLocale = I18n.EN_US;
            }
            Application.LoadLevel("BYSettings");
        });

        //保存上次控制杆数据
        autoSaveParametersSwitch.isOn = uiState.autoSaveParamters;
        autoSaveParametersSwitch.UpdatePosition();
        // Turning this off also clears the stored seekbar values, just as the reset button does.
        autoSaveParametersSwitch.onValueChanged.AddListener((bool isOn) => {
            uiState.autoSaveParamters = isOn;
            if (!uiState.autoSaveParamters)
            {
                uiState.AILSeekbarValue = 0;
                uiState.ELESeekbarValue = 0;
                uiState.RUDDSeekbarValue = 0;
            }
        });

        //调试模式
        debugMode.isOn = App.showDebugView;
        debugMode.UpdatePosition();
        debugMode.onValueChanged.AddListener((bool isOn) => {
            App.showDebugView = isOn;
        });

        // Only a buffer size of exactly 2 shows the switch as off. Switching on sets 50 and
        // switching off sets 2, so a round trip restores the same reading.
        dontLossData.isOn = JLBridge.GetBufferSize() == 2 ? false : true;
        dontLossData.UpdatePosition();
        dontLossData.onValueChanged.AddListener((bool isOn) => {
            if (isOn)
            {
                //默认
                JLBridge.SetBufferSize(50);
            }
            else
            {
                //帧过滤
                JLBridge.SetBufferSize(2);
            }
        });
    }

    void Update()
    {   
    }

    /// <summary>
    /// Waits 0.1 seconds before loading the scene.
    /// </summary>
    IEnumerator ReStart()
    {
        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel("BYSetting");
    }

	public void Back()
	{
		// Leaves the screen through LoadManager, passing false.
		LoadManager.Instance.Back(false);
	}


    /// <summary>
    /// Shared by both format toggles. It ignores isOn and checks VGA first, then 720. If neither is
    /// on, the previous sizeMode is saved again unchanged.
    /// </summary>
    public void OnFormatToggleChanged(bool isOn)
    {
        if (toggleVGA.isOn)
        {
            sizeMode = JLCommon.ARGS_RT_STREAM_VGA;
            Debug.Log("选择VGA");
        }
        else if (toggle720.isOn)
        {
            sizeMode = JLCommon.ARGS_RT_STREAM_720P;
            Debug.Log("选择HD");

        }
        PlayerPrefs.SetString("JL_SizeMode", sizeMode);
    }

    /// <summary>
    /// Shared by all three quality toggles. It picks the first one that is on, in the order
    /// fluency, SD, HD, and keeps the previous value if none is on.
    /// </summary>
    public void OnQualityToggleChanged(bool isOn)
    {
        if (toggleFluency.isOn)
        {
            videoQuality = JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY;
            Debug.Log("选择流畅");
        }
        else if (toggleSD.isOn)
        {
            videoQuality = JLCommon.ARGS_RT_STREAM_OPEN_SD;
            Debug.Log("选择普清");
        }
        else if (toggleHD.isOn)
        {
            videoQuality = JLCommon.ARGS_RT_STREAM_OPEN_HD;
            Debug.Log("选择高清");
        }
        PlayerPrefs.SetString("JL_VideoQuality", videoQuality);
    }

    public void OnRTSVoiceValueChanged(bool isOn)
    {
        // Stored as 1 or 0, to match the "== 1" check in Start.
        PlayerPrefs.SetInt("JL_RTSVoiceOpened", isOn ?  1 : 0);
    }

    /// <summary>
    /// Works the same way as the format handler: phone is checked before TF, and if neither is on,
    /// saveInPhone is saved unchanged.
    /// </summary>
    public void OnSaveLocationChanged(bool isOn)
    {
        if (togglePhone.isOn)
        {
            saveInPhone = 1;
        }
        else if (toggleTF.isOn)
        {
            saveInPhone = 0;
        }
        PlayerPrefs.SetInt("JL_SaveInPhone", saveInPhone);
    }
}
