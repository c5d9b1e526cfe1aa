/*
 * Pulses the CanvasGroup's alpha from 0 to 1 and back without end, restarting at 0 whenever the
 * component is enabled.
 */
using UnityEngine;

/// <summary>
/// フェードイン・アウトを常時繰り返すだだけの何の役に立つのかちょっとわからないコンポーネント
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/FadeCycle")]
[RequireComponent(typeof(CanvasGroup))]
public class cFadeCycle : MonoBehaviour
{
    CanvasGroup _target;
    CanvasGroup target
    {
        get
        {
            if (_target == null)
            {
                _target = GetComponent<CanvasGroup>();
            }
            return _target;
        }
    }

    float timeOffset;

    void OnEnable()
    {
        InitValue();
    }

    void Start()
    {
        InitValue();
    }

    void Update()
    {
        // Real time is used, so the pulse ignores Time.timeScale.
        float div = (Time.realtimeSinceStartup - timeOffset) * Mathf.PI / second;
        // Shifting the sine by -π/2 makes it start at 0; with second = 1, alpha peaks at 1 s and
        // returns to 0 at 2 s.
        float value = (Mathf.Sin(div - (Mathf.PI / 2)) + 1) / 2;
        target.alpha = value;
    }

    void InitValue()
    {
        timeOffset = Time.realtimeSinceStartup;
        target.alpha = 0.0f;
    }

    public float second = 1;
}
