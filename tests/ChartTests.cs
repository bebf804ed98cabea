using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class ChartTests
{
	// What the editor saves (Field.SaveToJson0400) is the chart KNGKLoader gives the play and the song list.
	[Fact]
	public void EditorSaveLoadsIntoChart()
	{
		string data = Run.NewData();
		string path = User.Chart(data, "tempo", "Tempo Song", new[] { 192, 480 }, new[] { 288 }, new[] { (384, 180), (960, 90) });
		Run.NoErrors();

		var chart = new Chart(path, new PlayOptions(5f));
		Assert.Equal("Tempo Song", chart.Headers["TITLE"]);
		Assert.Equal("Artist tempo", chart.Headers["ARTIST"]);
		Assert.Equal("7", chart.Headers["PLAYLEVEL"]);
		Assert.Equal(new[] { (4f, 0), (6f, 25), (10f, 0) }, chart.Notes.Select(n => (n.Position, n.Kind)).OrderBy(n => n.Item1));
		// Each tempo change stands at its bar position (z / 48 beats), in the judge list and the play's list.
		var tempos = new[] { (8f, 180f), (20f, 90f) };
		Assert.Equal(tempos, chart.JusticeBpmChanges.Where(b => b.Beat > 0).Select(b => (b.Beat, b.Bpm)));
		Assert.Equal(tempos, chart.BpmChanges.Where(b => b.Beat > 0).Select(b => (b.Beat, b.Bpm)));
		// 2 s to the first note at 120 BPM; 8 beats at 120, then 2 at 180 before the note at beat 10.
		float[] seconds = chart.Notes.Select(n => n.StartSec).OrderBy(a => a).ToArray();
		Assert.Equal(2f, seconds[0], 3);
		Assert.Equal(3f, seconds[1], 3);
		Assert.Equal(4f + 2f / 3f, seconds[2], 3);
	}

	// A note on a rail of only its two ends (x 48 at z 0 and at the end of the field) stands on the rail, not at x 0.
	[Fact]
	public void NoteOnARailOfTwoPointsTakesItsX()
	{
		string path = User.FirstSong(Run.NewData());
		var json = JObject.Parse(File.ReadAllText(path));
		var end = (JObject)json["lanes"][0]["points"].Last;
		end["x"] = 48;
		json["lanes"][0]["points"] = new JArray(new JObject { ["x"] = 48, ["y"] = 1, ["z"] = 0, ["line"] = true, ["curve"] = 1 }, end);
		json["notes"][1]["lane"] = 1;
		File.WriteAllText(path, json.ToString());
		var chart = new Chart(path, new PlayOptions(5f));
		Assert.Equal(48f / Chart.NoteWidthUnit, chart.Notes.Single(n => n.Kind == 1).X);
	}
}
