using System;
using UnityEngine;
using Xunit;

// The camera (cCameraManager, cCameraMain with cTweenFOV / cTweenOrthoSize, cCamera,
// cBillboard), driven as the scene data drove it.
public class CameraTests : GameHost
{
	public CameraTests() { Open<cSceneCaution>("Caution"); }

	static cCameraManager Manager { get { return cSystem.CameraMgr; } }

	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, Text(expected) + " != " + Text(actual)); }
	static string Text(Vector3 v) { return "(" + v.x + ", " + v.y + ", " + v.z + ")"; }

	/// A scene's main camera: Camera, AudioListener and cCameraMain with its drag content.
	static cCameraMain SceneCamera(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		var main = go.AddComponent<cCameraMain>();
		var pointers = (Array)SceneData.Get(main, "m_PointerInfo");
		object pointer = Activator.CreateInstance(pointers.GetType().GetElementType(), true);
		SceneData.Set(pointer, "m_Content", SceneData.Child<RectTransform>(main, "Content"));
		pointers.SetValue(pointer, 0);
		return main;
	}

	[Fact]
	public void MainCameraTakesTheTagAndListenerAndFollowsTheTarget()
	{
		cCameraMain a = SceneCamera("CameraA"), b = SceneCamera("CameraB");
		Manager.SetMainCamera("CameraA");
		Assert.Same(a.gameObject, Manager.MainCamera);
		Assert.Same(a.GetComponent<Camera>(), Camera.main);
		Assert.Same(Manager.transform, a.transform.parent);

		Manager.SetMainCamera("CameraB", true, true);
		Assert.Same(b, Manager.pCameraMain);
		Assert.Same(b.GetComponent<Camera>(), Camera.main);
		Assert.False(a.GetComponent<Camera>().enabled);
		Assert.Equal("Untagged", a.tag);
		Assert.False(a.GetComponent<AudioListener>().enabled);
		Assert.True(b.GetComponent<AudioListener>().enabled);
		// The camera's listener replaces the sound manager's own; the sound stays audible.
		Assert.False(cSystem.AudioMgr.GetComponent<AudioListener>().enabled);
		Assert.Equal(1f, AudioListener.volume);
		Manager.SetMainCamera("NoSuchCamera");
		Assert.Same(b.gameObject, Manager.MainCamera);

		var target = new GameObject("target").transform;
		target.position = new Vector3(10f, 0f, -20f);
		int arrived = 0;
		Manager.AddMoveFinishEvent(() => arrived++);
		Manager.SetTarget(target, 0.2f, new Vector3(0f, 5f, 0f));
		Frames(5);
		Near(new Vector3(5f, 2.5f, -10f), Manager.AxisPosition);
		Assert.False(Manager.IsAxisMoveFinished);
		Frames(6);
		Near(new Vector3(10f, 5f, -20f), Manager.AxisPosition);
		Assert.True(Manager.IsAxisMoveFinished);
		Assert.Equal(1, arrived);
		Assert.Same(target, Manager.NowTarget);
		Near(Manager.AxisPosition + b.PosOffset, b.transform.position);

		target.position += Vector3.right;
		Frames(2);
		Near(new Vector3(11f, 5f, -20f), Manager.AxisPosition);
		Near(Manager.AxisPosition + b.PosOffset, b.transform.position);
		Assert.Equal(1, arrived);
	}

	[Fact]
	public void TargetsMoveAfterTheirDelayAverageTogetherAndShake()
	{
		cCameraMain main = SceneCamera("Main");
		Manager.SetMainCamera("Main");
		Transform a = new GameObject("a").transform, b = new GameObject("b").transform;
		a.position = new Vector3(4f, 0f, 0f);
		b.position = new Vector3(0f, 0f, 8f);

		// A time of 0 moves at once, after the delay.
		Manager.SetTarget(a, 0f, Vector3.zero, 0.1f);
		Frames(2);
		Near(Vector3.zero, Manager.AxisPosition);
		Frames(6);
		Near(a.position, Manager.AxisPosition);

		// Several targets: their average plus the offset.
		Manager.SetMultiTargetObj(a.gameObject, 0f, Vector3.up);
		Manager.SetMultiTargetObj(b.gameObject, 0f, Vector3.up);
		Frames(1);
		Near(new Vector3(2f, 1f, 4f), Manager.AxisPosition);
		Assert.Null(Manager.NowTarget);
		// A zero offset fits them on screen: the base offset times (zoom - 1), zoom at least its minimum.
		Manager.SetMultiOffset(new Vector3(0f, 10f, 0f), 2f);
		Manager.SetMultiTargetObj(a.gameObject, 0f, Vector3.zero);
		Frames(1);
		Near(new Vector3(2f, 10f, 4f), Manager.AxisPosition);

		// The shake flips and fades each physics step.
		Manager.SetTarget(a, 0f, Vector3.zero);
		Frames(2);
		Manager.SetShake(new Vector3(4f, 0f, 0f), 0.5f);
		float[] xs = new float[3];
		for (int i = 0; i < 3; i++) { Frames(1); xs[i] = Manager.AxisPosition.x; }
		Assert.Equal(new[] { 8f, 2f, 5f }, xs);

		// DisposeAll drops the cameras and targets and puts the axis back; a new camera can take over.
		Manager.DisposeAll();
		Near(Vector3.zero, Manager.AxisPosition);
		Assert.Null(Manager.NowTarget);
		Frames(1);
		Assert.True(main == null);
		cCameraMain next = SceneCamera("Next");
		Manager.SetMainCamera("Next");
		Assert.Same(next, Manager.pCameraMain);
	}

	[Fact]
	public void ADelayedSwitchCountsGameTimeOrRealTimeWhenTheTimeScaleIsIgnored()
	{
		cCameraMain a = SceneCamera("A"), b = SceneCamera("B");
		Manager.SetMainCamera("A");
		Manager.SetMainCamera("B", true, false, 0.5f, false);
		Frames(20);
		Assert.Same(a.gameObject, Manager.MainCamera);
		Frames(20);
		Assert.Same(b.gameObject, Manager.MainCamera);

		Time.timeScale = 0f;
		Manager.SetMainCamera("A", true, false, 0.1f, false);
		Frames(30);
		Assert.Same(b.gameObject, Manager.MainCamera);
		Manager.SetMainCamera("A", true, false, 0.1f, true);
		Assert.True(Until(() => Manager.MainCamera == a.gameObject, 3000, true));
	}

	[Fact]
	public void ZoomStepsDownThroughThreeLevelsAndWrapsToTheWidest()
	{
		cCameraMain main = SceneCamera("Zoom");
		Manager.SetMainCamera("Zoom");
		Frames(1);
		Camera camera = Manager.pCameraMain.pCamera;

		main.SetCameraZoom(1f);
		Assert.Equal(60f, camera.fieldOfView);
		// Levels 0.16, 0.58, 1: from 1 down to 0.58 (a field of view of 34.8).
		main.ChangeCameraZoom();
		Assert.NotNull(main.GetComponent<cTweenFOV>());
		Assert.True(Until(() => Math.Abs(camera.fieldOfView - 34.8f) < 0.01f, 3000, true));
		// Below the lowest level it goes back to the widest.
		main.SetCameraZoom(0.1f);
		main.ChangeCameraZoom();
		Assert.True(Until(() => Math.Abs(camera.fieldOfView - 60f) < 0.01f, 3000, true));

		// Orthographic: the size is a tenth of the field of view.
		camera.orthographic = true;
		main.SetCameraZoom(1f);
		Assert.Equal(6f, camera.orthographicSize, 4);
		main.ChangeCameraZoom();
		Assert.NotNull(main.GetComponent<cTweenOrthoSize>());
		Assert.True(Until(() => Math.Abs(camera.orthographicSize - 3.48f) < 0.01f, 3000, true));
	}

	[Fact]
	public void CameraKeepsItsDistanceToTheAxisAndBillboardsFaceTheirTarget()
	{
		// A plain cCamera made main: it stays between its near and far distance and looks at the axis.
		var go = new GameObject("Far");
		go.AddComponent<Camera>();
		go.AddComponent<cCamera>();
		go.transform.position = new Vector3(0f, 0f, -150f);
		Manager.SetMainCamera("Far");
		Frames(3);
		Near(new Vector3(0f, 0f, -100f), go.transform.position);
		Near(Vector3.forward, go.transform.forward);
		go.transform.position = new Vector3(0f, 0f, 0.5f);
		Frames(3);
		Near(new Vector3(0f, 0f, 1f), go.transform.position);

		// A billboard takes its target's facing and keeps its own roll unless told not to.
		var target = new GameObject("target").transform;
		target.rotation = Quaternion.Euler(30f, 45f, 0f);
		var board = new GameObject("board").AddComponent<cBillboard>();
		board.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
		board.Target = target;
		Frames(1);
		Near(target.forward, board.transform.forward);
		Assert.Equal(20f, board.transform.eulerAngles.z, 2);
		board.IsDisableRotateZ = true;
		Frames(1);
		Assert.Equal(0f, board.transform.eulerAngles.z, 2);
	}
}
