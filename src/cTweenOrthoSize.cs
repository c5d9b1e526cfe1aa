/**
	@file	TweenOrthoSize.cs
	@brief	カメラのオーソグラフィックサイズによるトゥイーン
*/
using UnityEngine;

/*
 * @brief	    Tween OrthoSize: the camera's orthographic size
 * @class	    cTweenOrthoSize
 */
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenOrthoSize")]
public class cTweenOrthoSize : cTweenCameraValue<cTweenOrthoSize>
{
	protected override float GetValue(Camera camera) { return camera.orthographicSize; }
	protected override void SetValue(Camera camera, float value) { camera.orthographicSize = value; }
}
