/*
 * Holds one list row's texts, top group and checkbox. toggle flips isSelected and swaps the
 * checkbox sprite between the checked and unchecked images to match.
 */
using UnityEngine;

public class ListItem : MonoBehaviour {
    public UnityEngine.UI.Text topMsgText;
    public UnityEngine.UI.Text nameText;
    public CanvasGroup topGroup;
    public UnityEngine.UI.Image checkbox;
    public Sprite checkedImage;
    public Sprite uncheckedImage;
    public bool selectionMode;
    public bool isSelected;
    public void toggle(){
        isSelected = !isSelected;
        if (isSelected) {
            checkbox.sprite = checkedImage;
        } else {
            checkbox.sprite = uncheckedImage;
        }
    }
}
