/*
 * Strips the control screen down when App.isVALLATRONoControlDevice is set: on Start it
 * deactivates the ControlController overlay and its flight-setting, show/hide, More and simulator
 * buttons on the same object.
 */
using UnityEngine;

public class CustomizationController : MonoBehaviour
{
    private ControlController mainController;
    private void Start()
    {
        mainController = GetComponent<ControlController>();
        if (App.isVALLATRONoControlDevice)
        {
            NoControlLayout();
        }
    }

    private void NoControlLayout()
    {
        mainController.controlWrapper.gameObject.SetActive(false);
        mainController.speedButton.gameObject.SetActive(false);
        mainController.staticHeightButton.gameObject.SetActive(false);
        mainController.gravityButton.gameObject.SetActive(false);
        mainController.showHideButton.gameObject.SetActive(false);
        mainController.moreButton.gameObject.SetActive(false);
        mainController.simulatorButton.gameObject.SetActive(false);


    }
}
