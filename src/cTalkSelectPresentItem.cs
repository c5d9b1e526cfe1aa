/*
 * Shows the sprite and count of one present entry in a selection list.
 */
using UnityEngine;
using UnityEngine.UI;

public class cTalkSelectPresentItem : cMonoBehaviourEx
{
    [SerializeField]
     Image image;
    [SerializeField]
     cLiteNumber count;

    public void SetSprite(Sprite val)
    {
        image.sprite = val;
    }

    public void SetCount(int val)
    {
        count.SetIntValue(val);
    }
}
