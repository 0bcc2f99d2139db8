/*
 * Drives a settings screen whose two toggle buttons flip flags on the shared FYDUIState singleton
 * and swap each button's sprite between OnSprite and OffSprite to match. Start fetches that
 * singleton, paints the initial sprites and wires the click listeners, so the handlers depend on
 * it having run. Resetting zeroes three seekbar values on the same singleton and spawns a HUD
 * message, while cancel and save slide SSIDContainer away by moving its RectTransform offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class WoolSettingController : MonoBehaviour
{
	public GameObject SSIDContainer;
	public GameObject hudPrefabs;

	public Button autoSaveParaButton;
    public Button rightHandModeButton;

	public Sprite OnSprite;
	public Sprite OffSprite;



	private string sizeMode;
	private string videoQuality;
	private int saveInPhone;
	private int channel;

  
    

    /// <summary>
    /// Assigned in Start; the listeners and OnResetParamtersClick dereference it, so they need
    /// Start to have run first.
    /// </summary>
    FYDUIState uiState;

    void Start()
    {
        sizeMode = PlayerPrefs.GetString("JL_SizeMode");
        saveInPhone = PlayerPrefs.GetInt("JL_SaveInPhone", 1);
        channel = PlayerPrefs.GetInt("JL_Channel", 0);
        bool  supportHD  = 1 == PlayerPrefs.GetInt("JL_SupportHD", 0)? true: false;

        uiState = FYDUIState.Instance;

        // Sprites come from the current state before any listener exists, so the screen opens
        // showing values set elsewhere.
        if (uiState.autoSaveParamters)
        {
            autoSaveParaButton.GetComponent<Image>().sprite = OnSprite;
        }
        else
        {
            autoSaveParaButton.GetComponent<Image>().sprite = OffSprite;
        }
        if (uiState.rightHandMode)
        {
           rightHandModeButton.GetComponent<Image>().sprite = OnSprite;
        }
        else
        {
            rightHandModeButton.GetComponent<Image>().sprite = OffSprite;
        }


// Each listener flips its flag first and then chooses the sprite from the new value, so pressing
// an off button shows OnSprite.
autoSaveParaButton.onClick.AddListener(delegate()
            {
                Debug.Log("autoSaveParaButton");

                uiState.autoSaveParamters = !uiState.autoSaveParamters;
                if (uiState.autoSaveParamters)
                {
                    autoSaveParaButton.GetComponent<Image>().sprite = OnSprite;
                }
                else
                {
                    autoSaveParaButton.GetComponent<Image>().sprite = OffSprite;
                }

            });

            rightHandModeButton.onClick.AddListener(delegate()
            {
               

                uiState.rightHandMode = !uiState.rightHandMode;
                if (uiState.rightHandMode)
                {
                    rightHandModeButton.GetComponent<Image>().sprite = OnSprite;

                }
                else
                {
                    rightHandModeButton.GetComponent<Image>().sprite = OffSprite;
                }

            });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Back()
    {
        LoadManager.Instance.Back(false);
    }

    /// <summary>
    /// Zeroing these on the shared state means any other reader of these fields sees the reset.
    /// </summary>
    public void OnResetParamtersClick()
    {
        uiState.AILSeekbarValue = 0;
        uiState.ELESeekbarValue = 0;
        uiState.RUDDSeekbarValue = 0;

        // Each press creates a new HUD instance, configured before Show and then given Hide(2.0f).
        GameObject hudObj = GameObject.Instantiate(hudPrefabs);
        hudObj.GetComponent<HUD>().message="Reset successful";

        hudObj.GetComponent<HUD>().type= HUD.Type.Success;
        hudObj.GetComponent<HUD>().Show();
        hudObj.GetComponent<HUD>().Hide(2.0f);
    }


    public void OnSSIDClick()
    {
        Debug.Log("OnSSIDClick");
    }

    public void OnsCancleClick()
    {
        // Cancel and save both only slide the container away; neither changes stored values.
        StartCoroutine(HideListContainer(0.2f));
    }

    public void OnSaveClick()
    {
        StartCoroutine(HideListContainer(0.2f));
    }

    public void ShowImageList()
    {
    }

    public void HideImageList()
    {
    }


    /// <summary>
    /// Lerp with t of 1.0 returns its target, so both offsets land on 0 in the first frame and the
    /// loop ends after one pass; nothing moves if offsetMin.x starts at 0 or less.
    /// </summary>
    IEnumerator ShowListContainer(float duration)
    {
        RectTransform rt = SSIDContainer.GetComponent<RectTransform>();
        Vector2 offsetMin = rt.offsetMin;
        Vector2 offsetMax = rt.offsetMax;
        float minX = offsetMin.x;
        float maxX = offsetMax.x;
        float used = 0.0f;
        while (offsetMin.x > 0)
        {
            used += Time.deltaTime;
            offsetMin.x = Mathf.Lerp(minX, 0, 1.0f);
            offsetMax.x = Mathf.Lerp(maxX, 0, 1.0f);

            Debug.Log("minx " + offsetMin.x);
            rt.offsetMax = offsetMax;
            rt.offsetMin = offsetMin;
            yield return null;
        }
    }

    /// <summary>
    /// Same pattern toward 1280: a minX of 0 becomes 1280 on the first pass and the loop exits.
    /// </summary>
    IEnumerator HideListContainer(float duration)
    {
        RectTransform rt = SSIDContainer.GetComponent<RectTransform>();
        Vector2 offsetMin = rt.offsetMin;
        Vector2 offsetMax = rt.offsetMax;
        float minX = offsetMin.x;
        float maxX = offsetMax.x;
        float used = 0.0f;
        while (offsetMin.x < 1280)
        {
            used += Time.deltaTime;
            offsetMin.x = Mathf.Lerp(minX, 1280, 1.0f);
            offsetMax.x = Mathf.Lerp(maxX, 1280, 1.0f);

            Debug.Log("minx " + offsetMin.x);
            rt.offsetMax = offsetMax;
            rt.offsetMin = offsetMin;
            yield return null;
        }
    }

}
