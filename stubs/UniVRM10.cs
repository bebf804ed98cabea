// Stand-in for UniVRM 1.0 (UniVRM10): loading a model file that exists gives a blank game object "VRM1" with an
// Animator; a missing file fails the task.
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace UniVRM10
{
	public enum VrmLoadMode { Generate }

	public class VrmLoadCallbacks { }

	public class Vrm10Instance : MonoBehaviour { }

	public static class VrmLoader
	{
		public static Task<MonoBehaviour> LoadPathAsync(string path, bool canLoadVrm0X, VrmLoadMode controlRigGenerationOption, bool showMeshes,
			object awaitCaller, object textureDeserializer, VrmLoadCallbacks callbacks)
		{
			if (!File.Exists(path)) return Task.FromException<MonoBehaviour>(new FileNotFoundException("VRM file not found", path));
			var model = new GameObject("VRM1");
			model.AddComponent<Animator>();
			return Task.FromResult<MonoBehaviour>(model.AddComponent<Vrm10Instance>());
		}
	}
}
