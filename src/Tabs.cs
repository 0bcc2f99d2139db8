/*
 * Switches the sprites of two tab buttons so the clicked tab shows its selected image and the
 * other shows its normal one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tabs : MonoBehaviour {
	public Sprite tab1SpriteNormal;
	public Sprite tab1SpriteSelected;

	public Sprite tab2SpriteNormal;
	public Sprite tab2SpriteSelected;

	public Button tab1;
	public Button tab2;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void OnTab1Click(){
		tab1.image.sprite = tab1SpriteSelected;
		tab2.image.sprite = tab2SpriteNormal;
	}
	public void OnTab2Clikc(){
		tab1.image.sprite = tab1SpriteNormal;
		tab2.image.sprite = tab2SpriteSelected;
	}

}
