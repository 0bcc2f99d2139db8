using UnityEngine;

public class AutoRotation : MonoBehaviour {

	float z;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	    
		z += 10;

		transform.rotation = Quaternion.Euler (new Vector3 (0, 0, z));

	}
}
