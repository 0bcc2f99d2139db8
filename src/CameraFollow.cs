/*
 * Keeps a followed transform framed: each frame the camera turns toward a point derived from the
 * target's viewport position, and the field of view narrows as the target moves away. Start caches
 * the Camera component and aims once before Update runs.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	Camera camera;
	public Transform following;

	public float maxFieldView = 66f;
	public float minFieldView = 30f;
	public float distanceToStartScale = 30f;

	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera> ();

		Debug.Log ("pixel width: "+ camera.pixelWidth);
		Debug.Log ("pixel height: "+ camera.pixelHeight);
		Vector3 screenPos = camera.WorldToViewportPoint(following.position);

		Debug.Log ("x "+screenPos.x + " y "+ screenPos.y+" z "+ screenPos.z);

		Vector3 v3Center = new Vector3 (screenPos.x, screenPos.y, screenPos.z);

		Vector3 v3Pos = camera.ViewportToWorldPoint (v3Center);
	
		transform.LookAt(v3Pos);
	}
	
	// Update is called once per frame
	void Update () {

		//center point
		Vector3 screenPos = camera.WorldToViewportPoint (following.position);
		float offsetY = 0f;
		float offsetX = 0f;

		float distance = 0f;

		// The target moves freely inside the 0.3–0.7 vertical band; beyond it the excess shifts
		// the aim point, e.g. viewport y 0.8 gives offsetY 0.1 and an aim at y 0.6.
		if (screenPos.y > 0.7f) { //70%
			offsetY = screenPos.y - 0.7f;

		} else if (screenPos.y < 0.3f) { //30%
			offsetY = screenPos.y - 0.3f;
		}

		if (screenPos.x > 0.6f) {
			offsetX = screenPos.x - 0.6f;

		} else if (screenPos.x < 0.4f) {
			offsetX = screenPos.x - 0.4f;
		}

		Vector3 v3Center = new Vector3 (screenPos.x, 0.5f+offsetY, screenPos.z);

		Vector3 v3Pos = camera.ViewportToWorldPoint (v3Center);

		transform.LookAt(v3Pos);

		//distance
		Vector3 vDistance = transform.position - following.position;

		distance = vDistance.magnitude;

		// Lerp clamps its fraction to 0–1, so within distanceToStartScale the view stays at
		// maxFieldView; at twice that distance (60 with defaults) it is halfway, 48.
		float timeScale = Mathf.Lerp (minFieldView, maxFieldView, distanceToStartScale / distance);

		this.camera.fieldOfView = timeScale;

	}
}
