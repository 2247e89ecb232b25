/*
 * Runs a timed AR story scene. Awake caches child objects and starts a looping background clip,
 * and Start pops the model in and schedules the question. Invoke timers then open a recording
 * window of up to sixty seconds. EndRecord closes the window on timeout and Skill closes it early;
 * both play a reply and set isSpeaking, so Update shows Ring once voice channel 0 falls silent. A
 * tap on zhuxiaopang_01 at index 2 runs three chained coroutines ending in EndGame, and ResetAll
 * rebuilds the starting state and schedules Question again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class AR02_02UnHappy : ARLogicBase {

    public GameObject Ring;
    public AudioClip[] clips;
    public GameObject cake0;
    private Animation Anim;
    private Animator Cake;
    private GameObject caiHong;//彩虹大魔法
    private Animator moShuShi;//魔术师
    private GameObject rabbit;//兔子

    public GameObject[] objs;
    /// <summary>
    /// Gates taps in Update; it is true only during the recording window and again after the reply
    /// audio has ended.
    /// </summary>
    private bool canClick = false;
    /// <summary>
    /// Set when the reply clip starts; Update polls channel 0 and clears this once that clip stops
    /// playing.
    /// </summary>
    private bool isSpeaking = false;
    /// <summary>
    /// Tap step: 0 before any tap, 1 after the first tap in the recording window, 2 once a reply
    /// has started, and 3 after the finale is triggered.
    /// </summary>
    private int index = 0;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // clips needs at least ten entries because indices 0 to 9 are used; clip 8 loops on
        // channel 1, which is kept apart from channel 0 that Update polls.
        script.PlayAudioClip(clips[8], 1, true);

        Anim = transform.Find("fk01").GetComponent<Animation>();
        Cake = transform.Find("dangao").GetComponent<Animator>();
        caiHong = transform.Find("caihong").gameObject;
        moShuShi = transform.Find("moshushi").GetComponent<Animator>();
        rabbit = moShuShi.transform.Find("fk02_02_tuzi").gameObject;
        // objs is only sized here. Start and ResetAll fill it from fk01's children, which must
        // number at least eight because Question uses objs[7].
        objs = new GameObject[Anim.transform.childCount];
        Ring.SetActive(false);
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }
    void Start () {
        Cake.gameObject.SetActive(false);
        cake0.SetActive(false);
        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(false);
        rabbit.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        for (int i = 0; i < objs.Length; i++) {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(true);
        }
        objs[0].SetActive(false);
        objs[2].SetActive(false);
        objs[6].SetActive(false);
        // Pop-in: the model starts 0.1 below its rest height and squashed to a tenth of its
        // height, then both tweens reach rest in one second with an OutBack overshoot.
        transform.localPosition = new Vector3(0, -.1f, 0);
        transform.localScale = new Vector3(1, .1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        Anim.Play("fk01_eat01");
        Invoke("Question", 2.7f);
    }

    void Question() {
        objs[7].SetActive(false);
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[0], 0);
        // Recording opens 13 seconds after clip 0 starts.
        Invoke("StartRecord",13);
    }

    // Update is called once per frame
    void Update () {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "zhuxiaopang_01"&&canClick)
                {
                    // The first tap in the recording window moves index to 1, so the index 2
                    // branch below cannot also run for that same tap.
                    if (index == 0)
                    {
                       GameObject ui = GameObject.Find("UIScreen(Clone)");
                       if (ui)
                       {
                           ui.SendMessage("Skill2", true);
                       }
                       index = 1;
                    }
                    // index 2 is set only by EndRecord or Skill, and canClick comes back only
                    // after the reply audio ends, so the finale starts at most once per round.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                }
            }
        }
    }

    void StartRecord()
    {
        objs[0].SetActive(true);
        canClick = true;
        Anim.Play("fk01_give");
        Anim.PlayQueued("xunhuan");
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ProgressBar", true);
        }
        // Timers from here: NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s; Invoke fires
        // them by delay, not in listing order.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("Skill2", true);
        }
    }

    void EndRecord()
    {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        objs[0].SetActive(false);
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        CancelInvoke();
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0);
    }

    /// <summary>
    /// Finale timeline from the tap: the cake appears at 6 s, TakeDown is set at 7 s and cake0
    /// appears at 7.28 s. ShowAnimation2 and ShowAnimation3 then add 9 s and 7.6 s, and EndGame
    /// follows 8 s later, about 31.88 s after the tap.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0);
        yield return new WaitForSeconds(5);
        FixedPostion.localPosition = new Vector3(1.776f, .78f, -1.43f);
        Cake.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        Cake.SetBool("TakeDown",true);
        yield return new WaitForSeconds(0.28f);
        cake0.SetActive(true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(2);
        script.PlayAudioClip(clips[4], 0);
        Cake.SetBool("TakeDown", false);
        Cake.gameObject.SetActive(false);
        yield return new WaitForSeconds(2);
        caiHong.SetActive(true);
        yield return new WaitForSeconds(5);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        script.PlayAudioClip(clips[5], 0);
        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(true);
        moShuShi.SetBool("ToChange",true);
        yield return new WaitForSeconds(7.6f);
        rabbit.SetActive(true);
        // EndGame runs 8 seconds after the rabbit appears; the CancelInvoke in ResetAll drops it
        // if a reset comes first.
        Invoke("EndGame", 8);
    }


    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Closes the recording window with the same steps as EndRecord and cancels whichever of
    /// NoVoice, TimeDown and EndRecord are still pending.
    /// </summary>
    public override void Skill()
    {
        objs[0].SetActive(false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if(ui)
        {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        Anim.Play("fk01_talk01");
        Anim.PlayQueued("talk");
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        CancelInvoke();
    }

    /// <summary>
    /// Stops timers and coroutines first, so no step of the old round can reshow objects after they
    /// are hidden here. It then repeats Start's setup without the pop-in tween and schedules
    /// Question again.
    /// </summary>
    public override void ResetAll()
    {
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", false);
        }
        Cake.gameObject.SetActive(false);
        cake0.SetActive(false);
        caiHong.SetActive(false);
        moShuShi.gameObject.SetActive(false);
        rabbit.SetActive(false);
        Ring.SetActive(false);
        canClick = false;
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(true);
        }
        objs[0].SetActive(false);
        index = 0;
        objs[2].SetActive(false);
        objs[6].SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        Anim.Play("fk01_eat01");
        Invoke("Question", 2.7f);
    }

    /// <summary>
    /// Passes the fix state on to a MoveModelToCamera on the parent when one is present.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }

    
}
