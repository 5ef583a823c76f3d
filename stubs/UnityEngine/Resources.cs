// Stand-in for Unity's UnityEngine: Resources (text files under Resources/, blank art placeholders, registered assets), TextAsset and PlayerPrefs (a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static void Register(string name, Object asset) => registered[name] = asset;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (registered.TryGetValue(path, out var asset) && asset && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			// Any file found here comes back as a TextAsset whatever type was asked for, where
			// Unity returns only an asset of the requested type.
			foreach (var ext in new[] { "", ".txt", ".csv", ".bytes" })
				if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = path };
			if (systemTypeInstance == typeof(Texture2D) && path.StartsWith("bg_")) return new Texture2D(1, 1) { name = path };
			if (systemTypeInstance == typeof(tk2dSpriteAnimation)) return tk2dSpriteAnimation.Placeholder(path);
			return null;
		}

		internal static void Clear() => registered.Clear();
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
						data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
							: p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetSingle();
				return data;
			}
		}

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => Data[key] = value;
		public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}

		internal static void Clear() => data = null;
	}
}
