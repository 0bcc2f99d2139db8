/*
 * UI toggle switch: a touch flips isOn, slides the thumb to one side and raises onValueChanged
 * with the new state. Labels come from the ON/OFF strings, localized at start unless customized.
 */
using UnityEngine;
using UnityEngine.UI;

public class Switch : MonoBehaviour {

	[System.Serializable]
	public class OnValueChangedEvent : UnityEngine.Events.UnityEvent<bool>
	{
	}

	public OnValueChangedEvent onValueChanged;

	public Image thumb;
	public Text  text;

	public bool isOn;

	public string ONText="ON";
	public string OFFText="OFF";

	Vector3 targetPosition;

	// Use this for initialization
	void Start () {

		UpdatePosition ();

		// Only the default labels are replaced with I18n lookups, and the label is rewritten
		// because UpdatePosition already used the untranslated text.
		if (ONText == "ON") {
			ONText = I18n.Instance.s("ON");
			OFFText = I18n.Instance.s("OFF");

			if (isOn) {
				text.text = ONText;
			} else {
				text.text = OFFText;
			}
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnTouched(){

		isOn = !isOn;

		UpdatePosition ();

		onValueChanged.Invoke (isOn);
	}

	public void UpdatePosition(){

		RectTransform tRT = thumb.GetComponent<RectTransform> ();
		Vector2 postion2d = tRT.anchoredPosition;

		targetPosition = Vector3.zero;

		if(isOn){
			// Only x changes, to ±31, keeping the thumb's current vertical anchor.
			targetPosition = new Vector3(31f,postion2d.y);
			text.text = ONText;
		}else{
			targetPosition = new Vector3(-31f,postion2d.y);
			text.text = OFFText;
		}

		tRT.anchoredPosition = targetPosition;
	}
}
