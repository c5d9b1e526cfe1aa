/*
 * Shows a vertical list of choice buttons and reports the picked index through a one-shot
 * callback. ShowSelect builds the items and sends OPEN to the PlayMakerFSM. A click records the
 * index and sends CLOSE. OnStartOpen and OnStartClose animate the items and send TRANSITION when
 * done. OnClosed hides the list and hands the stored index to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PlayMakerFSM))]
[DisallowMultipleComponent]
public class cNovelSelect : cMonoBehaviourEx
{
    public float yOffset = 100;
    private PlayMakerFSM pmFsm;
    private Action<int> callback;
    private int selectedIndex;

    private GameObject contentPane { get { return gameObject; } }

    protected override void Awake()
    {
        base.Awake();
        pmFsm = GetComponent<PlayMakerFSM>();
    }

    public void ShowSelect(string[] labels, Action<int> callback)
    {
        this.callback = callback;
        gameObject.SetActive(true);
        // Centres the stack on the pane: 3 labels with yOffset 100 give origin 100, so the items
        // sit at y 100, 0 and -100.
        var origin = (labels.Length - 1) * yOffset / 2;
        Utils.SetContentItems(labels, contentPane, (label, go, index) =>
        {
            var transform = go.transform as RectTransform;
            var canvasGroup = go.GetComponent<CanvasGroup>();
            var button = go.GetComponentInChildren<Button>();
            var text = go.GetComponentInChildren<Text>();
            transform.anchoredPosition = new Vector2(0, origin - yOffset * index);
            transform.SetLocalScale(1);
            // Items start invisible, and OnStartOpen fades them in.
            canvasGroup.alpha = 0;
            text.text = label;
            button.interactable = true;
            // Clearing the listeners first leaves one handler per button, even if the button
            // already had one.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => {
                CommonResource.PlayClick();
                selectedIndex = index;
                pmFsm.SendEvent("CLOSE");
            });
        });
        pmFsm.SendEvent("OPEN");
    }

    public void OnStartOpen()
    {
        StartCoroutine(Utils.UpdateForSecond(0.3f, t =>
        {
            t = Tween.EaseInOutQuad(t, 0, 1);
            EachActiveChildrenWithIndex((tf, index) =>
            {
                tf.GetComponent<CanvasGroup>().alpha = t;
                // Even indexes slide in from the left and odd ones from the right: at t = 0, index
                // 0 sits at x -100 and index 1 at x 100, and both reach 0 at t = 1.
                tf.SetAnchoredPositionX(100 * (1 - t) * (index % 2 * 2 - 1));
            });
        }, () =>
        {
            pmFsm.SendEvent("TRANSITION");
        }));
    }

    public void OnStartClose()
    {
        EachActiveChildrenWithIndex((n, i) =>
        {
            // Buttons are disabled first, so a second pick cannot change selectedIndex while the
            // list closes.
            n.GetComponent<Button>().interactable = false;
        });

        StartCoroutine(Utils.UpdateForSecond(0.3f, t =>
        {
            // The eased value runs from 1 down to 0. Only unchosen items fade and flatten, and the
            // chosen one stays for the 0.5 second pause.
            t = Tween.EaseInOutQuad(1 - t, 0, 1);
            EachActiveChildrenWithIndex((tf, index) =>
            {
                if (index != selectedIndex) {
                    tf.GetComponent<CanvasGroup>().alpha = t;
                    tf.SetLocalScaleY(t);
                }
            });
        }, () =>
        {
            StartCoroutine(Utils.DelayForSecond(0.5f, () =>
            {
                pmFsm.SendEvent("TRANSITION");
            }));
        }));
    }

    public void OnClosed()
    {
        gameObject.SetActive(false);
        var cache = callback;
        // The callback is cleared before it is called, so a ShowSelect made from inside it keeps
        // its new callback.
        callback = null;
        cache(selectedIndex);
    }

    private void EachActiveChildrenWithIndex(Action<RectTransform, int> block)
    {
        for (int i = 0, iMax = contentPane.transform.childCount; i < iMax; i++)
        {
            var child = contentPane.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                // The index passed on is the child's position among all children, including
                // inactive ones.
                block(child as RectTransform, i);
            }
        }
    }
}
