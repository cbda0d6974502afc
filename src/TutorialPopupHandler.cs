/*
 * Displays a tutorial popup, either a small message box or a full panel with a title and sprite,
 * and marks scene objects with masks, a bobbing arrow and a finger animation. OnEnterPopup takes
 * an object array holding the tutorial data, the scene camera and the target objects. It converts
 * the first target into camera-local space and places the arrow and finger from that point.
 * Looping tweens carry fixed ids so StopArrow and StopFinger can kill them by name. Closing is
 * blocked until OnDidEnterPopup runs, and guide animations pass the finger position to
 * Coordinate.PC every frame until a close handler ends them.
 */
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using TMPro;
using UnityEngine;

public class TutorialPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;

    public GameObject small;
    public GameObject smallBg;
    public BoxCollider smallBtnBoxCollider;
    public TextMeshPro smallMessage;
    public GameObject full;
    public TextMeshPro fullTitle;
    public TextMeshPro fullMessage;
    public tk2dSprite fullSprite;

    public GameObject maskRoot;
    public GameObject[] masks;
    public GameObject arrow;             // 타겟 바로 위
    public GameObject arrowImg;          // 타겟 바로 위
    public GameObject finger;            // 타겟 바로 위
    public GameObject fingerImg;         // 타겟 바로 위
    public GameObject curtainBg;

    public GameObject smallBtnDown;
    public GameObject smallBtnClick;

    /// <summary>
    /// tutorialPosition is the first target's position in the scene camera's local space, and it is
    /// reused as local x and y for the arrow and finger.
    /// </summary>
    TutorialInfo.Tutorial tutorial;
    Vector3 tutorialPosition;
    Camera sceneCamera;
    /// <summary>
    /// isGuide is true while a guide path feeds Update. isCloseable stays false from OnEnterPopup
    /// until OnDidEnterPopup, so Close, Close2 and OnEscape ignore input during the entry.
    /// </summary>
    bool isGuide;
    bool isCloseable;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // param must be an object array holding the tutorial, the scene Camera and a GameObject
        // array of targets, in that order; any other shape makes these casts throw.
        object[] args = (object[])param;

        // 팝업 타입
        tutorial = (TutorialInfo.Tutorial)args[0];

        //팝업 초기화
        arrow.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);
        maskRoot.gameObject.SetActive(false);
        // Every mask is scaled by the tutorial's maskSize before any is placed.
        for (int i = 0; i < masks.Length; i++)
        {
            masks[i].transform.localScale = Vector3.one * tutorial.maskSize;
        }
        isGuide = false;
        isCloseable = false;

        Coordinate.PC.DirectionActive(false);

        // Only small and full are handled; any other popupType leaves both panels in their
        // previous state.
        if (tutorial.popupType.Equals("small"))
        {
            full.SetActive(false);
            small.SetActive(true);
            smallMessage.text = tutorial.message;

            smallBtnBoxCollider.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            smallBtnBoxCollider.size = new Vector3(30f, 30f, 1f);

            smallBg.transform.localPosition = new Vector3(0f, tutorial.posY, -1f);

            // guide2 always shows the click button. Otherwise isShowBg chooses the click button
            // when the background is shown and the down button when it is not.
            if (tutorial.arrowType == "guide2")
            {
                smallBtnDown.SetActive(false);
                smallBtnClick.SetActive(true);
            }
            else
            {
                smallBtnDown.SetActive(!tutorial.isShowBg);
                smallBtnClick.SetActive(tutorial.isShowBg);
            }
        }
        else if (tutorial.popupType.Equals("full"))
        {
            full.SetActive(true);
            small.SetActive(false);
            fullTitle.text = tutorial.title;
            fullMessage.text = tutorial.message;

            // Split length minus one is the number of line breaks. A message with one break gets
            // size 6.7 at y -1.92, while one with two breaks gets size 6 at y -2.01.
            if (tutorial.message.Split('\n').Length - 1 < 2)
            {
                fullMessage.fontSize = 6.7f;
                fullMessage.transform.localPosition = new Vector3(0f, -1.92f, 0f);
            }
            else
            {
                fullMessage.fontSize = 6f;
                fullMessage.transform.localPosition = new Vector3(0f, -2.01f, 0f);
            }

            fullSprite.spriteName = tutorial.spriteName;
        }

        // 타겟 카메라
        sceneCamera = (Camera) args[1];

        // 마스크A(배경검정)
        GameObject[] targets = (GameObject[]) args[2];
        // Only the first target sets tutorialPosition. With a null array it keeps the value from
        // the previous entry.
        if (targets != null)
        {
            tutorialPosition = sceneCamera.transform.InverseTransformPoint(targets[0].transform.position);
        }

        if (tutorial.isMask)
        {
            maskRoot.SetActive(true);
        }

        // 마스크B
        if (tutorial.isMask)
        {
            maskRoot.SetActive(true);
            // Masks sit one unit behind the background curtain on z. Mask i follows target i, and
            // masks beyond the target count are hidden.
            var maskZ = curtainBg.transform.localPosition.z + 1f;

            for (int i = 0, count = masks.Length; i < count; i++)
            {
                if (i < targets.Length)
                {
                    var pos = sceneCamera.transform.InverseTransformPoint(targets[i].transform.position);
                    masks[i].gameObject.SetActive(true);
                    masks[i].gameObject.transform.localPosition = new Vector3(pos.x, pos.y, maskZ);
                }
                else
                {
                    masks[i].gameObject.SetActive(false);
                }
            }
        }

        curtainBg.SetActive(tutorial.isShowBg);

        // 화살표
        if (tutorial.arrowType.Equals("none") == false)
        {
            // Any arrowType other than none starts the arrow, including the guide types used
            // below.
            StartArrow(tutorial.arrowDirection);
        }
        else
        {
            StopArrow();
        }

        // 손가락
        if (tutorial.isFinger)
        {
            // guide and guide2 move the finger along a path and mark the popup as a guide; any
            // other finger tutorial just pulses in place.
            if (tutorial.arrowType.Equals("guide"))
            {  
                AnimateGuide();
            }
            else if (tutorial.arrowType.Equals("guide2"))
            {
                AnimateGuide2();
            }
            else
            {
                StartFinger();
            }
        }
        else
        {
            StopFinger();
        }
    }

    public void OnDidEnterPopup()
    {
        // Reached once the popup has finished entering; from here the close handlers accept input.
        isCloseable = true;
    }

    public void OnLeavePopup()
    {
        // Both stop calls kill tweens by id, so no endless loop outlives the popup.
        StopArrow();
        StopFinger();
    }

    // 화살표 설정 - 화살표, 타겟, 화살표 방향
    private void StartArrow(ArrowDirection direction = ArrowDirection.Up)
    {
        arrow.gameObject.SetActive(true);
        arrow.transform.localPosition = new Vector3(tutorialPosition.x, tutorialPosition.y, -10f);

        if (direction == ArrowDirection.None)
        {
            arrow.gameObject.SetActive(false);
            return;
        }

        // Angles turn counterclockwise about z from pointing up: Left is 90, Down is 180 and
        // RightUp is 315. A direction without a case keeps the previous rotation.
        switch (direction) {
            case ArrowDirection.Up:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                break;

            case ArrowDirection.Down:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 180f);
                break;

            case ArrowDirection.RightUp:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 315f);
                break;

            case ArrowDirection.RightDown:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 225f);
                break;

            case ArrowDirection.Left:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 90f);
                break;

            case ArrowDirection.LeftUp:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 45f);
                break;

            case ArrowDirection.LeftDown:
                arrow.transform.eulerAngles = new Vector3(0f, 0f, 135f);
                break;
        }

        // The image is reset before the tween reads its y, so the bob always runs from -2.5 to
        // -1.5 and back, yoyoing every 0.5 seconds. The Id lets StopArrow kill the endless loop by
        // name.
        arrowImg.transform.localPosition = new Vector3(0f, -2.5f, 0f);

        var seq = new Sequence(new SequenceParms().Loops(-1).Id("StartArrowAnimation").Loops(-1, LoopType.Yoyo));
        seq.Insert(0, HOTween.To(arrowImg.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, arrowImg.transform.localPosition.y + 1f, arrowImg.transform.localPosition.z)).Ease(EaseType.Linear)));
        seq.Play();
    }

    private void StopArrow()
    {
        arrow.gameObject.SetActive(false);
        HOTween.Kill("StartArrowAnimation");
    }

    // 손가락 애니메이션
    private void StartFinger()
    {
        finger.gameObject.SetActive(true);
        finger.transform.localPosition = new Vector3(tutorialPosition.x, tutorialPosition.y, -10f);

        // Scale restarts at 1 and yoyos to 0.8 every 0.5 seconds. Both guide paths use the same id
        // StartFingerAnimation, so StopFinger ends any of them.
        fingerImg.transform.localScale = Vector3.one;

        var seq = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation").Loops(-1, LoopType.Yoyo));
        seq.Insert(0, HOTween.To(fingerImg.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one * 0.8f).Ease(EaseType.Linear)));
        seq.Play();
    }

    // 소개 가이드
    private void AnimateGuide()
    {
        isGuide = true;

        // Offsets from the target trace an arc (left 3 and up 3, then up 4, then right 3 and up 3)
        // and come back, all at z -10 like the arrow.
        Vector3 pos1 = tutorialPosition + new Vector3(-3, 3, -10f);
        Vector3 pos2 = tutorialPosition + new Vector3(0, 4, -10f);
        Vector3 pos3 = tutorialPosition + new Vector3(3, 3, -10f);

        finger.SetActive(true);
        finger.transform.localPosition = pos1;

        fingerImg.transform.localScale = Vector3.one;

        Vector3[] path = new Vector3[]
        {
                    pos1,
                    pos2,
                    pos3,
                    pos2,
                    pos1
        };

        // The path ends where it starts, so each 6 second loop restarts without a jump.
        var seq = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation"));
        var tp = new TweenParms().Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(path, PathType.Linear)).Ease(EaseType.Linear);
        seq.Insert(0, HOTween.To(finger.transform, 6f, tp));
        seq.Play();
    }

    private void AnimateGuide2()
    {
        isGuide = true;

        // A vertical stroke one unit right of the target, running from 2 above to 2 below and back
        // every 4 seconds.
        Vector3 pos1 = tutorialPosition + new Vector3(1, 2, -10f);
        Vector3 pos2 = tutorialPosition + new Vector3(1, 0, -10f);
        Vector3 pos3 = tutorialPosition + new Vector3(1, -2, -10f);
        
        finger.SetActive(true);
        finger.transform.localPosition = pos1;

        fingerImg.transform.localScale = Vector3.one;

        Vector3[] path = new Vector3[]
        {
            pos1,
            pos2,
            pos3,
            pos2,
            pos1
        };

        var seq = new Sequence(new SequenceParms().Loops(-1).Id("StartFingerAnimation"));
        var tp = new TweenParms().Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(path, PathType.Linear)).Ease(EaseType.Linear);
        seq.Insert(0, HOTween.To(finger.transform, 4f, tp));
        seq.Play();
    }

    /// <summary>
    /// During a guide animation, each frame passes the finger's current local position to
    /// Coordinate.PC.TutorialGuide. This stops once a close handler clears isGuide.
    /// </summary>
    void Update()
    {
        if (isGuide)
        {
            Coordinate.PC.TutorialGuide(finger.transform.localPosition);
        }
    }

    private void StopFinger()
    {
        finger.gameObject.SetActive(false);
        HOTween.Kill("StartFingerAnimation");
    }

    /// <summary>
    /// Close, Close2 and OnEscape share the same gate and cleanup; only Close2 plays the button
    /// sound.
    /// </summary>
    void Close()
    {
        if (isCloseable == false)
        {
            return;
        }

        if (isGuide)
        {
            isGuide = false;
            Coordinate.PC.DirectionActive(false);
        }

        Scene.ClosePopup("TutorialPopup");
    }

    void Close2()
    {
        if (isCloseable == false)
        {
            return;
        }

        BMSoundHelper.Play("common_button");

        if (isGuide)
        {
            isGuide = false;
            Coordinate.PC.DirectionActive(false);
        }

        Scene.ClosePopup("TutorialPopup");
    }

    private void OnEscape()
    {
        if (isCloseable == false)
        {
            return;
        }

        if (isGuide)
        {
            isGuide = false;
            Coordinate.PC.DirectionActive(false);
        }

        Scene.ClosePopup("TutorialPopup");
    }
}
