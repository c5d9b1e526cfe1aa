/*
 * Tracks progress from 0 to a fixed master total, split into sections. StartSection sets a span
 * ahead of now and a step size, and Next moves one step without passing the section end.
 * FinishSection and Finish jump to the section end or to the total. Each move raises
 * onValueChanged with now divided by master.
 */
using UnityEngine;

public class ProgressValue
{
    private const float EPS = 0.00001f;

    private readonly float master;
    private float now;
    private float step;
    private float sectionMax;
    private float sectionMin;

    public ValueChangedEvent onValueChanged = new ValueChangedEvent();
    public class ValueChangedEvent : UnityEngine.Events.UnityEvent<float> { }

    public ProgressValue(float max)
    {
        this.master = max;
        this.now = 0;
        this.step = 1.0f;
        this.sectionMax = max;

        this.onValueChanged.Invoke(this.proportion);
    }

    public float proportion { get { return this.now / this.master; } }
    public int remainSectionCount
    {
        get
        {
            var diff = this.sectionMax - this.now;
            // A gap under EPS counts as done, so float rounding does not report a leftover step.
            if (diff < EPS) { return 0; }
            // For example, with sectionMax 10, now 4 and step 2 there are 3 steps left; the cast
            // drops any fraction.
            return (int)(diff / this.step);
        }
    }

    public void Next()
    {
        this.now = Mathf.Clamp(this.now + this.step, 0, this.sectionMax);

        this.onValueChanged.Invoke(this.proportion);
    }

    public void Finish()
    {
        this.now = this.master;

        this.onValueChanged.Invoke(this.proportion);
    }

    /// <summary>
    /// 今のセクション中の進捗度を終点にして、セクションを進める
    /// </summary>
    public void FinishSection()
    {
        this.now = this.sectionMax;

        this.onValueChanged.Invoke(this.proportion);
    }

    /// <summary>
    /// 進捗セクションに入る
    /// </summary>
    /// <param name="sectionValue">セクションの長さと区間の長さの比</param>
    /// <param name="masterSize">マスター上での大きさ</param>
    public void StartSection(float sectionValue, float masterSize)
    {
        if (this.now + EPS >= this.master)
        {
            return;
        }

        // The span is capped at what remains, so a section never passes master. For example,
        // master 100, now 80 and masterSize 50 give a span of 20, and sectionValue 4 then gives a
        // step of 5.
        masterSize = Mathf.Min(masterSize, this.master - this.now);
        this.step = masterSize / sectionValue;
        this.sectionMax = this.now + masterSize;
        this.sectionMin = this.now;
    }

    /// <summary>
    /// 進捗セクションに入る
    /// マスター終了までのすべてをセクションとする
    /// </summary>
    /// <param name="sectionValue">セクションの長さと区間の長さの比</param>
    public void StartSection(float sectionValue)
    {
        if (this.now + EPS >= this.master)
        {
            return;
        }

        StartSection(sectionValue, this.master - this.now);
    }

    /// <summary>
    /// 進捗率によるセクションの再計算
    /// <para>セクション内での進捗率を変化させる</para>
    /// </summary>
    public void RestepSection(float sectionValue)
    {
        if (this.now + EPS >= this.sectionMax)
        {
            return;
        }

        var diff = this.sectionMax - this.now;
        // Spreads what is left of the section over sectionValue new steps and keeps sectionMax
        // unchanged.
        this.step = diff / sectionValue;
    }

    /// <summary>
    /// セクションの進捗により、マスターの進捗比率を設定する
    /// <para>現在の飽和進捗より大きい数値しか反映されない</para>
    /// </summary>
    public void SetProportionOfSectionWhenProgressive(float prop)
    {
        prop = Mathf.Clamp01(prop);
        var m = Mathf.Lerp(this.sectionMin, this.sectionMax, prop);
        // Only forward moves are kept, so a lower reported proportion never moves progress back.
        if (m > this.now)
        {
            this.now = m;
        }

        this.onValueChanged.Invoke(this.proportion);
    }
}
