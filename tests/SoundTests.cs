using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// Sounds through cAudioManager, cSystemSEManager and the sound components.
public class SoundTests : GameHost
{
	public SoundTests() { Open<cSceneCaution>("Caution"); }

	static cAudioManager Audio { get { return cSystem.AudioMgr; } }

	// A sound built the way scene data holds one: an AudioSource with a clip and no mixer group.
	static AudioSource Source(string name, float seconds, bool loop = false)
	{
		var source = new GameObject(name).AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = loop;
		source.clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
		return source;
	}

	[Fact]
	public void ClickedSoundPlaysByItsRegisteredNameAndIsReleasedWhenFinished()
	{
		int finished = 0;
		Audio.AddPlayFinishEvent(() => finished++);
		Audio.RegisterDirect(Source("se_test", 0.1f));
		var button = new GameObject("button").AddComponent<cPlaySound>();
		button.SoundName = "se_test";
		button.IsFinishedDestroy = true;
		int id = -1;
		button.AddPlayEvent(played => id = played);

		// Only the configured trigger (Click by default) plays.
		button.OnPointerDown(null);
		Assert.Equal(-1, id);
		button.OnPointerClick(null);
		Assert.NotEqual(-1, id);
		Assert.True(Audio.IsPlaying(id));

		int click = Audio.Play(CommonResource.Audio.ClickSePath);
		Assert.Equal(0.2f, Audio.GetSoundEndTime(click), 3);
		Frames(8);
		Assert.True(Audio.IsPlaying(click));
		Assert.False(Audio.IsPlaying(id));
		// The ReleaseSound notice reached the button, which destroys itself when told to.
		Assert.True(button == null);
		Frames(6);
		Assert.False(Audio.IsPlaying(click));
		Assert.Equal(2, finished);
		Assert.Empty(Audio.GetComponentsInChildren<AudioSource>());
		Assert.Equal(-1, Audio.Play("Prefab/Audio/SE/no_such_sound"));
	}

	[Fact]
	public void PerIdControlsThePlayLimitAndDisposeAll()
	{
		AudioSource source = Source("loop", 1f, true);
		int id = Audio.Play(source, 0f);
		Audio.SetPitch(id, 2f);
		Audio.SetVolume(id, 0.3f);
		Frames(15);
		Assert.Equal(0.5f, Audio.GetPlayTime(id), 2);
		Assert.Equal(0.3f, Audio.GetVolume(id), 3);

		// A paused sound keeps its id and position until resumed.
		Audio.Pause(id);
		Frames(5);
		Assert.False(Audio.IsPlaying(id));
		Audio.Resume(id);
		Assert.True(Audio.IsPlaying(id));
		Assert.Equal(0.5f, Audio.GetPlayTime(id), 2);

		// 30 sounds at once at most; the 31st is refused and its copy not kept.
		var ids = Enumerable.Range(0, 30).Select(_ => Audio.Play(CommonResource.Audio.ClickSePath)).ToList();
		Assert.Equal(-1, ids.Last());
		Assert.DoesNotContain(-1, ids.Take(29));
		Frames(1);
		Assert.Equal(30, Audio.GetComponentsInChildren<AudioSource>().Length);

		Audio.Stop(id);
		Frames(1);
		Assert.False(Audio.IsPlaying(id));
		Assert.True(source == null);

		// A scene change (DisposeAll) forgets the registered sources; the BGM plays on, for the next
		// scene's BGM to crossfade from.
		int bgm = Audio.PlayBGM(CommonResource.Audio.TitleBgmPath);
		Audio.RegisterDirect(Source("registered", 1f));
		Audio.DisposeAll();
		Frames(1);
		Assert.True(Audio.IsPlaying(bgm));
		Assert.False(Audio.IsRegister("registered"));
	}

