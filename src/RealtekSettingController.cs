/*
 * Drives the Realtek camera's settings screen (RealtekSettings). Start shows the camera's status,
 * stream profile (also on the format toggles and the two lists) and soft-AP name; the toggles,
 * drop-downs and buttons set the resolution, frame rate and bit rate, save a new soft-AP name and
 * password, and send the firmware update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class RealtekSettingController : MonoBehaviour
{
    public GameObject realtekDeviceObj;

    public Toggle toggle720;
    public Toggle toggleVGA;
    public Dropdown frameRateDropdown;
    public Dropdown bitRateDropdown;

    public Text statusText;
    public Text profileText;
    public Text softApText;
    public Text updateText;

    public InputField ssidInput;
    public InputField passwordInput;

    /// <summary>
    /// A dropdown's selected entry index is used directly as an index into these arrays, so entry i
    /// stands for frameRates[i] frames per second and bitRates[i] bits per second.
    /// </summary>
    private long[] frameRates = new long[] { 30, 25, 20, 15 };
    private long[] bitRates = new long[] { 4096000, 2048000, 1024000, 512000 };

    private RealtekRemoteDevice remoteDevice;

    void Start()
    {
        // When no device object exists yet, the prefab is instantiated before the instance is read
        // again.
        if (RealtekRemoteDevice.GetInstance() == null)
        {
            Instantiate(realtekDeviceObj);
        }
        remoteDevice = RealtekRemoteDevice.GetInstance();

        remoteDevice.GetStatus((error, msg) => {
            statusText.text = string.IsNullOrEmpty(error) ? msg : error;
        });
        remoteDevice.GetSoftApInfo((error, msg) => {
            softApText.text = string.IsNullOrEmpty(error) ? msg : error;
        });
        ShowProfile();

        toggle720.onValueChanged.AddListener(OnFormatToggleChanged);
        toggleVGA.onValueChanged.AddListener(OnFormatToggleChanged);
        frameRateDropdown.onValueChanged.AddListener((int value) => {
            remoteDevice.SetFrameRate(frameRates[value], OnSet);
        });
        bitRateDropdown.onValueChanged.AddListener((int value) => {
            remoteDevice.SetBitRate(bitRates[value], OnSet);
        });
    }

    void ShowProfile()
    {
        // MiniJSON turns JSON integers into long, which is why fps and bitRate are unboxed as
        // long. For example, {"data":{"resolution":"1280x720","fps":25,"bitRate":2048000}} turns
        // toggle720 on and selects entry 1 in both dropdowns.
        remoteDevice.GetStreamProfile1((error, msg) => {
            profileText.text = string.IsNullOrEmpty(error) ? msg : error;
            if (string.IsNullOrEmpty(error))
            {
                Dictionary<string, object> profile = (Json.Deserialize(msg) as Dictionary<string, object>)["data"] as Dictionary<string, object>;
                (profile["resolution"].Equals("1280x720") ? toggle720 : toggleVGA).SetIsOnWithoutNotify(true);
                frameRateDropdown.SetValueWithoutNotify(System.Array.IndexOf(frameRates, (long)profile["fps"]));
                bitRateDropdown.SetValueWithoutNotify(System.Array.IndexOf(bitRates, (long)profile["bitRate"]));
            }
        });
    }

    void OnSet(string error, string msg)
    {
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(error);
        }
        // The profile is read again after every set, whether it succeeded or failed, so the
        // controls show what the camera actually holds.
        ShowProfile();
    }

    public void Back()
    {
        LoadManager.Instance.Back(false);
    }

    public void OnFormatToggleChanged(bool isOn)
    {
        // Both toggles call this method, and only a call with isOn true sends anything. The
        // resolution comes from toggle720's state, not from whichever toggle fired.
        if (isOn)
        {
            remoteDevice.SetResolution(toggle720.isOn ? "1280x720" : "640x480", OnSet);
        }
    }

    public void OnSoftApSaveClick()
    {
        Dictionary<string, object> info = new Dictionary<string, object>();
        info["ssid"] = ssidInput.text;
        info["password"] = passwordInput.text;
        remoteDevice.SetSoftApInfo(info, (error, msg) => {
            // On success the label shows the SSID that was typed, since the camera is not read
            // back.
            softApText.text = string.IsNullOrEmpty(error) ? ssidInput.text : error;
        });
    }

    public void OnUpdateClick()
    {
        remoteDevice.Burning((sent, total) => {
            // Multiplying before dividing keeps integer values from truncating to 0. For example,
            // 512 sent of 2048 gives "25%".
            updateText.text = (sent * 100 / total) + "%";
        }, (error, msg) => {
            updateText.text = string.IsNullOrEmpty(error) ? msg : error;
        });
    }

    public void OnCancelUpdateClick()
    {
        remoteDevice.CancelUpate();
    }
}
