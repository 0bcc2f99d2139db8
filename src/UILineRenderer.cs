/*
 * The area on which a finger draws the path of the little drone in drawing mode. rightAreaDraw
 * says which half of the screen takes the drawing; Reset clears the line.
 */
using UnityEngine;

public class UILineRenderer : MonoBehaviour
{
	public bool rightAreaDraw = true;

	public void Reset ()
	{
	}
}
