/*
 * Keeps the text history as a column of text entries under a scroll view's content. The Add
 * methods append to the current entry or start a new one from the template. Open lays out only the
 * entries added since the last layout, sizes the content and scrolls to the newest text. ClearText
 * resets both the entries and that layout position.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class cNovelBackLog : cMonoBehaviourEx
{
    public ScrollRect view;
    public HyphenationJpn textTemplate;
    public UnityEvent onClose;
    
    private HyphenationJpn current;
    private int lastIndex;
    /// <summary>
    /// A value of -1 marks the gap as not yet computed.
    /// </summary>
    private float _blockOffset = -1f;

    private float blockOffset
    {
      get {
        if (_blockOffset < 0f) {
          var text = textTemplate.GetComponent<Text>();
          // The extra height from line spacing: with fontSize 30 and lineSpacing 1.2, the gap is
          // 30 × 0.2 = 6.
          _blockOffset = text.fontSize * (text.lineSpacing - 1);
        }
        return _blockOffset;
      }
    }
    
    public void AddText(string text)
    {
        if (current == null)
        {
            // Text arriving with no open entry starts one, so the first AddText after ClearText
            // works.
            AddNewComponent();
        }
        current.text += text;
    }

    public void AddNewLine()
    {
        AddNewComponent();
    }

    public void AddNewPage()
    {
        AddNewComponent();
        current.text += "\n";
    }

    public void AddName(string name)
    {
        AddNewComponent();
        // The name line opens a new entry, and the spoken text that follows is appended to the
        // same entry.
        current.text += name + "\n";
    }

    public void AddSelected(string value)
    {
        AddNewComponent();
        current.text += string.Format("\n>> {0}\n\n", value);
    }

    private void AddNewComponent()
    {
        current = Instantiate(textTemplate);
        current.SafeSetParent(view.content);
        current.SafeSetActivate(true);
    }

    public void ClearText()
    {
        // Resetting lastIndex makes the next Open lay out from the top again.
        current = null;
        lastIndex = 0;
        for (int i = 0, iMax = view.content.childCount; i < iMax; i++)
        {
            Destroy(view.content.GetChild(i).gameObject);
        }
    }

    public void Open()
    {
        this.SafeSetActivate(true);
        var size = view.content.childCount;
        if (size > 0)
        {
            // Layout resumes at the bottom of the entry before lastIndex, or at 0 when lastIndex
            // is 0.
            var top = GetBottomByViewContentChildren(lastIndex-1);
            for (var i = lastIndex; i < size; i++)
            {
                var item = view.content.GetChild(i);
                var height = item.GetComponent<Text>().preferredHeight + blockOffset;
                var rect = item as RectTransform;
                // Zero offsets stretch each entry across the content width before its y position
                // and height are set.
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
                rect.SetAnchoredPositionY(top);
                rect.SetSizeDeltaY(height);
                top -= height;
            }
            // The last entry is laid out again on the next Open, because later AddText calls may
            // have lengthened it.
            lastIndex = size - 1;
            (view.content.transform as RectTransform).SetSizeDeltaY(-GetBottomByViewContentChildren(lastIndex));
        }
        // 0 is the bottom of the scroll range, where the newest text is.
        view.verticalNormalizedPosition = 0;
    }

    private float GetBottomByViewContentChildren(int index)
    {
        if (index < 0) return 0f;
        var child = view.content.GetChild(index) as RectTransform;
        var pos   = child.anchoredPosition;
        return pos.y - child.sizeDelta.y;
    }

    public void Close()
    {
        this.SafeSetActivate(false);
        onClose.Invoke();
    }

    public void CloseButton_OnClick()
    {
        CommonResource.PlayClick();
        Close();
    }
}
