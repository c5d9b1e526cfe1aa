/// <summary>
/// Priorities of the callers that block touches on the scene (cScene.EnableIgnoreTouchArea).
/// </summary>
public static class IgnoreTouchTask
{
	public const int Indicator = 1;
}
