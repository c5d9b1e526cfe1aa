/**
	@file	TweenFOV.cs
	@brief	カメラの視野角によるトゥイーン
*/
using UnityEngine;

/*
 * @brief	    Tween FOV: the camera's field of view
 * @class	    cTweenFOV
 */
[AddComponentMenu("Scripts/Behaviour/UserInterface/TweenFOV")]
public class cTweenFOV : cTweenCameraValue<cTweenFOV>
{
	protected override float GetValue(Camera camera) { return camera.fieldOfView; }
	protected override void SetValue(Camera camera, float value) { camera.fieldOfView = value; }
}
