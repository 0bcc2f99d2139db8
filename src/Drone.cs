/*
 * Simulates a drone flown by control packets: SendSignal turns throttle, rudder, aileron and
 * elevator bytes into Rigidbody forces, a heading-based tilt, animation, loop sound and ground
 * smoke. Awake must run first to cache the Rigidbody and the hover force, while FixedUpdate
 * separately measures height above the surface below.
 */
using UnityEngine;

public class Drone : MonoBehaviour {
	
	public ParticleSystem smokeParticle;

	public Animation droneAnimation;
	public Transform terrainTransform;
	public float heightFromLand;
	public float maxForce = 20f;
	public float forceScale = 1f;
	public float minSpeed = -20f;
	public float maxSpeed = 20f;
	public float speedScale =1f;

	/// <summary>
	/// Magnitude of the whole velocity, made negative whenever the drone is moving downward.
	/// </summary>
	public float speed {
		get{ 
			if (rigidBody.velocity.y < 0) {
				return -rigidBody.velocity.magnitude;
			}else{
				return rigidBody.velocity.magnitude;
			}

		}
	}

	Rigidbody rigidBody;

	float balanceForce;

	public AudioSource audioLoopSource;
	public AudioSource audioHitGrassSource;
	// Use this for initialization
	void Awake () {

		rigidBody = this.GetComponent<Rigidbody> ();

		Debug.Log ("Gravity "+Physics.gravity.y);

		// Upward force that exactly cancels gravity for this mass; thrust and lateral forces are
		// scaled from it.
		balanceForce = rigidBody.mass * -Physics.gravity.y;

		audioLoopSource = this.GetComponent<AudioSource> ();
	}

	public Vector3 distance;
	
	void FixedUpdate () {
	
		distance = transform.position - new Vector3 (0, 15, 0);

		RaycastHit hit;

		if(Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit))
		{
			// One unit is subtracted from the ray hit distance.
			heightFromLand = hit.distance - 1;

		}
	}

	public void SendSignal(SYSAREN_Protocol protocol){

		// Full throttle gives twice the hover force, so THR 255 accelerates upward at g, about
		// 127.5 hovers, and 0 adds nothing.
		float forceScale = balanceForce*2f;

		float throttleF = 1.0f * protocol.THR / 255;
		float force  = throttleF * forceScale;
	
		rigidBody.AddForce (Vector3.up * force);
		audioLoopSource.volume = throttleF;

		if (force > 0) {
			droneAnimation.CrossFade ("Fly");

			if (!audioLoopSource.isPlaying) {
				audioLoopSource.Play();
			}

		} else {
			droneAnimation.CrossFade ("Stop");

			if (audioLoopSource.isPlaying) {
				audioLoopSource.Stop();
			}
		}



		//滚动中立值是127
		float yaw = rigidBody.rotation.eulerAngles.y;

		// 127 is the neutral rudder value; any deviation steps yaw by one degree per call, however
		// far the stick is pushed.
		if (protocol.RUDD > 127) {
			yaw += 1;
		} else if (protocol.RUDD < 127) {
			yaw -= 1;
		}

		if (force > 0) {
			
			// Maps each byte to roughly -1..1 around 127, e.g. AIL 191 gives about 0.5.
			float forceX = (protocol.AIL-127) * 1.0f / 127;
			float forceZ = (protocol.ELE-127) * 1.0f / 127;
			
			// Dead zone: when one axis dominates, a weaker axis below 0.2 is dropped so straight
			// moves don't drift sideways.
			if (Mathf.Abs (forceX) > Mathf.Abs (forceZ) && Mathf.Abs (forceZ) < 0.2f) {
				forceZ = 0;
			}
			
			if (Mathf.Abs (forceZ) > Mathf.Abs (forceX) && Mathf.Abs (forceX) < 0.2f) {
				forceX = 0;
			}
			
			float forceBalance = balanceForce * 0.5f;

			Vector3 forceV3 = new Vector3 (forceX * forceBalance, 0, 0);
			Vector3 forceZV3 = new Vector3 (0, 0, forceZ * forceBalance);

			// Turns the lateral forces by the current yaw so stick input acts relative to the
			// drone's heading.
			forceV3 = Quaternion.AngleAxis (yaw, Vector3.up) * forceV3;
			forceZV3 = Quaternion.AngleAxis (yaw, Vector3.up) * forceZV3;

			rigidBody.freezeRotation = true;

			rigidBody.AddForce (forceV3);
			rigidBody.AddForce (forceZV3);

			// Tilts up to 20 degrees in proportion to the world-space force; the signs flip for
			// headings between 90 and 270 degrees.
			if (yaw <= 90 || yaw > 270) {
				rigidBody.MoveRotation (Quaternion.Euler (forceZV3.z / forceBalance * 20, yaw, -forceV3.x / forceBalance * 20));
			} else {
				rigidBody.MoveRotation (Quaternion.Euler (-forceZV3.z / forceBalance * 20, yaw, forceV3.x / forceBalance * 20));

  
			}

			smokeParticle.transform.position = new Vector3(transform.position.x,smokeParticle.transform.position.y,transform.position.z);

			float distanceOfSurface = float.PositiveInfinity;

			RaycastHit hit;
			
			if (Physics.Raycast (transform.position, transform.TransformDirection (Vector3.down), out hit)) {
				distanceOfSurface = hit.distance;
			}

			// Smoke plays only while powered and within 5 units of a surface straight below.
			if (distanceOfSurface < 5) {
		
				if (!smokeParticle.isPlaying) {
					smokeParticle.Play ();
				}
			} else {
				if (smokeParticle.isPlaying) {
					smokeParticle.Stop ();
				}
			}

		} else {
			if (smokeParticle.isPlaying) {
				smokeParticle.Stop ();
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		
		Debug.Log ("v: "+collision.relativeVelocity);

		// Lerp clamps, so impact volume rises with vertical relative speed and saturates at 1.
		audioHitGrassSource.volume = Mathf.Lerp (0, 1, collision.relativeVelocity.y / 1);

		audioHitGrassSource.Play ();
	}

}
