// Stand-in for the Unity engine's Resources and TextAsset (UnityEngine): text assets are read from <output>/Resources/<path>.<ext>.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string content;
		byte[] data;

		public TextAsset(string text)
		{
			content = text ?? "";
		}

		public override string ToString()
		{
			return text;
		}

		internal TextAsset(byte[] bytes, string text)
		{
			data = bytes;
			content = text;
		}

		public string text
		{
			get { return content; }
		}
	}

	public static class Resources
	{
		static readonly string[] extensions = { "csv", "txt", "xml", "json", "bytes" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			// Only text assets load here: a type that a TextAsset can't be assigned to gives null,
			// where Unity would load other asset kinds as well.
			if (!type.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in extensions)
				if (File.Exists(basePath + "." + ext))
					return Read(basePath + "." + ext);
			return File.Exists(basePath) ? Read(basePath) : null;
		}

		static TextAsset Read(string file)
		{
			return new TextAsset(File.ReadAllBytes(file), File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}
	}
}
