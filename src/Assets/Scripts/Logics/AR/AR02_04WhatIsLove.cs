/*
 * Plays an AR scene in which a drawing effect flies to a marker, a wall model grows in, and the
 * model turns, all chained through DOTween OnComplete callbacks into a narrated question. A
 * recording window of up to 60 seconds follows, then a spoken reply. A tap on "shaxiaopi_01" then
 * starts coroutines that swap a picture's material through three entries of `mat` before the UI is
 * asked to offer a replay. Update sets the tap stage in `index` when reply narration on slot 0
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AR02_04WhatIsLove : ARLogicBase
{
    private bool canClick = false;

    private bool isSpeaking = false;

    /// <summary>
    /// Tap stage: 0 before the reply (a tap sends Skill2 and moves to 1), 2 after the reply ends, 3
    /// once the sequence starts. The coroutines later write 4, 5 and 6.
    /// </summary>
    private int index = 0;

    public GameObject Ring;

    public AudioClip[] clips;

    public GameObject TheGreatWall;

    private Animation Anim;

    private Transform FixedPostion;

    private Vector3 PreFixedPos;

    private GameObject Effect;

    /// <summary>
    /// Start position of the effect, saved because Drawing moves it away and ResetAll must put it
    /// back.
    /// </summary>
    private Vector3 effectPrePos;

    private GameObject EffectPos;

    public GameObject huatong;

    public GameObject huabi;

    public GameObject huaBan;

    private GameObject pic;

    public Material[] mat;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Slot 1 with true for this clip. Narration uses slot 0 with false.
        script.PlayAudioClip(clips[6], 1, true);
        Anim = transform.Find("fk02_01").GetComponent<Animation>();
        Effect = Anim.transform.Find("effect").gameObject;
        effectPrePos = Effect.transform.localPosition;
        EffectPos = GameObject.Find("effectPos");
        // Found two levels up, with the child name spelled as it is in the scene. `PreFixedPos`
        // keeps its original position.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
        pic = transform.Find("pic").gameObject;
    }

    void Start()
    {
        pic.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        Effect.SetActive(false);
        TheGreatWall.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);
        // Pop-in: the model starts 0.1 low at 0.1 height, then tweens to its rest values over 1
        // second with overshoot.
        Anim.transform.localPosition = new Vector3(0, -0.1f, 0);
        Anim.transform.localScale = new Vector3(1, 0.1f, 1);
        Anim.transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBack);
        Anim.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);
        Anim.Play("fk02_huahua");
        // Question is reached about 9 seconds after Start: 3 s before Drawing, then 3 s of effect
        // travel, then a 3 s turn.
        Invoke("Drawing", 3f);
    }

    private void Drawing()
    {
        Effect.SetActive(true);
        Effect.transform.DOMove(EffectPos.transform.position, 3f).OnComplete(() =>
        {
            // The wall starts with zero depth on Z and grows to full depth over 1 second.
            TheGreatWall.SetActive(true);
            Effect.SetActive(false);
            TheGreatWall.transform.localScale = new Vector3(1, 1, 0);
            TheGreatWall.transform.DOScaleZ(1, 1f).SetEase(Ease.OutBack);
            // The turn and the hiding of the wall start only after the effect arrives. Question
            // runs only after the turn completes.
            Anim.transform.DORotate(new Vector3(0, 180, 0), 3f, RotateMode.Fast).OnComplete(() =>
            {
                TheGreatWall.SetActive(false);
                Question();
            });
        });
    }

    private void Question()
    {
        huatong.SetActive(true);
        huabi.SetActive(false);
        huaBan.SetActive(false);
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 12);
    }

    void Update()
    {
        if (isSpeaking)
        {
            // The reply has ended: stage 2 is set here, not in EndRecord, so a tap cannot start
            // the sequence while clip 1 is still playing.
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                index = 2;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "shaxiaopi_01" && canClick)
                {
                    if (index == 0)
                    {
                        GameObject obj = GameObject.Find("UIScreen(Clone)");
                        if (obj)
                        {
                            obj.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
                        index = 3;

                    }
                }
            }
        }
    }

    private void StartRecord()
    {
        canClick = true;
        Anim.Play("fk02_give");
        // The loop animation is queued so that it starts when "fk02_give" finishes.
        Anim.PlayQueued("xunhuan");
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ProgressBar", true);
        }
        // Measured from StartRecord, NoVoice plays at 30 s, TimeDown at 54 s and EndRecord at 60
        // s.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", true);
        }
    }

    private void EndRecord()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[1], 0, false);
        // Cancels whichever of the three recording timers remain. This matters when Skill closes
        // recording early.
        CancelInvoke();
    }

    private void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0, false);
    }
    /// <summary>
    /// From the tap, the pictures run for 1+5.6+2+2+3+1+2+3+1 seconds, so EndGame runs about 20.6
    /// seconds later.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);
        index = 4;
        yield return new WaitForSeconds(5.6f);
        // `FixedPostion` sits at this point only while `pic` is visible. ShowAnimation3 restores
        // `PreFixedPos`.
        FixedPostion.localPosition = new Vector3(2.856f, 1.078f, -2.18f);
        pic.SetActive(true);
        pic.GetComponent<Renderer>().material = mat[0];
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(2);
        index = 5;
        script.PlayAudioClip(clips[4], 0, false);
        yield return new WaitForSeconds(2);
        pic.GetComponent<Renderer>().material = mat[1];
        yield return new WaitForSeconds(3f);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[5], 0, false);
        yield return new WaitForSeconds(2f);
        index = 6;
        pic.GetComponent<Renderer>().material = mat[2];
        yield return new WaitForSeconds(3f);
        FixedPostion.localPosition = PreFixedPos;
        pic.SetActive(false);
        yield return new WaitForSeconds(1f);
        EndGame();
    }

    private void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0, false);
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Performs the same steps as EndRecord, so the UI can close recording before the 60-second
    /// timer.
    /// </summary>
    public override void Skill()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk02_talk");
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();
    }


    public override void ResetAll()
    {
        // Stopping coroutines and timers first keeps an earlier run from firing into the restarted
        // scene.
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        // Killing both tweens drops their pending OnComplete callbacks, which would otherwise show
        // the wall or call Question mid-reset.
        Effect.transform.DOKill();
        Anim.transform.DOKill();
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }

        Ring.SetActive(false);
        huatong.SetActive(false);
        canClick = false;
        huabi.SetActive(true);
        huaBan.SetActive(true);
        pic.SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        Anim.transform.localPosition = Vector3.zero;
        Anim.transform.localScale = Vector3.one;
        // Undoes the 180° turn from Drawing by setting a fixed world rotation of -60 on Y.
        Anim.transform.eulerAngles = new Vector3(0, -60, 0);
        Effect.transform.localPosition = effectPrePos;
        TheGreatWall.SetActive(false);
        Anim.Play("fk02_huahua");
        Invoke("Drawing", 3f);
        index = 0;
    }

    /// <summary>
    /// Applies the base fix state and forwards it to a MoveModelToCamera on the parent if there is
    /// one.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera obj = transform.parent.GetComponent<MoveModelToCamera>();
        if (obj)
        {
            obj.SetFix(fix);
        }
    }
}
