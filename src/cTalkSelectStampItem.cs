/*
 * Shows the sprite of one stamp entry in a selection list.
 */
using UnityEngine;
using UnityEngine.UI;

public class cTalkSelectStampItem : cMonoBehaviourEx
{
    [SerializeField]
     Image image;

    public void SetSprite(Sprite val)
    {
        image.sprite = val;
    }
}
