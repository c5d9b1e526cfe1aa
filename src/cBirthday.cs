/*
 * Lets the user pick a birthday with three dropdowns whose option 0 is blank, meaning that part is
 * unset. A three-character mask records which parts are set: 'Y', 'M' and 'D' mark set parts and
 * '.' marks unset ones, for example "Y.D" when the month is blank. SetDate writes a date and mask
 * into the dropdowns and keeps them as the fallback. GetDate reads them back, fills blanks with
 * defaults and rebuilds the mask. Changing the year or month rebuilds the day list to the length
 * of that month.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class cBirthday : cMonoBehaviourEx
{
    const int YearMin = 1900;
    /// <summary>
    /// The last year offered is the current year minus this value.
    /// </summary>
    const int YearMaxDecFromNow = 17;
    /// <summary>
    /// Used in place of a blank year; it is a leap year, so a blank year still allows 29 February.
    /// </summary>
    const int DefaultYear = 1904;

    const char MaskYear = 'Y';
    const char MaskMonth = 'M';
    const char MaskDay = 'D';
    const char MaskNone = '.';

    const string AllNoneMask = "...";

    public struct ValueTuple
    {
        public DateTime date;
        public string mask;

        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <returns>日付文字列</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Parts missing from the mask print as dashes rather than the stored date.
            sb.Append(HasMask(mask, MaskYear) ? date.Year.ToString() : "----");
            sb.Append("年");
            sb.Append(HasMask(mask, MaskMonth) ? date.Month.ToString() : "--");
            sb.Append("月");
            sb.Append(HasMask(mask, MaskDay) ? date.Day.ToString() : "--");
            sb.Append("日");

            return sb.ToString();
        }
    }

    [SerializeField]
    Dropdown yearDropdown;

    [SerializeField]
    Dropdown monthDropdown;

    [SerializeField]
    Dropdown dayDropdown;

    /// <summary>
    /// Returned by GetDate when the selected parts make no valid date; SetDate replaces it.
    /// </summary>
    ValueTuple defaultValue = new ValueTuple() { date = new DateTime(DefaultYear, 1, 1), mask = AllNoneMask };

    /// <summary>
    /// 起動時に一度だけ呼ばれる
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        DateTime now = DateTime.Now;
        // Each list begins with a blank option, so a number n sits at index n - min + 1; the year
        // YearMin + 50 is at index 51.
        SetRange(yearDropdown, YearMin, now.Year - YearMaxDecFromNow);
        SetRange(monthDropdown, 1, 12);
        SetRange(dayDropdown, 1, 31);

        cDropdownEx dropdown = yearDropdown as cDropdownEx;
        if (dropdown != null)
        {
            dropdown.onDropFocus = delegate(int value)
                {
                    // When no year is chosen, the opened list scrolls as if option 90 were
                    // selected instead of the blank top.
                    return value != 0 ? value : 90;
                };
        }
    }

    /// <summary>
    /// 年変更
    /// </summary>
    /// <param name="value">現在の値</param>
    public void OnYearValueChanged(int value)
    {
        RefreshDayRange();
    }

    /// <summary>
    /// 月変更
    /// </summary>
    /// <param name="value">現在の値</param>
    public void OnMonthValueChanged(int value)
    {
        RefreshDayRange();
    }

    /// <summary>
    /// 日変更
    /// </summary>
    /// <param name="value">現在の値</param>
    public void OnDayValueChanged(int value)
    {
    }

    /// <summary>
    /// 日付設定
    /// </summary>
    /// <param name="date">日付</param>
    public void SetDate(DateTime date, string mask)
    {
        defaultValue = new ValueTuple() { date = date, mask = mask };
        SetValueWithMask(yearDropdown, date.Year - YearMin, mask, MaskYear);
        SetValueWithMask(monthDropdown, date.Month - 1, mask, MaskMonth);
        // The day list is resized for the new year and month before the day is set, so a day such
        // as 31 is clamped by SetNativeValue only when the month is shorter.
        RefreshDayRange();
        SetValueWithMask(dayDropdown, date.Day - 1, mask, MaskDay);
    }

    /// <summary>
    /// 日付取得
    /// </summary>
    /// <returns>日付</returns>
    public ValueTuple GetDate()
    {
        // new DateTime throws ArgumentOutOfRangeException for an impossible date; in that case
        // defaultValue is returned.
        try
        {
            int y = GetValue(yearDropdown, YearMin, DefaultYear);
            int m = GetValue(monthDropdown, 1, 1);
            int d = GetValue(dayDropdown, 1, 1);

            return new ValueTuple()
            {
                date = new DateTime(y, m, d),
                mask = CreateMask(ExistsValue(yearDropdown), ExistsValue(monthDropdown), ExistsValue(dayDropdown)),
            };
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        return defaultValue;
    }

    /// <summary>
    /// マスクを考慮したプロパティ設定
    /// </summary>
    /// <param name="target">対象</param>
    /// <param name="value">値</param>
    /// <param name="mask">マスク</param>
    /// <param name="code">コード</param>
	static void SetValueWithMask(Dropdown target, int value, string mask, char code)
    {
        if (HasMask(mask, code))
        {
            SetNativeValue(target, value + 1);
        }
        else
        {
            SetNativeValue(target, 0);
        }
    }

    /// <summary>
    /// 値があるかチェック
    /// </summary>
    /// <param name="target">対象</param>
    /// <returns>値があればtrue</returns>
    static bool ExistsValue(Dropdown target)
    {
        return target.value > 0;
    }

    /// <summary>
    /// 値取得
    /// </summary>
    /// <param name="target">対象</param>
    /// <param name="offset">オフセット</param>
    /// <param name="defval">default値(負数の場合、状態を潰すため)</param>
    /// <returns>値</returns>
    static int GetValue(Dropdown target, int offset, int defval)
    {
        if (ExistsValue(target))
        {
            // Undoes the blank slot: month option 3 gives 3 - 1 + 1 = 3.
            return target.value - 1 + offset;
        }
        else
        {
            return defval;
        }
    }

    /// <summary>
    /// 日の値を再生成
    /// </summary>
    void RefreshDayRange()
    {
        int year = GetValue(yearDropdown, YearMin, DefaultYear);
        int month = GetValue(monthDropdown, 1, 1);

        int count = DateTime.DaysInMonth(year, month);
        // options.Count - 1 is the last day number listed, since option 0 is blank.
        int max = dayDropdown.options.Count - 1;
        // For example, with 31 days listed and February chosen with a blank year,
        // DaysInMonth(1904, 2) is 29, so the two options from index 30 are removed and a selected
        // 31 is clamped to 29.
        if (max < count)
        {
            AddRange(dayDropdown, max + 1, count);
        }
        else if (max > count)
        {
            dayDropdown.options.RemoveRange(count + 1, max - count);
            SetNativeValue(dayDropdown, dayDropdown.value);
        }
    }

    /// <summary>
    /// 範囲を指定して文字列リスト設定
    /// </summary>
    /// <param name="target">対象</param>
    /// <param name="min">から</param>
    /// <param name="closedMax">までを指定</param>
    static void SetRange(Dropdown target, int min, int closedMax)
    {
        target.options.Clear();
        // The blank option at index 0 stands for an unset part.
        target.options.Add(new Dropdown.OptionData() { text = string.Empty });
        AddRange(target, min, closedMax);
    }

    /// <summary>
    /// 範囲を指定して文字列リスト追加
    /// </summary>
    /// <param name="target">対象</param>
    /// <param name="min">から</param>
    /// <param name="closedMax">までを指定</param>
	static void AddRange(Dropdown target, int min, int closedMax)
    {
        for (int i = min; i <= closedMax; ++i)
        {
            target.options.Add(new Dropdown.OptionData() { text = i.ToString() });
        }
    }

    /// <summary>
    /// マスク作成
    /// </summary>
    /// <param name="year">年を含める場合はtrue</param>
    /// <param name="month">月を含める場合はtrue</param>
    /// <param name="day">日を含める場合はtrue</param>
	static string CreateMask(bool year, bool month, bool day)
    {
        StringBuilder builder = new StringBuilder();
        AddMask(builder, year, MaskYear);
        AddMask(builder, month, MaskMonth);
        AddMask(builder, day, MaskDay);

        return builder.ToString();
    }

    /// <summary>
    /// マスク追加
    /// </summary>
    /// <param name="builder">対象のビルダー</param>
    /// <param name="exist">存在しているならtrue</param>
    /// <param name="code">マスクコード</param>
	static void AddMask(StringBuilder builder, bool exist, char code)
    {
        if (exist)
        {
            builder.Append(code);
        }
        else
        {
            // A part that is not set is marked with '.', so the mask always has three characters.
            builder.Append(MaskNone);
        }
    }

    /// <summary>
    /// マスクのチェック
    /// </summary>
    /// <param name="mask">対象のマスク</param>
    /// <param name="code">コード</param>
    /// <returns>存在しているならtrue</returns>
	static bool HasMask(string mask, char code)
    {
        // Only the presence of the letter counts; its position in the mask is not checked.
        return mask.IndexOf(code) >= 0;
    }

    /// <summary>
    /// ４連ドロップダウンでも値変更通知が飛ばないバグがあるので、
    /// Dirtyフラグを立てずに直接値変更を行う。
    /// </summary>
    /// <param name="target">対象</param>
    /// <param name="value">値</param>
    static void SetNativeValue(Dropdown target, int value)
    {
        // The index is clamped to the options present, and the caption text is written directly
        // instead of through a refresh.
        target.value = Mathf.Clamp(value, 0, target.options.Count - 1);
        target.captionText.text = target.options[target.value].text;
    }
}
