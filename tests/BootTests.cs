using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The boot of System from the first scene, and scene changes.
public class BootTests : GameHost
{
	[Fact]
	public void CautionBootsSystemWithItsManagersAndSettings()
	{
		var caution = Open<cSceneCaution>("Caution");

		GameObject system = GameObject.Find("System");
		var managers = system.GetComponentsInChildren<cMonoBehaviourEx>(true).Where(m => m.transform.parent == system.transform).ToList();
		Assert.Equal(23, managers.Count);
		Assert.Same(caution, cSystem.SceneCtrl.Scene);
		Assert.NotNull(cSystem.TransparencyImage.Sprite);
		Assert.Equal(2, cSystem.ConnectMgr.AutoRetryCount);
		Assert.Equal("はい", Localize.S("button_yes"));
		// The default volumes (GlobalSetting) reach the mixer as dB: 0.8 * 80 - 80.
		Assert.Equal(0.8f, cSystem.AudioMgr.GetVolume(cAudioManager.eSoundType.BGM), 3);
		Assert.Contains("TRANSITION", caution.GetComponent<PlayMakerFSM>().SentEvents);

		// The device's back key, held for some frames, sends BACK once.
		int back = caution.GetComponent<PlayMakerFSM>().SentEvents.Count(e => e == "BACK");
		try
		{
			Input.HeldKeys.Add(KeyCode.Escape);
			Frames(3);
		}
		finally { Input.HeldKeys.Clear(); }
		Assert.Equal(back + 1, caution.GetComponent<PlayMakerFSM>().SentEvents.Count(e => e == "BACK"));
	}

	[Fact]
	public void LoadSceneGoesThroughTransitionAndImmediateLoadsDirectly()
	{
		var caution = Open<cSceneCaution>("Caution");
		var leftBehind = new GameObject("left behind");

		cSystem.SceneCtrl.LoadScene("Title");
		Frames(3);
		Assert.Equal("Transition", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(caution == null);
		Assert.True(leftBehind == null);
		var transition = cSystem.SceneCtrl.Scene as cSceneTransition;
		Assert.NotNull(transition);
		// The Transition graph calls CommonOnTo on TO_TITLE: the target loads in the background and
		// is shown by Transition().
		Assert.Contains("TO_TITLE", transition.GetComponent<PlayMakerFSM>().SentEvents);
		transition.CommonOnTo();
		Frames(2);
		Assert.Equal("Transition", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		cSystem.SceneCtrl.Transition();
		Frames(2);
		Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("Caution", cSystem.SceneCtrl.PrevSceneName);

		Utils.FastLoadScene(cSystem.SceneCtrl, "Caution");
		Frames(2);
		Assert.IsType<cSceneCaution>(cSystem.SceneCtrl.Scene);
		Assert.Equal("Title", cSystem.SceneCtrl.PrevSceneName);
		Assert.Single(Object.FindObjectsOfType<cSystem>());
	}
}
