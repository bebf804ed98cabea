// Stand-in for UnityStandaloneFileBrowser (SFB): a dialog answers with the path the host queued (Engine.Choose);
// with none queued it was cancelled.
using Stubs;

namespace SFB
{
	public struct ExtensionFilter
	{
		public ExtensionFilter(string filterName, params string[] filterExtensions) { }
	}

	public class StandaloneFileBrowser
	{
		public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
			Engine.Choices.Count > 0 ? new[] { Engine.Choices.Dequeue() } : new string[0];

		public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
			Engine.Choices.Count > 0 ? Engine.Choices.Dequeue() : "";
	}
}
