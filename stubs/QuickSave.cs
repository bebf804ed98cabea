// Stand-in for QuickSave (CI.QuickSave): the keys and values of one root in one JSON file, <SaveFolder>/<root>,
// through Newtonsoft.Json. Its two enums are in src/CI/QuickSave/QuickSave.cs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Stubs;

namespace CI.QuickSave
{
	public static class SaveLocation
	{
		public static string SaveFolder => Engine.DataPath;
	}

	public class SaveSettings
	{
		public string Password { get; set; }
	}

	public class SaveReader
	{
		readonly JObject data;
		SaveReader(JObject data) { this.data = data; }

		/// <summary>
		/// The settings are never read, so a Password gives no encryption here, unlike QuickSave,
		/// which encrypts the file when one is set.
		/// </summary>
		public static SaveReader Create(string root, SaveSettings settings) =>
			new SaveReader(JObject.Parse(File.ReadAllText(Path.Combine(SaveLocation.SaveFolder, root))));

		public T Read<T>(string key) =>
			data.TryGetValue(key, out JToken v) ? v.ToObject<T>() : throw new KeyNotFoundException("Key does not exist: " + key);

		public bool Exists(string key) => data.ContainsKey(key);
	}

	public class SaveWriter
	{
		readonly string path;
		readonly JObject data;

		SaveWriter(string path)
		{
			this.path = path;
			data = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
		}

		public static SaveWriter Create(string root, SaveSettings settings) => new SaveWriter(Path.Combine(SaveLocation.SaveFolder, root));

		public SaveWriter Write<T>(string key, T value)
		{
			data[key] = value is null ? JValue.CreateNull() : JToken.FromObject(value);
			return this;
		}

		public void Commit()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, data.ToString());
		}
	}
}
