/*
 * Keeps one persistent scene loader and a stack of the scene names left behind, so callers can
 * move forward to a scene and later return with Back. Forward loads push the current scene's name
 * before loading. Back pops the most recent name and loads it without pushing, so repeated Back
 * calls walk the history down until it is empty. When a loading prefab is set, the load is handed
 * to that prefab's Loading component after it is placed over the Canvas.
 */
using System.Collections.Generic;
using UnityEngine;
public class LoadManager : MonoBehaviour
{
    static public LoadManager instance;
    public GameObject loadingPrefab;
    List<string> scenes = new List<string> ();
    /// <summary>
    /// Creates a new persistent GameObject with this component if none exists yet; that instance
    /// has no loadingPrefab, so its loads go straight to LoadLevelAsync.
    /// </summary>
    static public LoadManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gObj = new GameObject("LoadManager");
                instance = gObj.AddComponent<LoadManager>();
                DontDestroyOnLoad(gObj);
            }
            return instance;
        }
    }
    void Awake()
    {
        // Only the first instance claims the static slot and survives scene changes.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    public void LoadScene(string name)
    {
        scenes.Add (Application.loadedLevelName);
        if (loadingPrefab == null)
        {
            Application.LoadLevelAsync (name);
            return;
        }
        // Requires a GameObject named Canvas in the current scene; scale one with zero offsets
        // stretches the overlay to fill it.
        Transform parent = GameObject.Find ("Canvas").GetComponent<Transform> ();
        GameObject go = Instantiate (loadingPrefab);
        go.transform.SetParent (parent);
        go.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
        go.GetComponent<RectTransform> ().offsetMin = new Vector2 (0f, 0f);
        go.GetComponent<RectTransform> ().offsetMax = new Vector2 (0f, 0f);
        go.GetComponent<Loading> ().LoadScene (name);
    }
    public void LoadSceneSync(string name)
    {
        scenes.Add (Application.loadedLevelName);
        Application.LoadLevel (name);
    }
    public void Back(bool showLoading = false)
    {
        // An empty history makes Back do nothing.
        if (scenes.Count > 0)
        {
            // Example: loading A from Menu and then B from A leaves the stack as Menu, A; Back
            // then loads A and leaves Menu.
            string name = scenes [scenes.Count - 1];
            scenes.RemoveAt (scenes.Count - 1);
            if (showLoading && loadingPrefab != null)
            {
                Transform parent = GameObject.Find ("Canvas").GetComponent<Transform> ();
                GameObject go = Instantiate (loadingPrefab);
                go.transform.SetParent (parent);
                go.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
                go.GetComponent<RectTransform> ().offsetMin = new Vector2 (0f, 0f);
                go.GetComponent<RectTransform> ().offsetMax = new Vector2 (0f, 0f);
                go.GetComponent<Loading> ().LoadScene (name);
            }
            else
            {
                Application.LoadLevelAsync (name);
            }
        }
    }
}
