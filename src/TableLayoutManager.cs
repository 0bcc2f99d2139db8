/*
 * Lays out UI cells in a square grid inside a scroll content rect. Each call sizes one cell from
 * the content width, places it by index in row-major order from the top-left, and enlarges the
 * content height so the cell and a trailing gap fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableLayoutManager : MonoBehaviour
{
    public RectTransform scrollContent;
    public int columnNumber = 4;
    public float columnSpacing = 10f;
    public TableLayoutManager()
    {
    
    }
    public void SetPosition(RectTransform rectTransform, int index)
    {
        int column = index % columnNumber;
        int row = (int)(index / columnNumber);
        Debug.Log("scrollContent " + Screen.width);
        if (scrollContent)
        {
            Debug.Log("scrollContent.rect.width " + scrollContent.rect.width);
        }
        // With a content width of 450, 4 columns and a spacing of 10, each cell is (450 - 50) / 4
        // = 100 wide.
        float width = (scrollContent.rect.width - columnSpacing * (columnNumber + 1)) / columnNumber;
        Debug.Log("width: " + width);

        rectTransform.sizeDelta = new Vector2(width, width);
        float x = column * width + (column + 1) * columnSpacing;
        // For index 5 this gives column 1 and row 1, so x = 100 + 20 = 120 and y = 120.
        float y = row * width + (row + 1) * columnSpacing;
        Debug.Log("row: " + row + " column: " + column + " x= " + x + " y= " + y);
        rectTransform.anchoredPosition = new Vector2(x, -y);

        rectTransform.localScale = new Vector3(1, 1, 1);

        // The content height only ever grows here and is never reduced.
        if (y + width + columnSpacing > scrollContent.sizeDelta.y)
        {
            scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, y + width + columnSpacing);
        }
    }
}
