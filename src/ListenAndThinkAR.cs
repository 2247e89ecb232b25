/*
 * Runs a timed AR lesson for one animated character. It rises into view and asks a question, then
 * opens a 60-second recording window. After the player taps the character, it plays three chained
 * scenes and then tells the UI the round is over. The integer state is read by Update every frame
 * to keep the matching clip looping, while Invoke timers and coroutines move state forward.
 * Narration goes through the VoiceManager held in script, and UI changes go out as SendMessage
 * calls to the object named UIScreen(Clone). ResetAll restores the opening layout and restarts the
 * same timer chain.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ListenAndThinkAR : ARLogicBase
{

    /// <summary>
    /// Tap prompt. Update shows it five seconds after EndRecord, and it is hidden again when the
    /// tap is accepted or the scene resets.
    /// </summary>
    public GameObject Click;
    // 结束时摄像机回到原位
    private Vector3 CameraPos;

    // 音频
    public AudioClip[] playVoice = new AudioClip[20];
    // 特效
    public GameObject huatong;
    /// <summary>
    /// StartRecord turns this effect on, and EndRecord turns it off and straight back on, so it is
    /// enabled anew once recording ends.
    /// </summary>
    public GameObject stareffect;
    // 水族箱
    public GameObject shuizuguan;
    // 游泳池
    public GameObject youyongchi;
    // 桌子
    public GameObject zhuozi;

    // 位置需要固定前跟踪的位置
    public GameObject FixdedPosition;

    // 可点击
    private bool canClick = false;
    // AR状态机
    private int state = 0;
    // 是否接收到声音
    bool IsRecive = false;
    /// <summary>
    /// Set by EndRecord. While it is true, Update adds frame time to timer; past 5 seconds it shows
    /// Click, enables tapping and clears this flag, so the prompt appears once per recording.
    /// </summary>
    bool SpeakIsOver = false;
    /// <summary>
    /// Seconds counted since SpeakIsOver was set; it goes back to 0 when the prompt appears.
    /// </summary>
    float timer = 0f;

    // 游动的动物
    public Animation[] fishes;

    // Use this for initialization
    void Awake()
    {
        state = 0;

        // Finds the shared VoiceManager on the scene object named ARVoice. Every later narration
        // call goes through it, so that object must exist when this Awake runs.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);

        // Children 3 and 4 of the aquarium stay hidden until its grow-in tween finishes in
        // ShowAnimation3. The indices rely on the aquarium's child order.
        shuizuguan.transform.GetChild(3).gameObject.SetActive(false);
        shuizuguan.transform.GetChild(4).gameObject.SetActive(false);

        huatong.SetActive(false);

        shuizuguan.SetActive(false);
        youyongchi.SetActive(false);
        zhuozi.SetActive(false);
        stareffect.SetActive(false);

        // Captured before any step moves the anchor, so this is the baseline that EndRecord and
        // ResetAll write back.
        CameraPos = FixdedPosition.transform.localPosition;

        IsRecive = false;
        Click.SetActive (false);
    }

    void Start()
    {
        // 进入ARScene
        state = 0;

        canClick = false;
        Click.SetActive (false);

        // Starts 0.1 below its rest point at 10% height, then tweens both back over 1 second with
        // InCubic, so the character rises out of the surface.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.InCubic);
        transform.DOScaleY(1, 1).SetEase(Ease.InCubic);

        GetComponent<Animation>().Play("tiaowu_01");

        // First link of the timer chain: Question runs at 10 s, StartRecord 12 s after that, and
        // then the recording timers.
        Invoke("Question", 10);
    }
    /// <summary>
    /// 固定位置
    /// </summary>
    /// <param name="fix"></param>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Also passes the fix flag to a MoveModelToCamera on the parent, when the parent has one.
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }
    /// <summary>
    /// 动画状态机
    /// </summary>
    void Update()
    {
        //如果说话结束
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5)
            {
                Click.SetActive(true);
                timer = 0;
                SpeakIsOver = false;
                canClick = true;
            }
        }

        // state selects which clip to keep alive. Each case replays its clip only when IsPlaying
        // reports it stopped, so running every frame does not restart a clip mid-play. Values with
        // no case, such as -1 and 3, fall through to the idle check below.
        switch (state)
        {
            // Start already plays tiaowu_01, so this fires only after that clip ends. It replays
            // the clip and moves to state 4.
            case 0:
                if (!GetComponent<Animation>().IsPlaying("tiaowu_01"))
                {
                    GetComponent<Animation>().Play("tiaowu_01");
                    state = 4;
                }
                break;
            case 1:
                if (!GetComponent<Animation>().IsPlaying("shuohua_01"))
                {
                    GetComponent<Animation>().Play("shuohua_01");
                }
                break;
            case 2:
                if (!GetComponent<Animation>().IsPlaying("dihuatong_01"))
                {
                    // Before each replay the clip's pose is sampled at its 1-second point through
                    // AnimationReset.
                    AnimationReset("dihuatong_01", 1.0f);
                    GetComponent<Animation>().Play("dihuatong_01");
                }
                break;
            case 3:
                break;
            case 4:
                // In state 4, zhuanquan_01 is played whenever tiaowu_01 is not running.
                if (!GetComponent<Animation>().IsPlaying("tiaowu_01"))
                {
                    GetComponent<Animation>().Play("zhuanquan_01");
                }
                break;
            case 5:
                if (!GetComponent<Animation>().IsPlaying("zoulu_01"))
                {
                    GetComponent<Animation>().Play("zoulu_01");
                }
                break;
            case 6:
                if (!GetComponent<Animation>().IsPlaying("shenlanyao_01"))
                {
                    // Once shenlanyao_01 (started in ShowAnimation1) stops, xilian_01 plays; state
                    // -1 keeps this case from firing again.
                    GetComponent<Animation>().Play("xilian_01");
                    state = -1;
                }
                break;
        }
        //待机状态
        if (!GetComponent<Animation>().isPlaying)
        {
            // Idle fallback: whenever no clip is playing, daiji_01 starts.
            GetComponent<Animation>().Play("daiji_01");
        }

        // 点击
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only a hit on the object named miaoxiaomei_01 in state 3, after EndRecord,
                    // starts the scenes. canClick is also true during recording (state 2), where a
                    // tap only reaches NoVoice.
                    if (hit.transform.name == "miaoxiaomei_01" && state == 3)
                    {
                        Click.SetActive(false);
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
                    }
                    // Runs on any raycast hit, but it acts only in state 2 while IsRecive is
                    // false.
                    NoVoice();
                }
            }
    }

    /// <summary>
    /// 无人说话
    /// </summary>
    void NoVoice()
    {
        // Called by the 30-second timer from StartRecord and by taps. With no voice received
        // during recording, it plays clip 1 and sends Skill2(true) to the UI.
        if (state == 2 && !IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
            {
                go.SendMessage("Skill2", true);
            }
        }
    }

    /// <summary>
    ///  收到声音
    /// </summary>
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("shuohua_01");
    }

    public override void OnGameShow()
    {
    }

    /// <summary>
    /// 计时器
    /// </summary>
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }

    /// <summary>
    /// 结束录音
    /// </summary>
    void EndRecord()
    {
        // Reached from the 60-second timer or from Skill. State 3 is the only state in which the
        // tap in Update starts ShowAnimation1.
        state = 3;
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("Skill2", false);
            go.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }
        huatong.SetActive(false);
        stareffect.SetActive(false);
        stareffect.SetActive(true);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("daiji_01");
        script.PlayAudioClip(playVoice[3], 0, false);

        SpeakIsOver = true;
        // Tapping stays off until Update re-enables it after the 5-second delay.
        canClick = false;
    }

    /// <summary>
    /// 提出问题
    /// </summary>
    void Question()
    {
        // Clears every pending Invoke on this component, including a Question that ResetAll may
        // have scheduled, before setting the next timer.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("shuohua_01");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12);

    }

    /// <summary>
    /// 开始录音
    /// </summary>
    void StartRecord()
    {
        state = 2;
        canClick = true;
        huatong.SetActive(true);
        stareffect.SetActive(true);
        // Moves the anchor for the recording view; EndRecord puts CameraPos back.
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1.0f);
        GetComponent<Animation>().Play("dihuatong_01");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ProgressBar", true);
        }
        // Timers are measured from this call: NoVoice at 30 s, TimeDown at 54 s and EndRecord at
        // 60 s. Skill cancels them when it ends recording early.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    /// <summary>
    /// 显示动画1
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(playVoice[5], 0, false);
        GetComponent<Animation>().Play("zhuanquan_01");

        // The table rises from 0.1 below and 10% height to full over 1 second, the same tween the
        // character uses in Start.
        zhuozi.SetActive(true);
        zhuozi.transform.localPosition = new Vector3(0, -0.1f, 0);
        zhuozi.transform.localScale = new Vector3(1, 0.1f, 1);
        zhuozi.transform.DOLocalMoveY(0, 1).SetEase(Ease.InCubic);
        zhuozi.transform.DOScaleY(1, 1).SetEase(Ease.InCubic);
        yield return new WaitForSeconds(3);

        // State 6 lets Update switch to xilian_01 once shenlanyao_01 ends.
        state = 6;
        GetComponent<Animation>().Play("shenlanyao_01");
        yield return new WaitForSeconds(7);

        zhuozi.SetActive(false);
        // This scene lasts 1 + 3 + 7 = 11 seconds before ShowAnimation2 starts.
        StartCoroutine("ShowAnimation2");
    }

    /// <summary>
    /// 显示动画2
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(playVoice[6], 0, false);
        GetComponent<Animation>().Play("zhuanquan_01");

        yield return new WaitForSeconds(3);

        FixdedPosition.transform.localPosition = new Vector3(0, 3.78f, -10.11f);
        youyongchi.SetActive(true);
        youyongchi.transform.localPosition = new Vector3(0, 0f, 2.287f);
        youyongchi.transform.localScale = Vector3.zero;
        // The pool scales up from zero over 2 s. On completion, state 5 loops the walk clip while
        // the pool slides from z 2.287 to 1.589 over 2 s, and then state -1 ends that loop. These
        // 4 s finish before the 5 s wait below hides the pool.
        youyongchi.transform.DOScale(Vector3.one, 2).SetEase(Ease.InCubic).OnComplete(
               () =>
               {
                   state = 5;
                   GetComponent<Animation>().Play("zoulu_01");
                   youyongchi.transform.DOLocalMoveZ(1.589f, 2).OnComplete(
                       () =>
                       {
                           state = -1;
                       });
               });

        yield return new WaitForSeconds(5);

        youyongchi.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }

    /// <summary>
    /// 显示动画 3
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);

        GetComponent<Animation>().Play("zhuanquan_01");
        script.PlayAudioClip(playVoice[7], 0, false);

        FixdedPosition.transform.localPosition = new Vector3(0, 1.6f, -3.58f);
        shuizuguan.SetActive(true);
        shuizuguan.transform.localPosition = new Vector3(0, -0.6f, 0.6f);
        shuizuguan.transform.localScale = new Vector3(1, 0.1f, 1);
        shuizuguan.transform.DOLocalMoveY(0, 1).SetEase(Ease.InCubic);
        // Only after the aquarium is full height does the character switch to kanxiaoyu_01 and the
        // hidden children and looping fishes appear.
        shuizuguan.transform.DOScaleY(1, 1).SetEase(Ease.InCubic).OnComplete(()=>
            {
                GetComponent<Animation>().Play("kanxiaoyu_01");
                shuizuguan.transform.GetChild(3).gameObject.SetActive(true);
                shuizuguan.transform.GetChild(4).gameObject.SetActive(true);
                foreach (Animation item in fishes)
                {
                    item.wrapMode = WrapMode.Loop;
                    item.Play("idle");
                }
            });

        yield return new WaitForSeconds(20);

        shuizuguan.SetActive(false);
        // The aquarium is shown for 20 s, and EndGame follows 5 s after it is hidden.
        Invoke("EndGame", 5);
    }
    /// <summary>
    /// 动画重置
    /// </summary>
    /// <param name="name">动画名称</param>
    /// <param name="time">动画时间</param>
    void AnimationReset(string name, float time)
    {
        // Sets the clip's time and enables it just long enough for Sample to apply that pose, then
        // disables it. The caller's Play runs next.
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// 结束游戏
    /// </summary>
    void EndGame()
    {
        // Stops pending timers and any running scene coroutine before the closing clip 9 and the
        // ReGame(true) message to the UI.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GetComponent<Animation>().Play("daiji_01");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", true);
    }

    /// <summary>
    /// 跳过
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        // EndRecord schedules nothing, so cancelling afterwards only removes the NoVoice, TimeDown
        // and EndRecord timers left by StartRecord.
        CancelInvoke();

    }

    /// <summary>
    /// 重新开始
    /// </summary>
    public override void ResetAll()
    {
        // Sends ReGame(false) to the UI, then hides every scene object and restores the anchor,
        // matching the state Awake sets up.
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
            go.SendMessage("ReGame", false);

        FixdedPosition.transform.localPosition = CameraPos;
        shuizuguan.transform.GetChild(3).gameObject.SetActive(false);
        shuizuguan.transform.GetChild(4).gameObject.SetActive(false);
        Click.SetActive(false);
        huatong.SetActive(false);
        shuizuguan.SetActive(false);
        youyongchi.SetActive(false);
        zhuozi.SetActive(false);
        stareffect.SetActive(false);

        state = 0;

        canClick = false;
        GetComponent<Animation>().Play("tiaowu_01");
        // Restarts the chain with the same 10-second delay Start uses, and IsRecive is cleared so
        // NoVoice can act in the next recording.
        Invoke("Question", 10);
        IsRecive = false;
    }
}