	[Fact]
	public void BgmCrossfadesFadesAndStops()
	{
		// Boot set the BGM group to the default 0.8.
		int first = Audio.PlayBGM(CommonResource.Audio.TitleBgmPath);
		Assert.Equal(0.8f, Audio.GetVolume(first), 3);
		int second = Audio.PlayBGM(CommonResource.Audio.TitleBgmPath, 1f);
		Frames(30);
		Assert.Equal(0.4f, Audio.GetVolume(first), 2);
		Assert.Equal(0.4f, Audio.GetVolume(second), 2);
		Frames(31);
		Assert.Equal(0f, Audio.GetVolume(first), 3);
		Assert.Equal(0.8f, Audio.GetVolume(second), 3);

		// A BGM without a fade, during a crossfade, plays at once at full volume.
		int third = Audio.PlayBGM(CommonResource.Audio.TitleBgmPath, 1f);
		Frames(10);
		int fourth = Audio.PlayBGM(CommonResource.Audio.TitleBgmPath);
		Frames(1);
		Assert.False(Audio.IsPlaying(third));
		Assert.Equal(0.8f, Audio.GetVolume(fourth), 3);

		Audio.FadeBGM(0.5f, 0.5f);
		Frames(31);
		Assert.Equal(0.4f, Audio.GetVolume(fourth), 3);
		Audio.StopBgm();
		Frames(1);
		Assert.False(Audio.IsPlaying(fourth));

		// A BGM that can't be had, by name or as a source, plays nothing and throws nothing.
		Assert.Equal(cAudioManager.ID_NONE, Audio.PlayBGM("Prefab/Audio/BGM/none"));
		Assert.Equal(cAudioManager.ID_NONE, Audio.PlayBGM((AudioSource)null));
	}

	[Fact]
	public void PlayBgmComponentFadesByItsFadeTimeAfterItsDelay()
	{
		Audio.PlayBGM(CommonResource.Audio.TitleBgmPath);
		var player = new GameObject("bgm").AddComponent<cPlayBGM>();
		player.SoundName = CommonResource.Audio.TitleBgmPath;
		player.FadeTime = 0.5f;
		player.Delay = 1f;
		int id = -1;
		player.AddPlayEvent(played => id = played);
		player.Play();

		Frames(31);
		Assert.Equal(0f, Audio.GetPlayTime(id));
		Assert.Equal(0.8f, Audio.GetVolume(id), 3);
		Frames(40);
		Assert.True(Audio.GetPlayTime(id) > 0f);
	}

	[Fact]
	public void GroupVolumesMuteSnapshotAndListener()
	{
		AudioMixer mixer = Resources.Load<AudioMixer>("Audio/Master");
		Audio.SetVolume(cAudioManager.eSoundType.SE, 0.5f);
		Assert.True(mixer.GetFloat("SE", out float db));
		Assert.Equal(-40f, db);
		Assert.Equal(0.5f, Audio.GetVolume(cAudioManager.eSoundType.SE));

		Audio.SetMute(cAudioManager.eSoundType.SE);
		Assert.Equal(0f, Audio.GetVolume(cAudioManager.eSoundType.SE));
		Audio.ResumeMute(cAudioManager.eSoundType.SE);
		Audio.ResumeMute(cAudioManager.eSoundType.SE);
		Assert.Equal(0.5f, Audio.GetVolume(cAudioManager.eSoundType.SE));
		Audio.ResetVolume();
		Assert.Equal(1f, Audio.GetVolume(cAudioManager.eSoundType.SE));

		Audio.ChangeSnapshot(cAudioManager.eSnapshot.Main);
		Audio.ChangeSnapshot(cAudioManager.eSnapshot.Transition, 0.5f);
		var active = typeof(AudioMixer).GetProperty("activeSnapshot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		Assert.Equal("Transition", ((AudioMixerSnapshot)active.GetValue(mixer)).name);

		Audio.ActiveListener(false);
		Assert.Equal(0f, AudioListener.volume);
		Audio.ActiveListener(true);
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void SystemClickSoundRestartsFromTheBeginning()
	{
		// Boot loaded the click (CommonResource.LoadOnInit).
		AudioSource click = cSystem.SystemSEMgr.GetComponentsInChildren<AudioSource>().Single();
		CommonResource.PlayClick();
		Frames(6);
		Assert.True(click.isPlaying);
		Assert.Equal(0.1f, click.time, 2);
		CommonResource.PlayClick();
		Assert.Equal(0f, click.time);
		Frames(13);
		Assert.False(click.isPlaying);

		cSystem.SystemSEMgr.Load(CommonResource.Audio.ClickSePath);
		cSystem.SystemSEMgr.Play("Prefab/Audio/SE/not_loaded");
		Assert.Single(cSystem.SystemSEMgr.GetComponentsInChildren<AudioSource>());
	}
}
