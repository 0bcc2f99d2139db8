/*
 * Base for device controller screens: it stores the Inspector references the screens wire up and
 * the shared pause, VR and drawing flags, and declares each button action as a virtual method for
 * subclasses to override, which by default only logs or does nothing. On destruction it detaches
 * the stored listeners from the remote device singleton.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProtocolController : MonoBehaviour {

    public Button recordButton;
    public Button showHideButton;
    public Button landButton;
    public Button turnOutButton;
    public Button takeOffButton;
    public Button stopButton;

    public Button revButton;
    public Button vrButton;
    public Button noHeadButton;
    public Button gyroscopeButton;
    public Button speedButton;
    public Button gravityButton;
    public Button staticHeightButton;

    /// <summary>
    /// Each seekbar steps its value between -maxValue and maxValue on clicks and reports the new
    /// value through onValueChanged.
    /// </summary>
    public Seekbar AILSeekbar;
    public Seekbar ELESeekbar;
    public Seekbar RUDDSeekbar;

    public Button sizeModeButton;
    public Button voiceButton;
    public Button drawingButton;
    public Text speechText;

    public Button returnButton;

    public GameObject gasJoystickGroup;
    public GameObject dirJoystickGroup;

    /// <summary>
    /// Open/close sprite pairs for two-state buttons: a handler swaps the pressed button's Image to
    /// the sprite for the new state, as the preview toggle does with the first pair.
    /// </summary>
    public Sprite openPreviewSprite;
    public Sprite closePreviewSprite;

    public Sprite openStaticHeightSprite;
    public Sprite closeStaticHeightSprite;

    public Sprite openGravitySprite;
    public Sprite closeGravitySprite;

    public Sprite openTurnOut;
    public Sprite closeTurnOut;

    public Sprite openNoHeadSprite;
    public Sprite closeNoHeadSprite;

    public Sprite openGyroscopeSprite;
    public Sprite closeGyroscopeSprite;

    public Sprite openDrawingSprite;
    public Sprite closeDrawingSprite;

    public Sprite openSpeechSprite;
    public Sprite closeSpeechSprite;

    public Sprite openOneKeyReturnSprite;
    public Sprite closeOneKeyReturnSprite;

    public UILineRenderer uiLineRenderer;

    public Image littleDrone;
    /// <summary>
    /// Read by a subclass's fixed-step sender, which posts no control packet while this is true.
    /// </summary>
    public bool pause = false;

    public bool vrMode = false;

    public bool drawingMode = false;

    public CustomDataClient dataClient = null;

    // What a JieLi controller adds to the device, which outlives its screen; OnDestroy removes them.
    protected UnityAction takePhotoListener, connectListener;
    protected UnityAction<string> errorListener, reconnectListener;
    protected UnityAction<JLMessage> receiveListener;
    protected UnityAction<bool> verifyListener;

    /// <summary>
    /// Subclass overrides must call this base, or their listeners stay attached; removal is skipped
    /// when GetInstance returns null.
    /// </summary>
    protected virtual void OnDestroy()
    {
        JLRemoteDevice remoteDevice = JLRemoteDevice.GetInstance();
        if (remoteDevice != null)
        {
            remoteDevice.onTakePhoto.RemoveListener(takePhotoListener);
            remoteDevice.onConnect.RemoveListener(connectListener);
            remoteDevice.onError.RemoveListener(errorListener);
            remoteDevice.onReceive.RemoveListener(receiveListener);
            remoteDevice.onVerifyDevcie.RemoveListener(verifyListener);
            remoteDevice.onError.RemoveListener(reconnectListener);
        }
    }

    /// <summary>
    /// These defaults only log their name, so a button whose action a subclass leaves unoverridden
    /// still shows up in the log, and overrides that call the base keep that line.
    /// </summary>
    public virtual void OnPhotoClick(Button button)
    {
        Debug.Log("OnPhotoClick");
    }

    public virtual void OnRecordClick(Button button)
    {
        Debug.Log("OnRecordClick");
    }

    public virtual void OnPreviewClick(Button button)
    {
        Debug.Log("OnPreviewClick");
    }

    public virtual void TakeOff()
    {
        Debug.Log("TakeOff");
    }

    public virtual void Land()
    {
        Debug.Log("Land");
    }

    public virtual void TurnOut()
    {
        Debug.Log("TurnOut");
    }

    public virtual void Stop()
    {
        Debug.Log("Stop");
    }

    public virtual void OnStaticHeightClick(Button button)
    {
        Debug.Log("OnStaticHeightClick");
    }

    public virtual void OnGravityClick(Button button)
    {
        Debug.Log("OnGravityClick");
    }

    /// <summary>
    /// Empty defaults: these buttons do nothing unless a subclass overrides the method.
    /// </summary>
    public virtual void OnRevButtonClick(Button button){

    }

    public virtual void OnVRButtonClick(Button button){

    }

    public virtual void OnNoHeadButtonClick(Button button){
                
    }

    public virtual void OnGyroscopeButtonClick(Button button){

    }

    public virtual void OnSpeedButtonClick(Button button){

    }

    public virtual void OnSizeModeButtonClick(Button button){

    }

    public virtual void OnDrawingModeButtonClick(Button button){

    }

    public virtual void OnVoiceButtonClick(Button button){

    }

    /// <summary>
    /// Logs only; the return action itself has to come from an override.
    /// </summary>
    public virtual void OnReturnBackButtonClick(Button button){
        Debug.Log("One key return");
    }

    /// <summary>
    /// Receives whether the control area is now hidden; the default just logs that flag.
    /// </summary>
    public virtual void OnControlWrapperHide(bool isHide)
    {
        Debug.Log("控制区域发送变化 hide " + isHide);
    }
}
