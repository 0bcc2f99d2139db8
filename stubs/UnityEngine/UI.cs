// Stand-in for the Unity engine's UI: the widgets hold their values and raise their events;
// nothing is drawn. Textures know their size and have no pixels.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class Sprite : Object
	{
		internal Sprite (string name) { this.name = name; }
	}

	public enum TextureFormat
	{
		RGB565
	}

	public enum TextureWrapMode
	{
		Clamp
	}

	public enum FilterMode
	{
		Bilinear
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		internal IntPtr nativeTexture;

		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
			name = "Texture2D";
		}

		public static Texture2D CreateExternalTexture (int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex) {
			return new Texture2D (width, height) { nativeTexture = nativeTex, name = "ExternalTexture" };
		}

		public void UpdateExternalTexture (IntPtr nativeTex) { nativeTexture = nativeTex; }

		// Reads the size from a PNG or JPEG header.
		internal void Load (byte[] data) {
			if (data.Length > 24 && data [0] == 0x89 && data [1] == 'P') {
				width = data [16] << 24 | data [17] << 16 | data [18] << 8 | data [19];
				height = data [20] << 24 | data [21] << 16 | data [22] << 8 | data [23];
				return;
			}
			for (int i = 2; i + 9 < data.Length && data [0] == 0xFF && data [1] == 0xD8;) {
				if (data [i] != 0xFF) break;
				byte marker = data [i + 1];
				int length = data [i + 2] << 8 | data [i + 3];
				if (marker >= 0xC0 && marker <= 0xC3) {
					height = data [i + 5] << 8 | data [i + 6];
					width = data [i + 7] << 8 | data [i + 8];
					return;
				}
				i += 2 + length;
			}
			width = height = 8;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		internal float crossFadeAlpha = 1;

		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		/// <summary>
		/// Takes effect at once and ignores duration and ignoreTimeScale; Unity fades the alpha
		/// over the given duration.
		/// </summary>
		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
		/// <summary>
		/// Looks up an Image on the same object; Unity returns the selectable's target graphic as
		/// an Image, which can sit on another object.
		/// </summary>
		public Image image { get { return GetComponent<Image> (); } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent ();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool isOnValue;

		public ToggleEvent onValueChanged { get; } = new ToggleEvent ();

		public ToggleGroup group {
			get { return groupValue; }
			set {
				if (groupValue != null) groupValue.toggles.Remove (this);
				groupValue = value;
				if (value != null) value.toggles.Add (this);
			}
		}
		ToggleGroup groupValue;

		// In a group, a toggle that comes on turns the others off (their events first), and the
		// last one on stays on unless the group allows none.
		public bool isOn {
			get { return isOnValue; }
			set { Set (value, true); }
		}

		// As isOn, but no toggle's event runs.
		public void SetIsOnWithoutNotify (bool value) { Set (value, false); }

		void Set (bool value, bool sendCallback) {
			if (isOnValue == value) return;
			if (groupValue != null && !value && !groupValue.allowSwitchOff) return;
			isOnValue = value;
			if (groupValue != null && value) {
				foreach (Toggle other in groupValue.toggles.ToArray ()) {
					if (other != this && other.isOnValue) {
						other.isOnValue = false;
						if (sendCallback) other.onValueChanged.Invoke (false);
					}
				}
			}
			if (sendCallback) onValueChanged.Invoke (value);
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		internal readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle> ();
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		int valueValue;

		public DropdownEvent onValueChanged { get; } = new DropdownEvent ();

		public int value {
			get { return valueValue; }
			set {
				// There is no options list here, so the value is never clamped; Unity clamps it to
				// the option range and ignores sets while there are no options.
				if (valueValue == value) return;
				valueValue = value;
				onValueChanged.Invoke (value);
			}
		}

		public void SetValueWithoutNotify (int input) { valueValue = input; }
	}
}
