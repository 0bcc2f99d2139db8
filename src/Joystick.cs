/*
 * Turns pointer presses and drags on a pad into an input vector no longer than 1 and moves the
 * knob to match. OnPointerDown forwards to OnDrag, which maps the pointer into the pad's local
 * space, divides by half the pad size, clamps the result to the unit circle, and applies per-axis
 * dead zones and axis locks before setting InputVector. The InputVector setter clamps again and
 * repositions the knob, and OnPointerUp zeroes the axes set to bounce back. A child circle spins
 * while the input is non-zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    private Image bg;
    private Image knob;
    private Image circle;
    public RectTransform rect;
    /// <summary>
    /// Public, so direct writes skip the clamp and knob update until something assigns InputVector,
    /// as Start does.
    /// </summary>
    public Vector2 inputVector;
    bool touchDown;

    /// <summary>
    /// Degrees per second the circle turns around z while the input is non-zero.
    /// </summary>
    public float rotaionSpeed = 10;

    /// <summary>
    /// Dead zones: an axis whose absolute value is below its threshold becomes 0; with a threshold
    /// of 0.2, a y of 0.15 turns into 0.
    /// </summary>
    public float horizontalStartMove;
    public float verticalStartMove;

    public bool horizontal = true;
    public bool vertical = true;

    public bool bounceHorizontal = true;
    public bool bounceVertical = true;

    public bool touchable = true;

    public Vector2 InputVector
    {
        get
        {
            return inputVector;
        }
        set
        {
            inputVector = value;
            if (inputVector.magnitude > 1.0f)
            {
                inputVector = inputVector.normalized;
            }
            UpdatePosition(inputVector);
        }
    }

    void Awake()
    {
        bg = GetComponent<Image>();
        // Needs a child named "JoystickKnob" with an Image, which itself has an Image child named
        // "Circle".
        knob = transform.FindChild("JoystickKnob").GetComponent<Image>();
        circle = knob.transform.Find("Circle").GetComponent<Image>();
    }

    void OnEnable()
    {
        if (rect == null)
        {
            rect = bg.GetComponent<RectTransform>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Passes the starting value through the setter so it is clamped and the knob starts where
        // that value puts it.
        InputVector = inputVector;
    }

    void Update()
    {
        if (inputVector.x != 0 || inputVector.y != 0)
        {
            circle.rectTransform.Rotate(Vector3.forward * rotaionSpeed * Time.deltaTime);
        }
        else
        {
            circle.rectTransform.rotation = Quaternion.identity;
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (touchable)
        {
            touchDown = true;
            OnDrag(eventData);
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (touchable)
        {
            Vector3 temp = new Vector3(inputVector.x, inputVector.y, 0);
            if (bounceHorizontal)
            {
                // A bounce axis returns to 0 on release; one with bounce off keeps its last value.
                temp.x = 0;
            }
            if (bounceVertical)
            {
                temp.y = 0;
            }
            InputVector = new Vector2(temp.x, temp.y);

            touchDown = false;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (touchable)
        {
            Vector2 pos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out pos))
            {
                // Divides by half the pad size, so the edge maps to ±1; on a pad 200 wide, a local
                // x of 50 gives 0.5.
                pos.x = (pos.x / (rect.sizeDelta.x / 2));
                pos.y = (pos.y / (rect.sizeDelta.y / 2));

                if (pos.magnitude > 1)
                {
                    pos = pos.normalized;
                }

                if (!vertical || verticalStartMove > Mathf.Abs(pos.y))
                {
                    pos.y = 0;
                }
                if (!horizontal || horizontalStartMove > Mathf.Abs(pos.x))
                {
                    pos.x = 0;
                }

                InputVector = pos;
            }
        }
    }

    public void UpdatePosition(Vector2 pos)
    {
        // The knob's travel stops a quarter of the knob's width short of the pad's half-size; with
        // a pad 200 wide and a knob 80 wide, x = 1 puts the knob at 100 − 20 = 80.
        float half = knob.rectTransform.sizeDelta.x / 4;
        if (horizontal && vertical)
        {
            knob.rectTransform.anchoredPosition =
                new Vector2(pos.x * ((rect.sizeDelta.x / 2) - half), pos.y * ((rect.sizeDelta.y / 2) - half));
        }
        else if (horizontal && !vertical)
        {
            knob.rectTransform.anchoredPosition =
                            new Vector2(pos.x * ((rect.sizeDelta.x / 2) - half), knob.rectTransform.anchoredPosition.y);
        }
        else if (!horizontal && vertical)
        {
            knob.rectTransform.anchoredPosition =
                            new Vector2(knob.rectTransform.anchoredPosition.x, pos.y * ((rect.sizeDelta.y / 2) - half));
        }
    }

    public float Horizontal()
    {
        return inputVector.x;
    }

    public float Vertical()
    {
        return inputVector.y;
    }
}
