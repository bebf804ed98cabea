using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
	// A key rebound in the key config is saved at once; after a restart the play reacts to it and no
	// longer to the old key.
	[Fact]
	public void ReboundKeyUsedByNextPlayAfterRestart()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.AutoOff(data);
		Run.Start(data);
		Run.Find<KeyConfig>().WaitingEnable("SIDE1");
		User.Press(KeyCode.A, 2);
		User.NewProcess();
		// LeftShift 3 frames early would have hit the first note; A on time hits it now.
		User.Play(data, 0, KeyCode.S, (178, KeyCode.LeftShift), (181, KeyCode.A));
		Assert.Equal(KeyCode.A, InputCtrl.keys[KANGEKI.ButtonId.SIDE1]);
		Assert.Equal((1, 0, 4), (Scorer.judgeCounts[JudgeType.Kangeki], Scorer.judgeCounts[JudgeType.Geki], Scorer.judgeCounts[JudgeType.Miss]));
		Run.NoErrors();
	}

	// A frame-rate setting chosen in the settings panel is saved and applied again after a restart.
	[Fact]
	public void VSyncSettingSurvivesRestart()
	{
		string data = Run.NewData();
		User.NewProcess();
		Run.Start(data);
		((Dropdown)User.Get(Run.Find<Setting>(), "ddVsync")).value = (int)Setting.FrameRateMode.FPS90;
		Run.Find<Setting>().ChangeVSync();
		Run.Find<SelectorCtrl>().SaveSettings();
		User.NewProcess();
		Application.targetFrameRate = -1;
		Run.Start(data);
		Assert.Equal((int)Setting.FrameRateMode.FPS90, ((Dropdown)User.Get(Run.Find<Setting>(), "ddVsync")).value);
		Assert.Equal(90, Application.targetFrameRate);
		Run.NoErrors();
	}
}
