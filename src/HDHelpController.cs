/*
 * Help screen whose one action returns to the previous scene through LoadManager.
 */
using UnityEngine;

public class HDHelpController : MonoBehaviour {

    public void OnBack()
    {
        LoadManager.instance.Back (false);
    }
}
