/*
 * Implements a stepped horizontal slider. Each press left of the control's pivot lowers the value
 * by one and each press right of it raises the value, clamped to ±maxValue. Listeners are then
 * notified, and the value setter moves the knob in proportion.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Seekbar : MonoBehaviour, IPointerDownHandler
{

    [System.Serializable]
    public class OnValueChanged : UnityEvent<int> { }
    public OnValueChanged onValueChanged;

    public RectTransform backgroundRect;

    public int maxValue = 10;

    public int currentValue = 0;

    public int CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            this.currentValue = value;
            UpdatePosition();
        }
    }

    public RectTransform knob;

    /// <summary>
    /// Places the knob for the initial value set in the Inspector.
    /// </summary>
    void Start()
    {
        UpdatePosition();
    }

    void Update()
    {

    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        var rectTransform = GetComponent<RectTransform>();

        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPoint))
        {

            Debug.Log("x: " + localPoint.x + " y: " + localPoint.y);

            if (localPoint.x < 0)
            {
                // Clamping runs after the step, so a press at the limit still raises
                // onValueChanged with the unchanged value.
                CurrentValue--;
                if (CurrentValue < -maxValue)
                {
                    CurrentValue = -maxValue;
                }
            }
            else
            {
                CurrentValue++;
                if (CurrentValue > maxValue)
                {
                    CurrentValue = maxValue;
                }
            }

            Debug.Log("value: " + CurrentValue);

            if (onValueChanged != null)
            {
                onValueChanged.Invoke(CurrentValue);
            }

        }
    }

    private void UpdatePosition()
    {
        RectTransform rect = backgroundRect;
        float width = rect.rect.width;

        // Half the background width covers maxValue steps: a width of 200 with a maxValue of 10
        // gives 10 units per step, so a value of -3 puts the knob at x = -30.
        float delta = width / 2 / maxValue;
        Debug.Log("delta: " + delta);

        float xValue = delta * currentValue;
        knob.anchoredPosition = new Vector2(xValue, knob.anchoredPosition.y);
    }
}
