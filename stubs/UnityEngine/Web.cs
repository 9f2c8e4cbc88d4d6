// Stand-in for the Unity engine: WWW downloads and asset bundles; a file: URL is read from disk at once, any other URL ends with an error (no network here).
using System;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		// The stand-in holds none of a bundle's objects, so there is nothing to release.
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public class WWW
	{
		private readonly string m_url;
		private readonly byte[] m_bytes;

		public string error { get; private set; }

		public WWW(string url)
		{
			m_url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsFile)
			{
				error = "Could not resolve host: only file: URLs can be read here (" + url + ")";
				return;
			}
			try
			{
				m_bytes = File.ReadAllBytes(uri.LocalPath);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				error = "Couldn't open file " + uri.LocalPath + ": " + e.Message;
			}
		}

		// The download cache is not kept: the bundle is read as any WWW.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public bool isDone
		{
			get { return true; }
		}

		// A texture the size of the downloaded PNG or JPEG image; other data gives Unity's 8 x 8 "unreadable image" texture.
		public Texture2D texture
		{
			get
			{
				if (m_bytes == null)
				{
					return null;
				}
				int width;
				int height;
				if (!PngSize(m_bytes, out width, out height) && !JpegSize(m_bytes, out width, out height))
				{
					width = 8;
					height = 8;
				}
				Texture2D result = new Texture2D(width, height);
				result.name = Path.GetFileNameWithoutExtension(m_url);
				return result;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_bytes == null)
				{
					return null;
				}
				AssetBundle bundle = new AssetBundle();
				bundle.name = Path.GetFileNameWithoutExtension(m_url);
				return bundle;
			}
		}

		private static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; ++i)
			{
				value = (value << 8) | data[offset + i];
			}
			return value;
		}

		// PNG: signature, then the IHDR chunk holding width and height.
		private static bool PngSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
			{
				return false;
			}
			width = BigEndian(data, 16, 4);
			height = BigEndian(data, 20, 4);
			return true;
		}

		// JPEG: walk the segments to the first start-of-frame marker, which holds height and width.
		private static bool JpegSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
			{
				return false;
			}
			int pos = 2;
			while (pos + 9 < data.Length && data[pos] == 0xFF)
			{
				byte marker = data[pos + 1];
				int length = BigEndian(data, pos + 2, 2);
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = BigEndian(data, pos + 5, 2);
					width = BigEndian(data, pos + 7, 2);
					return true;
				}
				pos += 2 + length;
			}
			return false;
		}
	}
}
