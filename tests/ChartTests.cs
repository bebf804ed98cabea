using System.Linq;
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
}
