/*
 * A dropdown that plays the click sound when opened and on each value change. After the list
 * opens, it scrolls the list to the selected option, or to the option that onDropFocus maps it to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップリスト
/// </summary>
public class cDropdownEx : Dropdown
{
    public System.Func<int, int> onDropFocus;
    
    protected override void Start()
    {
        base.Start();

        onValueChanged.AddListener(delegate
            {
                CommonResource.PlayClick();
            });
    }

    protected override GameObject CreateDropdownList(GameObject template)
    {
        CommonResource.PlayClick();

        GameObject obj = base.CreateDropdownList(template);
        StartCoroutine(SetScrollPositionToValue(obj));
        return obj;
    }

    IEnumerator SetScrollPositionToValue(GameObject go)
    {
        // Waits a frame so the created list is laid out before scrolling.
        yield return null;

        int target = onDropFocus == null ? value : onDropFocus(value);

        ScrollRect scrollrect = go.GetComponent<ScrollRect>();
        if (scrollrect != null)
        {
            int max = options.Count;
            if (1 < max)
            {
                // A position of 1 is the top: with 11 options and target 5, the position is 1 -
                // 5/10 = 0.5.
                scrollrect.verticalNormalizedPosition = 1.0f * (1.0f - ((float)target / (max - 1)));
            }
        }
    }
}
