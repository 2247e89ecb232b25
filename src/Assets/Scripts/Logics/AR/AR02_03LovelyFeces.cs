/*
 * Runs a timed AR scene driven by `Invoke` timers and coroutines: a pop-in intro, a narrated
 * question, a recording window of up to 60 seconds, a spoken reply, and then, after the user taps
 * the character, a chained series of animation stages that ends by asking the UI to offer a
 * replay. The `index` field and the `canClick` flag decide what a tap on the object named
 * "miaoxiaomei_01" does. Update watches `isSpeaking` to learn when narration on slot 0 ends. The
 * UI object "UIScreen(Clone)" is driven only through `SendMessage`, so if it is absent those calls
 * are simply skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AR02_03LovelyFeces : ARLogicBase
{
    /// <summary>
    /// Gates taps on the character. It is set true only when recording opens and again when the
    /// reply narration has finished.
    /// </summary>
    private bool canClick = false;

    /// <summary>
    /// While true, Update polls narration slot 0 each frame and shows the ring once it falls
    /// silent.
    /// </summary>
    private bool isSpeaking = false;

    /// <summary>
    /// Tap stage: 0 while recording waits for a first tap, 1 after that tap has sent Skill2, 2 once
    /// recording has closed, and 3 once the animation chain has started.
    /// </summary>
    private int index = 0;

    public GameObject Ring;

    public AudioClip[] clips;

    public GameObject huaTong;

    private Animator Anim;

    private Animator chuchang;

    private GameObject cake;

    private GameObject maTong;

    private GameObject cup;

    private GameObject fruit1;

    private GameObject fruit2;

    private GameObject fruit3;

    private GameObject milk;

    private GameObject desk;

    private Transform FixedPostion;

    /// <summary>
    /// Original local position of `FixedPostion`, kept so that ShowAnimation4 can restore it after
    /// ShowAnimation3 moves it.
    /// </summary>
    private Vector3 PreFixedPos;

    private GameObject pic;

    private Animator xijun;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // The looping clip is passed 1 and true, whereas narration clips pass 0 and false and are
        // the ones Update polls with IsPlaying(0).
        script.PlayAudioClip(clips[6], 1, true);
        Anim = transform.Find("tianxinmao").GetComponent<Animator>();
        chuchang = transform.Find("tianxinmaochuchang").GetComponent<Animator>();
        cake = Anim.transform.Find("fk02_03_dangao").gameObject;
        maTong = Anim.transform.Find("fk02_03_matong").gameObject;
        cup = Anim.transform.Find("fk02_03_shuibei").gameObject;
        fruit1 = Anim.transform.Find("fk02_03_shuiguo_00").gameObject;
        fruit2 = Anim.transform.Find("fk02_03_shuiguo_01").gameObject;
        fruit3 = Anim.transform.Find("fk02_03_shuiguo_02").gameObject;
        milk = Anim.transform.Find("fk02_03_suannai").gameObject;
        desk = Anim.transform.Find("fk02_03_zhuozi").gameObject;
        // The lookup goes two levels up and uses the child name exactly as it is spelled in the
        // scene.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
        pic = transform.Find("pic").gameObject;
        xijun = transform.Find("xijun").GetComponent<Animator>();
        Ring.SetActive(false);
    }

    void Start()
    {
        pic.SetActive(false);
        xijun.gameObject.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        Anim.gameObject.SetActive(false);
        cake.SetActive(false);
        maTong.SetActive(false);
        cup.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(false);
        desk.SetActive(false);
        huaTong.SetActive(false);
        // Pop-in: the object starts 0.1 below its rest point and squashed to 0.1 height, then both
        // values tween back over 1 second with an OutBack overshoot.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);
        chuchang.SetBool("ToStart", true);
        // Question runs 8 seconds after Start and schedules StartRecord 12.5 seconds later, so
        // recording opens about 20.5 seconds in.
        Invoke("Question", 8f);
    }

    private void Question()
    {
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 12.5f);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            // Touch input is also cast from `Input.mousePosition`.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "miaoxiaomei_01" && canClick)
                {
                    // A first tap during recording only tells the UI to show Skill2 and then moves
                    // to stage 1, so later taps in this stage do nothing.
                    if (index == 0)
                    {
                        GameObject obj = GameObject.Find("UIScreen(Clone)");
                        if (obj)
                        {
                            obj.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                    // This check is separate from the one above. Because that branch leaves index
                    // at 1, a single tap can never pass through both.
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

        if (isSpeaking)
        {
            // When slot 0 stops, the reply has finished: the ring appears and taps are enabled for
            // stage 2.
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }
    }

    private void StartRecord()
    {
        huaTong.SetActive(true);
        chuchang.SetBool("ToDiHuaTong", true);
        canClick = true;
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ProgressBar", true);
        }
        // Measured from StartRecord, NoVoice fires at 30 s, TimeDown at 54 s and EndRecord at 60
        // s.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[10], 0, false);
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
        huaTong.SetActive(false);
        // Setting `isSpeaking` hands control to Update, which re-enables taps once clip 1
        // finishes.
        isSpeaking = true;
        canClick = false;
        chuchang.SetBool("ToTalk", true);
        chuchang.SetBool("ToDiHuaTong", false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        // Clears any pending NoVoice, TimeDown or EndRecord timers. This matters when Skill ends
        // recording early.
        CancelInvoke();
    }

    private void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0, false);
    }

    /// <summary>
    /// The chain runs 1+6+3+13+6+3+7+4 seconds across the coroutines, plus the 7 s Invoke, so
    /// EndGame fires about 50 seconds after the tap.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);
        chuchang.gameObject.SetActive(false);
        Anim.gameObject.SetActive(true);
        desk.SetActive(true);
        cup.SetActive(true);
        yield return new WaitForSeconds(6);
        // Each stage clears the previous Animator bool before setting the next one, so only one
        // play flag is true at a time.
        Anim.SetBool("ToPlay1", true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3f);
        script.PlayAudioClip(clips[4], 0, false);
        Anim.SetBool("ToPlay1", false);
        Anim.SetBool("ToPlay2", true);
        cup.SetActive(false);
        cake.SetActive(true);
        fruit1.SetActive(true);
        fruit2.SetActive(true);
        fruit3.SetActive(true);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(13);
        script.PlayAudioClip(clips[5], 0, false);
        Anim.SetBool("ToPlay2", false);
        Anim.SetBool("ToPlay3", true);
        cake.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(true);
        yield return new WaitForSeconds(6);
        pic.SetActive(true);
        // `FixedPostion` is moved to a fixed local point only while the picture and the following
        // animation are shown. ShowAnimation4 restores it.
        FixedPostion.localPosition = new Vector3(1.91f, 0.795f, -1.488f);
        yield return new WaitForSeconds(3);
        pic.SetActive(false);
        xijun.gameObject.SetActive(true);
        xijun.SetBool("toplay", true);
        StartCoroutine("ShowAnimation4");
    }

    IEnumerator ShowAnimation4()
    {
        yield return new WaitForSeconds(7f);
        xijun.gameObject.SetActive(false);
        xijun.SetBool("toplay", false);
        milk.SetActive(false);
        desk.SetActive(false);
        maTong.SetActive(true);
        FixedPostion.localPosition = PreFixedPos;
        Anim.SetBool("ToPlay3", false);
        Anim.SetBool("ToBianBian", true);
        yield return new WaitForSeconds(4f);
        script.PlayAudioClip(clips[9], 0, false);
        // EndGame is scheduled rather than called directly. Its CancelInvoke and StopAllCoroutines
        // stop anything still pending.
        Invoke("EndGame", 7f);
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
    /// Runs the same steps as EndRecord, which lets the UI close recording before the 60-second
    /// timer does.
    /// </summary>
    public override void Skill()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("Skill2", false);
            obj.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        isSpeaking = true;
        canClick = false;
        chuchang.SetBool("ToTalk", true);
        chuchang.SetBool("ToDiHuaTong", false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }


    /// <summary>
    /// Rebuilds the Start state and reactivates `chuchang`, which ShowAnimation1 hid. It then puts
    /// index back to 0 and schedules Question again 8 seconds out.
    /// </summary>
    public override void ResetAll()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }
        Anim.gameObject.SetActive(false);
        Ring.SetActive(false);
        cake.SetActive(false);
        maTong.SetActive(false);
        cup.SetActive(false);
        fruit1.SetActive(false);
        fruit2.SetActive(false);
        fruit3.SetActive(false);
        milk.SetActive(false);
        desk.SetActive(false);
        huaTong.SetActive(false);
        canClick = false;
        index = 0;
        chuchang.gameObject.SetActive(true);
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);
        chuchang.transform.localPosition = new Vector3(-0.0059f, 0, 0.14f);
        chuchang.SetBool("ToStart", true);
        Invoke("Question", 8f);
    }

    /// <summary>
    /// Applies the base fix state and forwards it to a MoveModelToCamera on the parent when one is
    /// present.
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
