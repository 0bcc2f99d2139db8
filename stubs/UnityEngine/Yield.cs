// Stand-in for the Unity engine: what a coroutine can wait for, and WWW, which does real HTTP
// and file:// reads on a thread of its own while the coroutine waits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object wait;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient ();
		readonly Thread worker;

		public WWW (string url) : this (url, null, null) { }

		public WWW (string url, byte[] postData) : this (url, postData, null) { }

		public WWW (string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			responseHeaders = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
			worker = new Thread (() => Fetch (postData, headers)) { IsBackground = true };
			worker.Start ();
		}

		void Fetch (byte[] postData, Dictionary<string, string> headers) {
			try {
				if (url.StartsWith ("file://")) {
					bytes = File.ReadAllBytes (new Uri (url).LocalPath);
					return;
				}
				var request = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent (postData);
				if (headers != null) {
					foreach (KeyValuePair<string, string> h in headers) {
						if (!request.Headers.TryAddWithoutValidation (h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation (h.Key, h.Value);
					}
				}
				HttpResponseMessage response = client.Send (request);
				foreach (var h in response.Headers) responseHeaders [h.Key] = string.Join (", ", h.Value);
				responseHeaders ["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				bytes = response.Content.ReadAsByteArrayAsync ().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
				bytes = new byte[0];
			}
		}

		internal bool isDone { get { return !worker.IsAlive; } }

		public string url { get; private set; }
		public string error { get { worker.Join (); return errorValue; } private set { errorValue = value; } }
		string errorValue;
		public Dictionary<string, string> responseHeaders { get; private set; }

		public byte[] bytes {
			get { worker.Join (); return bytesValue; }
			private set { bytesValue = value; }
		}
		byte[] bytesValue;

		public string text { get { return System.Text.Encoding.UTF8.GetString (bytes); } }

		public Texture2D textureNonReadable {
			get {
				var texture = new Texture2D (2, 2);
				LoadImageIntoTexture (texture);
				return texture;
			}
		}

		public void LoadImageIntoTexture (Texture2D texture) {
			texture.Load (bytes);
		}

		/// <summary>
		/// Empty here, so the fetch thread runs on to its end, whereas Unity's Dispose stops the
		/// download.
		/// </summary>
		public void Dispose () {
		}
	}
}
