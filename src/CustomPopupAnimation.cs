/*
 * Plays a popup's open and close animations with HOTween and reports completion through a
 * callback, or through a coroutine that waits for that callback. Awake records the target's local
 * position and scale and the background colour, which each show animation restores, so cam and
 * target must be assigned before the object wakes. Show and close sequences carry this component's
 * instance ID, so starting one first finishes whatever is still running.
 */
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 팝업 컨트롤 클래스
/// </summary>
public class CustomPopupAnimation : MonoBehaviour, IAnimationHandler
{
    /// <summary>
    /// Used only in Awake to measure the visible world area.
    /// </summary>
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject target;

    [SerializeField]
    private tk2dBaseSprite bg;

    /// <summary>
    /// When set, the scale sequence waits bgAniTime for the background fade before it starts.
    /// </summary>
    public bool isWaitBgAni;

    public float bgAniTime = 0.1f;

    /// <summary>
    /// World size seen by cam, used to judge whether the target ended up far from its recorded
    /// position.
    /// </summary>
    private Vector2 screenSize;
    private Vector3 originalPos;
    private Vector3 originalScale;
    private Color originalBGColor;

    public Camera Cam { get { return cam; } set { cam = value; } }
    public GameObject Target { get { return target; } set { target = value; } }
    public tk2dBaseSprite BG { get { return bg; } set { bg = value; } }

    #region implement animate

    private void Awake()
    {
        screenSize = GetScreenSize();
        originalPos = target.transform.localPosition;
        originalScale = target.transform.localScale;

        if(bg != null)
        {
            originalBGColor = bg.color;
        }
    }

    /// <summary>
    /// Turns the callback into a coroutine that polls once a frame until the show sequence reports
    /// completion.
    /// </summary>
    public IEnumerator CoShowAnimation()
    {
        bool isComplete = false;

        AnimateShow(() => { isComplete = true; });

        while (!isComplete)
        {
            yield return null;
        }
    }

    public IEnumerator CoHideAnimation()
    {
        bool isComplete = false;

        AnimateClose(() => { isComplete = true; });

        while (!isComplete)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 팝업 생성 애니매이션
    /// </summary>
    /// <param name="onComplete"></param>
    public void AnimateShow(System.Action onComplete)
    {
        // Show and close sequences share this ID, so starting one completes the other, whose
        // callback still ends the wait on it. The bg fade is not tagged with it and keeps running.
        HOTween.Complete(this.GetInstanceID());
        // The target stays hidden until the first scale tween starts, after the optional
        // background wait.
        target.SetActive(false);

        target.transform.localPosition = originalPos;
        Sequence s = new Sequence(new SequenceParms().IntId(this.GetInstanceID()));

        // Scale overshoots to 102%, dips to 99%, then settles at the original size over 0.12 s,
        // 0.08 s and 0.05 s: 0.25 s in all, plus bgAniTime when waiting.
        Vector3 endScale = new Vector3(originalScale.x * 1.02f, originalScale.y * 1.02f, originalScale.z);
        TweenParms tp = new TweenParms().Prop("localScale", endScale).Ease(EaseType.EaseOutQuart).OnStart(() => { target.SetActive(true); });

        if (bg != null)
        {
            bg.gameObject.SetActive(true);
            Color bgColor = originalBGColor;
            // The background fades in from fully transparent to its recorded colour over
            // bgAniTime.
            bgColor.a = 0;
            bg.color = bgColor;

            HOTween.To(bg, bgAniTime, "color", originalBGColor);

            if (isWaitBgAni)
                s.AppendInterval(bgAniTime);
        }

        s.Append(HOTween.To(target.transform, 0.12f, tp));

        endScale = new Vector3(originalScale.x * 0.99f, originalScale.y * 0.99f, originalScale.z);
        tp = new TweenParms().Prop("localScale", endScale).Ease(EaseType.EaseOutQuart);

        s.Append(HOTween.To(target.transform, 0.08f, tp));
        s.Append(HOTween.To(target.transform, 0.05f, "localScale", originalScale));
        s.AppendCallback((TweenEvent twpm) =>
        {
            // If the target ends more than a tenth of the screen diagonal from its recorded
            // position, completion is reported two frames later instead of at once; for a 12 by 20
            // view that threshold is about 2.33 units.
            if (Vector3.Distance(target.transform.localPosition, originalPos) > screenSize.magnitude * 0.1f)
            {
                Debug.Log("FIXME : PopupAnimation Wait 2 frame");
                TaskManager.DoNextFrame(() =>
                {
                    if (onComplete != null)
                        onComplete();
                }, 2);
            }
            else
            {
                if (onComplete != null)
                    onComplete();
            }
        });

        s.Play();
    }

    /// <summary>
    /// 팝업 사라짐 애니매이션
    /// </summary>
    /// <param name="onComplete">애니매이션 완료 콜백 입니다.</param>
    public void AnimateClose(System.Action onComplete)
    {
        // Closing has no visual tween: the sequence only runs the callback, after finishing any
        // show still in progress.
        HOTween.Complete(this.GetInstanceID());

        Sequence s = new Sequence(new SequenceParms().IntId(this.GetInstanceID()));

        s.AppendCallback((TweenEvent twpm) =>
        {
            if (onComplete != null)
                onComplete();
        });
        s.Play();
    }
    #endregion
    private Vector2 GetScreenSize()
    {
        Vector3 origin = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.nearClipPlane));
        Vector3 end = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, cam.nearClipPlane));

        return new Vector2(end.x - origin.x, end.y - origin.y);
    }
}
