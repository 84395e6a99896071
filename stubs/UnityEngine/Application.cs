// Stand-in for the Unity engine's Application (UnityEngine): platform, paths, level loading (queued for Engine.Step), and the browser/OS calls, which are recorded and logged. CaptureScreenshot writes a blank PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		OSXDashboardPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android
	}

	public static class Application
	{
		public static readonly List<string> openedURLs = new List<string>();
		public static readonly List<string> externalCalls = new List<string>();
		public static bool quitRequested;
		internal static string pendingLevel;
		static string persistentPath;

		/// <summary>
		/// Here this is a settable field starting at WindowsPlayer; in Unity it is read-only and
		/// reflects the platform actually running.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static int targetFrameRate = -1;

		static Application()
		{
			Engine.OnReset += () =>
			{
				openedURLs.Clear();
				externalCalls.Clear();
				quitRequested = false;
			};
		}

		public static bool isEditor
		{
			get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; }
		}

		public static bool isWebPlayer
		{
			get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; }
		}

		public static bool isPlaying
		{
			// Always true here; Unity gives false in the editor when not in Play mode.
			get { return true; }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = persistentPath ?? Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
			set { persistentPath = value; }
		}

		public static string dataPath
		{
			// Gives the directory holding the running program; Unity gives the player's data
			// folder, or the project's Assets folder in the editor.
			get { return AppContext.BaseDirectory; }
		}

		public static string loadedLevelName
		{
			get { return Engine.LoadedSceneName; }
		}

		public static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			externalCalls.Add(script);
			Debug.Log("Application.ExternalEval: " + script);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			string call = functionName + "(" + string.Join(", ", args) + ")";
			externalCalls.Add(call);
			Debug.Log("Application.ExternalCall: " + call);
		}

		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			int scale = Math.Max(1, superSize);
			int width = Math.Max(1, Screen.width * scale), height = Math.Max(1, Screen.height * scale);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 2;
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
				zlib.Write(new byte[(width * 3 + 1) * height]);
			using (FileStream file = File.Create(filename))
			{
				file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				WriteChunk(file, "IHDR", header);
				WriteChunk(file, "IDAT", pixels.ToArray());
				WriteChunk(file, "IEND", new byte[0]);
			}
			Debug.Log("Application.CaptureScreenshot: " + filename);
		}

		static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(chunk, data.Length + 8, (int)~crc);
			s.Write(chunk, 0, chunk.Length);
		}
	}
}
