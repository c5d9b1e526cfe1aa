/*
 * Shows a short-lived on-screen debug message. show finds the scene object named DebugToast or
 * creates it from a Resources prefab. Setup then appends the text and restarts a three-second
 * lifetime, which Update checks against real time before destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugToast : MonoBehaviour
{
    private const string PrefabName = "prefab/DebugToast";
    private const string ObjectName = "DebugToast";
    private const float LifeTime = 3.0f;
    private const int MaxText = 256;

    private float remaintime;

    void Setup(string text, bool clear)
    {
        this.remaintime = Time.realtimeSinceStartup + LifeTime;
        var views = this.GetComponentInChildren<Text>();

        var currentText = views.text;
        // Unless clear is set, the new text goes on a new line below what is already shown.
        if (!string.IsNullOrEmpty(currentText) && !clear)
        {
            text = currentText + "\n" + text;
        }

        // Only the last 256 characters are kept, so the newest lines stay visible; for example,
        // 300 characters lose their first 44.
        if (text.Length > MaxText)
        {
            text = text.Substring(text.Length - MaxText);
        }

        views.text = text;
    }

    void Update()
    {
        // StopWatchだとこれのために確保するのが面倒なので。
        if (Time.realtimeSinceStartup > this.remaintime)
        {
            Destroy(this.gameObject);
        }
    }

    public static void show(string text, bool clear = false)
    {
        var instance = GameObject.Find(ObjectName);
        if (instance == null)
        {
            var prefab = Resources.Load<GameObject>(PrefabName);
            instance = Utils.InstantiateWithParent(prefab, null);
            instance.name = ObjectName;
        }

        var comp = instance.GetComponent<DebugToast>();
        comp.Setup(text, clear);
    }
}
