// Stand-in for the Unity engine's simulator parts: a Rigidbody that integrates forces and gravity
// each fixed step and lands on the ground plane y = 0, a raycast against that plane, a camera with
// a plain perspective, and the sound, particle and animation components, which only keep state.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// Fixed and read-only here, whereas Unity lets Physics.gravity be set.
		/// </summary>
		public static Vector3 gravity { get { return new Vector3 (0, -9.81f, 0); } }

		/// <summary>
		/// Hits only the ground plane y = 0 and fills only distance; Unity casts against the
		/// scene's colliders and also sets point, normal and collider.
		/// </summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit ();
			if (direction.y >= 0 || origin.y < 0) return false;
			hitInfo.distance = origin.y / -direction.y * direction.magnitude;
			return true;
		}
	}

	public struct RaycastHit
	{
		public float distance { get; internal set; }
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
	}

	public sealed class Rigidbody : Component
	{
		Vector3 force;
		bool grounded;

		public float mass { get; set; } = 1;
		/// <summary>
		/// No public setter here; Unity's Rigidbody.velocity can be set.
		/// </summary>
		public Vector3 velocity { get; private set; }
		public bool freezeRotation { get; set; }
		public Quaternion rotation { get { return transform.rotation; } }

		public void AddForce (Vector3 force) { this.force = this.force + force; }

		public void MoveRotation (Quaternion rot) { transform.rotation = rot; }

		internal void Step (float dt) {
			velocity = velocity + (force * (1 / mass) + Physics.gravity) * dt;
			force = Vector3.zero;
			Vector3 p = transform.position + velocity * dt;
			if (p.y <= 0) {
				p.y = 0;
				if (!grounded && velocity.y < 0) {
					var hit = new Collision { relativeVelocity = velocity * -1 };
					foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour> ().ToList ()) Engine.Call (mb, "OnCollisionEnter", hit);
				}
				grounded = true;
				velocity = new Vector3 (0, 0, 0);
			} else {
				grounded = false;
			}
			transform.position = p;
		}
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float Aspect { get { return (float)pixelWidth / pixelHeight; } }
		float TanHalf { get { return (float)Math.Tan (fieldOfView * Math.PI / 360); } }

		public Vector3 WorldToViewportPoint (Vector3 position) {
			Quaternion r = transform.rotation;
			Vector3 local = new Quaternion (-r.x, -r.y, -r.z, r.w) * (position - transform.position);
			if (Math.Abs (local.z) < 1e-5f) local.z = 1e-5f;
			return new Vector3 (0.5f + local.x / (local.z * TanHalf * Aspect) / 2, 0.5f + local.y / (local.z * TanHalf) / 2, local.z);
		}

		public Vector3 ViewportToWorldPoint (Vector3 position) {
			float z = position.z;
			Vector3 local = new Vector3 ((position.x - 0.5f) * 2 * z * TanHalf * Aspect, (position.y - 0.5f) * 2 * z * TanHalf, z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Material
	{
		public Texture mainTexture { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; } = new Material ();
	}

	public sealed class Animation : Behaviour
	{
		internal string playing;

		public void CrossFade (string animation) { playing = animation; }
	}

	public sealed class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public float volume { get; set; } = 1;

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}
}
