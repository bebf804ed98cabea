// Starts the game as the host does: the host's scene table and the stand-in frame loop, on a data folder of the
// test's own, with what a test needs to lay data in it.
using System;
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Run
{
	public static string NewData()
	{
		string data = Path.Combine(Path.GetTempPath(), "kangeki-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		return data;
	}

	public static void Start(string data, string scene = "SelectScene")
	{
		Engine.Reset();
		Engine.DataPath = data;
		Scenes.Register();
		Engine.LoadScene(scene);
		Engine.Step(1);
	}

	// The scene's active component of that type, as a button wired to it would reach it.
	public static T Find<T>() where T : Component =>
		Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault()
		?? Engine.Objects.SelectMany(g => g.GetComponents<T>()).First();

	// A silent 8-bit mono WAV of that length, the music a chart needs beside it.
	public static void Wav(string path, float seconds)
	{
		int rate = 8000, n = (int)(rate * seconds);
		using var w = new BinaryWriter(File.Create(path));
		w.Write("RIFF".ToCharArray()); w.Write(36 + n); w.Write("WAVEfmt ".ToCharArray());
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate); w.Write((short)1); w.Write((short)8);
		w.Write("data".ToCharArray()); w.Write(n); w.Write(Enumerable.Repeat((byte)128, n).ToArray());
	}

	public static void NoErrors() => Assert.Empty(Engine.Errors);
}
