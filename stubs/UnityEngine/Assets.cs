// Stand-in for Unity's assets and their loading (Unity is not available here): TextAsset, Sprite,
// Texture2D with real pixels and PNG/JPG encoding (StbImageWriteSharp), Resources from the Resources
// folder beside the program, AssetBundle from a zip, Caching, and WWW over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StandIn;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			Color fill = format == TextureFormat.RGB24 ? Color.black : Color.clear;
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = fill;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// Apply does nothing here, unlike Unity, which uploads the pixel changes to the graphics
		/// card; this stub reads and encodes pixels straight from the array.
		/// </summary>
		public void Apply(bool updateMipmaps = true) { }

		/// Reads from RenderTexture.active or the screen; nothing is rendered here, so the source is the
		/// splash logo (white) while Application.isShowingSplashScreen and blank (black) after.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color c = Application.isShowingSplashScreen ? Color.white : Color.black;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, c);
		}

		byte[] Rgba()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					data[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
					data[i + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
					data[i + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
					data[i + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255f);
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(Rgba(), width, height, ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WriteJpg(Rgba(), width, height, ColorComponents.RedGreenBlueAlpha, ms, quality);
				return ms.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Sprite(string name)
		{
			this.name = name;
			// Every sprite gets a blank 1x1 texture whatever the image file holds, whereas in
			// Unity a sprite's texture holds the image's pixels.
			texture = new Texture2D(1, 1);
		}
	}

	static class AssetFiles
	{
		internal static bool IsImage(string path) { return path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase); }

		internal static Object Make(string path, Func<byte[]> read, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			if (IsImage(path))
				return type == null || type.IsAssignableFrom(typeof(Sprite)) ? new Sprite(name) : null;
			return type == null || type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(name, read()) : null;
		}
	}

	public static class Resources
	{
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir))
				return null;
			string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : AssetFiles.Make(file, () => File.ReadAllBytes(file), systemTypeInstance);
		}

		/// A folder's assets in file-name order, or the single asset of that name.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
			{
				T one = Load<T>(path);
				return one == null ? new T[0] : new[] { one };
			}
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => AssetFiles.Make(f, () => File.ReadAllBytes(f), typeof(T))).OfType<T>().ToArray();
		}
	}

	/// A bundle is a zip: top-level files are its assets (text assets by name, images as sprites), and
	/// a folder is an asset whose sub-assets are the folder's files.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
				return null;
			try
			{
				AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
				using (ZipArchive zip = ZipFile.OpenRead(path))
					foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name != ""))
						using (Stream s = e.Open())
						using (MemoryStream ms = new MemoryStream())
						{
							s.CopyTo(ms);
							bundle.entries[e.FullName.Replace('\\', '/')] = ms.ToArray();
						}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("AssetBundle: not a bundle " + path);
				return null;
			}
		}

		IEnumerable<string> TopLevel { get { return entries.Keys.Where(k => !k.Contains('/')).OrderBy(k => k, StringComparer.Ordinal); } }

		public Object LoadAsset(string assetName)
		{
			string key = TopLevel.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == assetName);
			return key == null ? null : AssetFiles.Make(key, () => entries[key], null);
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return TopLevel.Select(k => AssetFiles.Make(k, () => entries[k], typeof(T))).OfType<T>().ToArray();
		}

		public T[] LoadAssetWithSubAssets<T>(string assetName) where T : Object
		{
			T[] found = entries.Keys.Where(k => k.StartsWith(assetName + "/")).OrderBy(k => k, StringComparer.Ordinal)
				.Select(k => AssetFiles.Make(k, () => entries[k], typeof(T))).OfType<T>().ToArray();
			return found.Length == 0 ? null : found;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static long maximumAvailableDiskSpace { get; set; }
	}

	/// A real HTTP GET. With the content host setting (StandIn.Engine.ContentHost, "host:port") the
	/// request goes there instead of the URL's host, so a server on this machine answers it.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task task;
		byte[] data = new byte[0];
		public string url { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Uri uri = new Uri(url);
			if (!string.IsNullOrEmpty(Engine.ContentHost))
				uri = new Uri(uri.Scheme + "://" + Engine.ContentHost + uri.PathAndQuery);
			task = Fetch(uri);
		}

		async Task Fetch(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false))
				{
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					else
						data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public byte[] bytes { get { return data; } }
		public int bytesDownloaded { get { return data.Length; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public void Dispose() { }
	}
}
