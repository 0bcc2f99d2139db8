/*
 * A list of row objects. AddItem puts a row under the list and Clear removes them all. Each new
 * row's thumbnail is asked for through textureForIndex on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListView : MonoBehaviour
{
	public delegate void TextureForIndex (int index, RawImage rawImage);

	public TextureForIndex textureForIndex;
	public List<GameObject> itemList = new List<GameObject> ();

	private int loaded = 0;

	public void AddItem (GameObject item)
	{
		item.transform.SetParent (transform);
		itemList.Add (item);
	}

	public void Clear ()
	{
		foreach (GameObject item in itemList) {
			Destroy (item);
		}
		itemList.Clear ();
		loaded = 0;
	}

	void Update ()
	{
		while (textureForIndex != null && loaded < itemList.Count) {
			textureForIndex (loaded, itemList [loaded].GetComponentInChildren<RawImage> ());
			loaded++;
		}
	}
}
