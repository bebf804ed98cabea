// Stand-in for the Unity engine's web requests (UnityEngine.Networking), as far as src loads audio files
// through them: a file:// request gives a clip whose length is read from the file (WAV header, OGG, MP3).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, DataProcessingError }

		readonly string uri;
		readonly AudioType audioType;
		internal AudioClip clip;

		internal UnityWebRequest(string uri, AudioType audioType)
		{
			this.uri = uri;
			this.audioType = audioType;
		}

		public Result result { get; private set; } = Result.InProgress;
		public string error { get; private set; }
		public bool isNetworkError => result == Result.ConnectionError;

		public AsyncOperation SendWebRequest()
		{
			string path = uri.StartsWith("file://") ? uri.Substring(7) : uri;
			if (!File.Exists(path))
			{
				result = Result.ConnectionError;
				error = "Cannot connect to destination host";
			}
			else
			{
				try
				{
					clip = new AudioClip { length = (float)Length(path, audioType) };
					result = Result.Success;
				}
				catch (Exception e)
				{
					result = Result.DataProcessingError;
					error = e.Message;
				}
			}
			// The request is already done on return. Unity's finishes on a later frame and reports
			// InProgress until then.
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}

		static double Length(string path, AudioType type)
		{
			switch (type)
			{
				case AudioType.WAV: return WavLength(path);
				case AudioType.OGGVORBIS: using (var r = new NVorbis.VorbisReader(path)) return r.TotalTime.TotalSeconds;
				case AudioType.MPEG: using (var m = new NLayer.MpegFile(path)) return m.Duration.TotalSeconds;
				default: throw new InvalidDataException("Unknown audio type");
			}
		}

		// The data chunk's size over the format's bytes per second.
		static double WavLength(string path)
		{
			using var r = new BinaryReader(File.OpenRead(path));
			if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new InvalidDataException("Not a WAV file");
			r.ReadUInt32();
			if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new InvalidDataException("Not a WAV file");
			uint byteRate = 0;
			while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
			{
				string id = Encoding.ASCII.GetString(r.ReadBytes(4));
				uint size = r.ReadUInt32();
				long next = r.BaseStream.Position + size + (size & 1);
				if (id == "fmt ") { r.ReadUInt16(); r.ReadUInt16(); r.ReadUInt32(); byteRate = r.ReadUInt32(); }
				else if (id == "data")
				{
					if (byteRate == 0) break;
					return (double)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position) / byteRate;
				}
				r.BaseStream.Position = next;
			}
			throw new InvalidDataException("Broken WAV file");
		}

		public void Dispose() { }
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, audioType);
	}

	public sealed class DownloadHandlerAudioClip
	{
		public static AudioClip GetContent(UnityWebRequest www) => www.clip;
	}
}
