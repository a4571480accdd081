// Stand-in for the Unity engine: PlayerPrefs, SystemInfo, Resources, WWW, Texture2D, Camera, Light and the other small parts
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>Kept in prefs.json in persistentDataPath, read on first use and written on each change.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> data;
		static string file;

		static Dictionary<string, string> Data {
			get {
				string f = Path.Combine(Application.persistentDataPath, "prefs.json");
				if (data == null || f != file) {
					file = f;
					data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
				}
				return data;
			}
		}

		/// <summary>
		/// Unity keeps changes in memory and writes them on quit or PlayerPrefs.Save, while this
		/// rewrites the whole file on every set or delete.
		/// </summary>
		static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(data)); }

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static string GetString(string key) { string v; return Data.TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static void SetInt(string key, int value) { Data[key] = value.ToString(); Save(); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
	}

	public static class SystemInfo {
		/// <summary>Made once per data folder and kept in a file there.</summary>
		public static string deviceUniqueIdentifier {
			get {
				string f = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(f).Trim();
			}
		}
		/// <summary>
		/// A fixed name, where Unity reports the device's own model.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Phone"; } }
	}

	public class TextAsset : Object {
		internal string content;
		public string text { get { return content; } }
	}

	public static class Resources {
		/// <summary>Resources/&lt;path&gt;.txt or .json beside the game, as a TextAsset; null when missing.</summary>
		public static Object Load(string path) {
			foreach (string ext in new[] { ".txt", ".json" }) {
				string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(f)) return new TextAsset { content = File.ReadAllText(f), objName = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>Real HTTP, finished before the constructor returns; UNITY_HOST_MAP rewrites addresses.</summary>
	public class WWW {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		byte[] bytes = new byte[0];

		public string text { get; private set; } = "";
		public string error { get; private set; }
		readonly int frame = Time.frameCount;
		// As in Unity, a request is never done in the frame that made it.
		public bool isDone { get { return Time.frameCount > frame; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			try {
				if (Application.internetReachability == NetworkReachability.NotReachable)
					throw new HttpRequestException("Cannot resolve destination host");
				HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, MapHost(url));
				if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
				using (HttpResponseMessage res = http.Send(req)) {
					MemoryStream ms = new MemoryStream();
					res.Content.ReadAsStream().CopyTo(ms);
					bytes = ms.ToArray();
					text = Encoding.UTF8.GetString(bytes);
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		// Entries FROM=TO separated by ';'. FROM is a URL prefix, or * for any scheme://host[:port]/.
		static string MapHost(string url) {
			string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
			if (string.IsNullOrEmpty(map)) return url;
			foreach (string entry in map.Split(';')) {
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				string from = entry.Substring(0, eq).Trim(), to = entry.Substring(eq + 1).Trim();
				if (from == "*") {
					int s = url.IndexOf("://");
					int p = s < 0 ? -1 : url.IndexOf('/', s + 3);
					return to.TrimEnd('/') + "/" + (p < 0 ? "" : url.Substring(p + 1));
				}
				if (url.StartsWith(from, StringComparison.Ordinal)) return to + url.Substring(from.Length);
			}
			return url;
		}
	}

	/// <summary>Keeps PNG bytes; the size comes from the PNG header.</summary>
	public class Texture2D : Object {
		public int width, height;
		byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public bool LoadImage(byte[] data) {
			// Only PNG is accepted and only its size is read, where Unity's LoadImage also takes
			// JPG data and decodes the pixels.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			png = (byte[])data.Clone();
			return true;
		}

		public byte[] EncodeToPNG() { return png != null ? (byte[])png.Clone() : Blank(Math.Max(1, width), Math.Max(1, height)); }

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		// A white 8-bit greyscale PNG of the given size.
		static byte[] Blank(int w, int h) {
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[w + 1];
				for (int i = 1; i <= w; i++) row[i] = 255;
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			Chunk(o, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 0, 0, 0, 0 });
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Chunk(MemoryStream o, string type, byte[] data) {
			byte[] td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
			data.CopyTo(td, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			crc = ~crc;
			int n = data.Length;
			o.Write(new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n });
			o.Write(td);
			o.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
		}
	}

	public class Material : Object {
		public Texture2D mainTexture;
	}

	public class MeshRenderer : Component {
		public Material sharedMaterial;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class Light : Behaviour {
		public float intensity = 1f;
	}

	public class Animation : Behaviour {
		public bool Play(string animation) {
			// Only logs the call and reports success, where Unity plays the named clip and returns
			// false when it cannot.
			Console.WriteLine("Animation.Play: " + animation + " (" + name + ")");
			return true;
		}
	}

	public class Camera : Behaviour {
		static readonly List<Camera> cameras = new List<Camera>();
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5f;

		public Camera() { cameras.Add(this); }

		/// <summary>The first live, active and enabled camera; else the last one made.</summary>
		public static Camera main {
			get {
				// Unity picks the first enabled camera tagged MainCamera and gives null when there
				// is none; here tags are ignored, and a disabled or inactive camera is still
				// returned when no other is live.
				cameras.RemoveAll(c => c.destroyed);
				Camera last = null;
				foreach (Camera c in cameras) {
					if ((object)c.go == null) continue;
					if (c.on && c.go.activeInHierarchy) return c;
					last = c;
				}
				return last;
			}
		}

		/// <summary>An orthographic projection around the camera's position into its viewport rectangle.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p) {
			// Ignores the camera's rotation and any perspective projection, which Unity applies; z
			// is the plain difference in z rather than the depth along the view direction.
			Vector3 d = p + transform.position * -1f;
			float h = 2 * orthographicSize, w = h * Screen.width * rect.width / (Screen.height * rect.height);
			return new Vector3((rect.x + rect.width * (d.x / w + 0.5f)) * Screen.width, (rect.y + rect.height * (d.y / h + 0.5f)) * Screen.height, d.z);
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
	}

	public static class Handheld {
		/// <summary>
		/// Only logs, where Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { Console.WriteLine("Handheld.Vibrate"); }
	}

	public static class RenderSettings {
		public static Color ambientLight;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored, so nothing is added, where Unity adds the required component along
		/// with the class that carries this attribute.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }
}
