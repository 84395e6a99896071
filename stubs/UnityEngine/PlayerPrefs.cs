// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): a key/value table kept in memory, read lazily from and written by Save() to PlayerPrefs.txt under Application.persistentDataPath (lines of escaped key=type:value).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error)
		{
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> table;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HookReset()
		{
			Engine.OnReset += () => table = new Dictionary<string, object>();
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, object> Table
		{
			get
			{
				if (table == null)
				{
					table = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
							Parse(line);
				}
				return table;
			}
		}

		static void Parse(string line)
		{
			int eq = line.IndexOf('=');
			if (eq < 0 || line.Length < eq + 3 || line[eq + 2] != ':')
				return;
			string key = Unescape(line.Substring(0, eq)), value = Unescape(line.Substring(eq + 3));
			switch (line[eq + 1])
			{
				case 'i': table[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
				case 'f': table[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
				case 's': table[key] = value; break;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					c = n == 'n' ? '\n' : n == 'r' ? '\r' : n == 'e' ? '=' : n;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		static T Get<T>(string key, T defaultValue)
		{
			return Table.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Table[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Table[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Table[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return Table.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Table.Clear();
		}

		/// <summary>
		/// Only a call to this method writes the file here, while Unity also writes the prefs to
		/// disk by itself when the application quits.
		/// </summary>
		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Table)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(Escape(pair.Key) + "=" + type + ":" + Escape(value));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}
}
