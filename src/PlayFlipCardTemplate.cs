/*
 * Drives one card on the play board. SetData assigns the icon ID and card-back sprite, loads the
 * face icon asynchronously and enables clicking. A click turns clicking off and reports the card
 * through ClickedEvent. The owner then plays the open or close flip and gets the result through
 * the matching end event. Both sequences are built once in Awake and replayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayFlipCardTemplate : MonoBehaviour
{
    public Button ClickBtn;
    public RectTransform FlipCardTransform;
    public Image FlipCardImg;
    public RectTransform FlipIconTransform;
    public Image FlipIconImg;
    public Image FlipTipsIconImg;

    public bool IsMatched { get; set; }
    public bool CouldClick
    {
        get
        {
            return couldClick;
        }
        set
        {
            couldClick = value;
        }
    }
    public string IconID
    {
        get
        {
            return iconID;
        }
    }

    public Action<PlayFlipCardTemplate> ClickedEvent;
    public Action<PlayFlipCardTemplate> OpenAnimationEndEvent;
    public Action<PlayFlipCardTemplate> CloseAnimationEndEvent;
    /// <summary>
    /// Click gate: SetData sets it to true and a click sets it to false. After that, only the owner
    /// can turn it back on through CouldClick.
    /// </summary>
    private bool couldClick = false;
    private string iconID;
    private Sequence OpenSequence;
    private Sequence CloseSequence;
    private Coroutine AnimCoroutine;
    private Coroutine TipsCoroutine;
    private Tween TipsTween;

    private void Awake()
    {
        ClickBtn.onClick.AddListener(ClickBtnClicked);
        SetOpenSequence();
        SetCloseSequence();
    }

    private void OnDestroy()
    {
        ClickBtn.onClick.RemoveListener(ClickBtnClicked);
        OpenSequence.Kill(false);
        CloseSequence.Kill(false);
        TipsTween.Kill(false);
        if (AnimCoroutine != null)
        {
            StopCoroutine(AnimCoroutine);
        }
        if (TipsCoroutine != null)
        {
            StopCoroutine(TipsCoroutine);
        }
    }

    private void SetOpenSequence()
    {
        OpenSequence = DOTween.Sequence();

        // Open flip: for 0.3 s the back turns edge-on at -90 on Y. Then, for another 0.3 s, the
        // face turns to 0 while the back goes on to -180, for 0.6 s in all.
        OpenSequence.Append(FlipCardTransform.DOLocalRotate(new Vector3(0, -90, 90), 0.3f, RotateMode.Fast));
        OpenSequence.Append(FlipIconTransform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f, RotateMode.Fast));
        OpenSequence.Join(FlipCardTransform.DOLocalRotate(new Vector3(0, -180, 90), 0.3f, RotateMode.Fast));

        // The sequence is paused when created and kept alive after it completes, so Restart can
        // replay it on every flip; OnDestroy kills it.
        OpenSequence.OnComplete(() =>
        {
            // The end event fires 0.2 s after the tween finishes, about 0.8 s after Restart.
            AnimCoroutine = StartCoroutine(DelayAction(0.2f, () => 
            {
                OpenAnimationEndEvent?.Invoke(this);
            }));
        }).Pause().SetAutoKill(false);
    }

    private void SetCloseSequence()
    {
        CloseSequence = DOTween.Sequence();

        // Close flip: the back and the face turn edge-on together for 0.3 s, then the back returns
        // to 0 over another 0.3 s. The end event fires as soon as the sequence completes.
        CloseSequence.Append(FlipCardTransform.DOLocalRotate(new Vector3(0, -90, 90), 0.3f, RotateMode.Fast));
        CloseSequence.Join(FlipIconTransform.DOLocalRotate(new Vector3(0, 90, 0), 0.3f, RotateMode.Fast));
        CloseSequence.Append(FlipCardTransform.DOLocalRotate(new Vector3(0, 0, 90), 0.3f, RotateMode.Fast));

        CloseSequence.OnComplete(() =>
        {
            CloseAnimationEndEvent?.Invoke(this);
        }).Pause().SetAutoKill(false);
    }

    private IEnumerator DelayAction(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback?.Invoke();
    }

    private void ClickBtnClicked()
    {
        if (!couldClick)
        {
            return;
        }
        // The gate is cleared before the event is raised, so a double tap reports the card only
        // once.
        couldClick = false;
        ClickedEvent?.Invoke(this);
    }

    public void DoOpenAnimation()
    {
        // Opening cancels any pending tip timer and clears the blink, so no hint is fading while
        // the card flips.
        if (TipsCoroutine !=null)
        {
            StopCoroutine(TipsCoroutine);
        }
        HideTips();
        OpenSequence.Restart();
    }

    public void DoCloseAnimation()
    {
        CloseSequence.Restart();
    }

    public void SetData(string iconID, Sprite cardIcon)
    {
        this.iconID = iconID;
        FlipCardImg.sprite = cardIcon;
        FlipCardImg.enabled = true;

        ResourceManager.Instance.ResourceLoadItemIconSprite(ConfigManager.Instance.ItemConfigDataDict[iconID].Icon, (Sprite sp) =>
        {
            // Drops a sprite loaded for an earlier icon ID if SetData ran again in the meantime.
            if (this.iconID != iconID)
            {
                return;
            }
            FlipIconImg.sprite = sp;
            FlipIconImg.enabled = true;
            FlipTipsIconImg.sprite = sp;
        });

        couldClick = true;
    }

    public void ShowTips()
    {
        // Stops any running blink and its hide timer first, so two tweens never drive the tip
        // colour and an old timer can't cut the new blink short.
        if (TipsCoroutine != null)
        {
            StopCoroutine(TipsCoroutine);
        }
        HideTips();
        // Fades the hint alpha from 0 to 1 over 1 s and back again, looping with no end; the timer
        // below stops it after 4 s.
        TipsTween = FlipTipsIconImg.DOColor(new Color(FlipTipsIconImg.color.r, FlipTipsIconImg.color.g, FlipTipsIconImg.color.b, 1), 1f).ChangeStartValue(new Color(FlipTipsIconImg.color.r, FlipTipsIconImg.color.g, FlipTipsIconImg.color.b, 0), -1).SetLoops(-1, LoopType.Yoyo);
        TipsCoroutine = StartCoroutine(DelayAction(4, ()=> 
        {
            HideTips();
        }));
    }

    private void HideTips()
    {
        TipsTween.Kill(false);
        FlipTipsIconImg.color = new Color(FlipTipsIconImg.color.r, FlipTipsIconImg.color.g, FlipTipsIconImg.color.b, 0);
    }
}
