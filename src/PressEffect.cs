/*
 * Grows the attached element by a fixed factor with a DOTween scale while a pointer is down on it,
 * and tweens it back to the scale recorded in Awake on release. Each handler kills the running
 * tween before starting its own, so the two never fight.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class PressEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private float rate = 1.2f;
    private Vector3 originSize;
    private Tween tween;
    void Awake()
    {
        originSize = this.transform.localScale;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (this.transform == null)
        {
            return;
        }
        if (tween.IsActive())
        {
            tween.Kill();
        }
        // z keeps its original value; e.g. a scale of 1,1,1 goes to 1.2,1.2,1 over 0.2 seconds.
        tween = this.transform.DOScale(new Vector3(originSize.x * rate, originSize.y * rate, originSize.z), 0.2f).SetEase(Ease.InOutBack);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.transform == null)
        {
            return;
        }
        if (tween.IsActive())
        {
            tween.Kill();
        }
        tween = this.transform.DOScale(originSize, 0.2f);
    }
    void OnDestroy()
    {
        tween.Kill();
        tween = null;
    }
}
