/*
 * Runs a timed, one-pass AR scene on this model: it grows in, asks a question, opens a 60-second
 * voice-recording window, then waits for a tap on one named collider before three chained
 * coroutines bring in other characters and effects and end the round. Invoke timers (Question,
 * StartRecord, NoVoice, TimeDown, EndRecord, EndGame) and coroutines move control forward, while
 * the integer state tells Update which clip to keep looping each frame. Sound goes through a
 * VoiceManager found on "ARVoice", and UI changes go by SendMessage to "UIScreen(Clone)" when it
 * exists. Skill ends recording early and ResetAll rewinds the scene and schedules the question
 * again.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
//花瓶
public class VaseAR : ARLogicBase
{
     
    /// <summary>
    /// Clips are read by fixed index (0–3, 5–12, 15 and 19), so the array assigned in the inspector
    /// needs at least 20 entries or those reads throw.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];

    /// <summary>
    /// Tap prompt that Update shows five seconds after EndRecord; hidden again when the tap is
    /// accepted or on reset.
    /// </summary>
    public GameObject Click; 
    /// <summary>
    /// Gates the raycast tap handling in Update; true during recording (state 2) and again after
    /// the five-second delay in state 3.
    /// </summary>
    private bool canClick = false ;

    /// <summary>
    /// Copy of FixdedPosition's local position taken in Awake; every close-up made by StartRecord
    /// and ShowAnimation2 is undone by restoring it.
    /// </summary>
    private Vector3 CameraPos;
    //1提问动效、1.2语音 
    //2开始采集动效
    //3点击马蟋蟀继续动效 
    private int state = 0;
    //1给 3 单击+语音
    public GameObject gunT;   //铁罐
    public GameObject gunG;  //机器 
    public GameObject shaxiaopi;//马蟋蟀
    public GameObject zhuxiaopang;//主小胖

    public GameObject water;//水炮水滴
    public GameObject ball;//密封
    /// <summary>
    /// Only ReceiveVoice sets this to true; while it is false, NoVoice may play its prompt during
    /// recording.
    /// </summary>
    bool IsRecive = false;

    //播语音结束后5秒出现点击按钮
    bool SpeakIsOver = false;
    /// <summary>
    /// Seconds accumulated since SpeakIsOver became true; at 60 fps it passes 5 after about 300
    /// frames.
    /// </summary>
    float timer = 0;

    public GameObject FixdedPosition;

    public GameObject StarEffect;

    public GameObject Rain;


    public GameObject HuaTong;
    
    public GameObject StarEffectBall;

    void Awake()
    {
        // Hides the optional objects before the first frame and starts clip 19 with arguments 1
        // and true; script is the VoiceManager field inherited from ARLogicBase.
        state = 0 ;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);

        StarEffect.SetActive(false);

        // Must be captured before anything moves FixdedPosition, since every later restore goes
        // back to this value.
        CameraPos = FixdedPosition.transform.localPosition;

        IsRecive = false;
        Click.SetActive(false);
        gunG.SetActive(false);
        gunT.SetActive(false);
        zhuxiaopang.SetActive(false);
        HuaTong.SetActive(false);
        StarEffectBall.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        // Raises the model from -0.1 to 0 and scales Y from 0.1 to 1 over one second, then asks
        // the question at 2.1 seconds, just after the grow-in.
        state = 0;
        canClick = false;
        Click.SetActive(false);

        Rain.SetActive(false);
        water.SetActive(false);
        //initial the scale
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);

        shaxiaopi.transform.localScale = new Vector3(1, 0.1f, 1);
        shaxiaopi.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);

        GetComponent<Animation>().Play("fk11_talk01");
        Invoke("Question", 2.1f);
    }
    #region 物体tween运动锁
    //锁模型动画
    public override void SetObjFix(bool fix)
    {
        // After the base behaviour, forwards the lock to a MoveModelToCamera on the parent if
        // there is one; transform.parent itself is dereferenced, so a parent must exist.
        base.SetObjFix(fix);
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }
    #endregion
    // Update is called once per frame
    void Update()
    {
        #region 可点击马蟋蟀
        // Once EndRecord sets SpeakIsOver, waits five seconds, then shows the prompt and enables
        // clicks; clearing the flag makes this fire once per EndRecord.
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
        #endregion
        #region 花瓶手动播状态动画
        // Each case replays its state's clip whenever it stops; states 0, 3, -1 and 7 loop nothing
        // on the model itself.
        switch (state)
        {
            //提问状态动画
            case 1:
                if (!GetComponent<Animation>().IsPlaying("fk11_talk01"))
                {
                    // Poses the model at 2.5 seconds into fk11_talk01 before replaying it.
                    AnimationReset("fk11_talk01", 2.5f) ;
                    GetComponent<Animation>().Play("fk11_talk01");
                }
                break;
            //开启语音录入状态动画
            case 2:
                // Lets fk11_give01 run once, then plays fk11_give02 whenever give01 is not
                // playing.
                if (!GetComponent<Animation>().IsPlaying("fk11_give01"))
                {
                    GetComponent<Animation>().Play("fk11_give02");
                }
                break;
            //录入结束动画
            case 3:
                break;
            case 4:
                        if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_run"))
                        {
                            shaxiaopi.GetComponent<Animation>().Play("fk11_run");
                        }
                break;
            case 5:
                if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_talk"))
                {
                    shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
                }
                break;
                case 6:
                if (!shaxiaopi.GetComponent<Animation>().IsPlaying("fk11_talk"))
                {
                    shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
                }
                break;
        }
        // Fallback for shaxiaopi: whenever none of its clips is playing, including after states
        // 4–6 end, it goes back to fk11_idel01.
        if (!shaxiaopi.GetComponent<Animation>().isPlaying)
        {
            shaxiaopi.GetComponent<Animation>().Play("fk11_idel01");
        }
        #endregion
        #region 花瓶屏幕射线点击
        if (canClick)
        {
            // && binds tighter than ||, so this is a mouse press or a first touch that has just
            // ended; the ray uses Input.mousePosition in both cases.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)   //当点击时
            {

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);   //查看是否有对准的碰撞体
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    //有对准的碰撞体执行：
                    NoVoice();
                    {
                        // Any hit runs NoVoice first, which only acts in state 2; only a hit on
                        // tumeimei_01 in state 3 starts the closing sequence, and clicks are
                        // turned off so it cannot start twice.
                        if (hit.transform.name == "tumeimei_01")
                        {
                            if (state == 3)
                            {
                                Click.SetActive(false);
                                canClick = false;
                                StartCoroutine("ShowAnimation1");

                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Reached from the 30-second timer in StartRecord and from any collider tap; while recording
    /// with nothing received it plays clip 1 and sends Skill2 true to the UI screen.
    /// </summary>
    void NoVoice()
    {
        if (state == 2&&!IsRecive)
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject g = GameObject.Find("UIScreen(Clone)");
            if (g)
            {
                g.SendMessage("Skill2", true);
            }
        }
    }
    /// <summary>
    /// Marks input as received, which stops further NoVoice prompts, and plays clip 2 with
    /// fa04_talk01.
    /// </summary>
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fa04_talk01");
    }
    /// <summary>
    /// Restarts an effect: an inactive object is just activated, an active one has its
    /// ParticleSystem stopped and played again so the burst repeats.
    /// </summary>
    void PlayParticle(GameObject se)
    {
        if (!se.activeSelf)
        {
            se.SetActive(true);
        }
        else
        {
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }
    //logic
    public override void OnGameShow()
    {

    }

    /// <summary>
    /// Closes recording, from the 60-second timer or from Skill; state 3 ends the give loop, and
    /// SpeakIsOver arms the five-second tap delay.
    /// </summary>
    void EndRecord()
    {
        
        //一定时长的语音输入后动效变化
        state = 3;

        PlayParticle(StarEffect);
        HuaTong.SetActive(false);

        GameObject g = GameObject.Find("UIScreen(Clone)");
        if (g)
        {
            g.SendMessage("Skill2", false);
            g.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }

        FixdedPosition.transform.localPosition = CameraPos;
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");

        script.PlayAudioClip(playVoice[3], 0, false);

        SpeakIsOver = true;
        canClick = false;
    }
    /// <summary>
    /// CancelInvoke clears pending timers, including the one ResetAll schedules, before StartRecord
    /// is set for 12 seconds after clip 0 starts.
    /// </summary>
    void Question()
    {
        CancelInvoke();
        state = 1;
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12f);

    }
    /// <summary>
    /// Recording lasts 60 seconds: the no-voice prompt fires at 30, the countdown clip at 54 and
    /// EndRecord at 60, unless Skill or ResetAll cancels them.
    /// </summary>
    void StartRecord()
    {
        state = 2;
        canClick = true;
        HuaTong.SetActive(true);
        //语音输入的声纹效果
        StarEffect.SetActive(true);
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        GetComponent<Animation>().Play("fk11_give01");
        GameObject g = GameObject.Find("UIScreen(Clone)");
        if (g)
        {
            g.SendMessage("ProgressBar", true);
        }
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// About nine seconds in total: clip 5 at one second, then shaxiaopi runs for six seconds under
    /// state 4 until state -1 stops the loop and ShowAnimation2 takes over.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);

        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);

        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");

        yield return new WaitForSeconds(2f);

        state = 4;
        shaxiaopi.GetComponent<Animation>().Play("fk11_run");
        yield return new WaitForSeconds(6);
        state = -1;
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
        script.PlayAudioClip(playVoice[6], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(1.62f, 1.05f, -2.138f);
        yield return new WaitForSeconds(3);

        zhuxiaopang.SetActive(true);
        // zhuxiaopang grows from 0.1 to full height over one second at a fixed spot beside the
        // model.
        zhuxiaopang.transform.localPosition = new Vector3(-2.26505f, -0.324f, 0);
        zhuxiaopang.transform.localScale = new Vector3(1, 0.1f, 1);
        zhuxiaopang.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        zhuxiaopang.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(1f);

        gunG.SetActive(true);
        zhuxiaopang.GetComponent<Animation>().Play("ar11_sheji");

        yield return new WaitForSeconds(0.2f);
        script.PlayAudioClip(playVoice[12], 0, false);
        water.SetActive(true);

        yield return new WaitForSeconds(2);
        water.SetActive(false);
        script.PlayAudioClip(playVoice[8], 0, false);
        // The shrink ends by deactivating zhuxiaopang; ResetAll kills this tween so the callback
        // cannot hide it after a restart.
        zhuxiaopang.transform.DOScale(Vector3.zero, 1).OnComplete(() =>
        {
            zhuxiaopang.SetActive(false);
        });
        gunG.SetActive(false);

        PlayParticle(StarEffectBall);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {

        yield return new WaitForSeconds(1f);
        FixdedPosition.transform.localPosition = CameraPos;
        script.PlayAudioClip(playVoice[7], 0, false);

        AnimationReset("fk11_talk01", 2.5f);
        GetComponent<Animation>().Play("fk11_talk01");
        yield return new WaitForSeconds(3);
        // State 6 keeps shaxiaopi talking for one second; state 7 at the end has no case, so it
        // drops back to idle.
        state = 6;

        shaxiaopi.GetComponent<Animation>().Play("fk11_talk");
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[11], 0, false);
        Rain.SetActive(true);
        script.PlayAudioClip(playVoice[10], 0, false);

        // EndGame still runs seven seconds later even though this coroutine has already returned.
        Invoke("EndGame", 7);
        state = 7;
    }
    // 参数1 ：剪辑名称
    // 参数2 ：动画时间轴位置（如果想播放第一帧的姿态，就是 0 ）
    void AnimationReset(string name, float time)
    {
        // The clip is enabled only for the Sample call, so the model snaps to the pose at the
        // given time without the clip staying active.
        GetComponent<Animation>()[name].time = time;
        // 开启动画剪辑 
        GetComponent<Animation>()[name].enabled = true;
        // 对动画剪辑进行当前帧采样 
        GetComponent<Animation>().Sample();
        // 关闭动画剪辑播放，对下一次采样不产生影响 
        GetComponent<Animation>()[name].enabled = false;

    }
    void EndGame()
    {
        // Stops all timers and coroutines, so no later step of the sequence can run after the
        // round ends.
        CancelInvoke();
        StopAllCoroutines();
        Rain.SetActive(false);
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject g = GameObject.Find("UIScreen(Clone)");
        if (g)
        {
            g.SendMessage("ReGame", true);
        }
    }
    public override void Skill()
    {
        // EndRecord runs at once; CancelInvoke then drops the pending NoVoice, TimeDown and
        // EndRecord timers from StartRecord.
        EndRecord();

        CancelInvoke();
    }
    public override void ResetAll()
    {
        // Restores the opening layout and reschedules Question after 2.1 seconds, stopping timers,
        // coroutines and zhuxiaopang's tweens first so pending steps of the previous run are
        // dropped.
        GameObject g = GameObject.Find("UIScreen(Clone)");
        if (g)
        {
            g.SendMessage("ReGame", false);
        }
        CancelInvoke();
        StopAllCoroutines();
        zhuxiaopang.transform.DOKill();
        SpeakIsOver = false;
        timer = 0;
        Click.SetActive(false);

        StarEffect.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        state = 0;
        canClick = false;
        Rain.SetActive(false);
        water.SetActive(false);
        gunG.SetActive(false);
        zhuxiaopang.SetActive(false);
        HuaTong.SetActive(false);
        StarEffectBall.SetActive(false);
        GetComponent<Animation>().Play("fk11_talk01");
        Invoke("Question", 2.1f);
        IsRecive = false;
    }
}
