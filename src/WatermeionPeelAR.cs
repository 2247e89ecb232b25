/*
 * Plays a timed AR scene on this model: after an eating animation it swaps xigua for xiguapi, asks
 * a question and opens a 60-second voice-recording window, then waits for a tap on one named
 * collider before three chained coroutines bring in tianxinmao, rain and the lubiao objects and
 * end the round. Invoke timers and DOTween callbacks drive the steps, and the integer state lets
 * Update loop or chain clips each frame, running states 4 through 7 without further calls. Sound
 * goes through the inherited VoiceManager and UI changes by SendMessage to "UIScreen(Clone)" when
 * present; Skill ends recording early and ResetAll starts over.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
//西瓜皮
public class WatermeionPeelAR : ARLogicBase
{

    /// <summary>
    /// Read at indices 0–3, 5–7, 9, 11, 12, 15 and 19, so the inspector array must hold at least 20
    /// clips.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];

    public GameObject Click;
    /// <summary>
    /// Gates tap handling in Update: on during recording and again five seconds after EndRecord.
    /// </summary>
    private bool canClick = false;

    /// <summary>
    /// FixdedPosition's local position from Awake, restored after the recording and tianxinmao
    /// close-ups.
    /// </summary>
    private Vector3 CameraPos;
    //1提问动效、1.2语音 
    //2开始采集动效
    //3点击马蟋蟀继续动效 
    private int state = 0;
    //1给 3 单击+语音
    public GameObject xigua;
    public GameObject suliaodai;
    public GameObject Star;
    public GameObject Star2;
    public GameObject yan;

    public GameObject xiguapi;
    /// <summary>
    /// Only ReceiveVoice sets this; while false, NoVoice may prompt during recording.
    /// </summary>
    bool IsRecive = false;

    //播语音结束后5秒出现点击按钮
    bool SpeakIsOver = false;
    float timer = 0;

    public GameObject FixdedPosition;
    public GameObject tianxinmao;
    public GameObject huatong;

    public GameObject lubiao1;
    public GameObject rain;
    public GameObject lubiao2;
    public GameObject lubiao3;
    void Awake()
    {
        // Sets the opening visibility before the first frame: xigua stays shown, while xiguapi,
        // tianxinmao, huatong, suliaodai, rain, the lubiao objects and the star effects start
        // hidden.
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        IsRecive = false;

        //隐藏对象
       
        xigua.SetActive(true);

        suliaodai.SetActive(true);
        huatong.SetActive(true);

        IsRecive = false;
        suliaodai.SetActive(false);
        Star2.SetActive(false);
        huatong.SetActive(false);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        rain.SetActive(false);
        lubiao3.SetActive(false);
        xiguapi.SetActive(false);
        tianxinmao.SetActive(false);
        // Taken before any step moves FixdedPosition, so every restore returns to the authored
        // spot.
        CameraPos = FixdedPosition.transform.localPosition;
        Star.SetActive(false);
        Click.SetActive(false);
        state = 3;
    }
    // Use this for initialization
    void Start()
    {
        // Grows the model in over one second, plays fk09_eat01 with clip 12 and runs Question
        // after three seconds.
        state = 0;
        canClick = false;
        Click.SetActive(false);
        //initial the scale
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);

        GetComponent<Animation>().Play("fk09_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        Invoke("Question", 3f);


    }
    #region 物体tween运动锁
    //锁模型动画
    public override void SetObjFix(bool fix)
    {
        // After the base behaviour, passes the lock to a MoveModelToCamera on the parent when one
        // exists; the parent itself must exist.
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
        #region 可点击主小胖
        // Five seconds after EndRecord sets SpeakIsOver, shows the prompt and enables clicks, once
        // per EndRecord.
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
        #region 西瓜皮动画
        // States 4 to 7 form a chain: each waits for its clip to stop, starts the next and
        // advances, going from fk09_look01 to fk09_jianqi (with suliaodai shown), then
        // fk09_dingzainaodaishang, then fk09_run01, which then loops until ShowAnimation2 sets
        // state -1.
        switch (state)
        {
            //提问状态动画
            case 1:
                if (!GetComponent<Animation>().IsPlaying("fk09_sit01"))
                {
                    // Poses at one second into fk09_sit01 each time the question loop restarts.
                    AnimationReset("fk09_sit01", 1);
                    GetComponent<Animation>().Play("fk09_sit01");
                }
                break;
            //开启语音录入状态动画
            case 2:
                
                break;
            //录入结束动画
            case 3:
                break;
            case 4:
                // Depends on ShowAnimation2 playing fk09_look01 in the same frame it sets state 4;
                // otherwise this branch would fire on the very next frame.
                if (!GetComponent<Animation>().IsPlaying("fk09_look01"))
                {
                    GetComponent<Animation>().Play("fk09_jianqi");
                    suliaodai.SetActive(true);
                    state = 5;
                   
                }
                break;
            case 5:
                if (!GetComponent<Animation>().IsPlaying("fk09_jianqi"))
                {
                    GetComponent<Animation>().Play("fk09_dingzainaodaishang");
                    state = 6;
                }
                break;
            case 6:

                if (!GetComponent<Animation>().IsPlaying("fk09_dingzainaodaishang"))
                {
                    GetComponent<Animation>().Play("fk09_run01");
                    state = 7;
                }
                break;
            case 7:

                if (!GetComponent<Animation>().IsPlaying("fk09_run01"))
                {
                    GetComponent<Animation>().Play("fk09_run01");
                }
                break;
        
        }
        #endregion
        #region 西瓜皮屏幕射线点击
        if (canClick)
        {
            // && binds tighter than ||, so this is a mouse press or a first touch that has just
            // ended; the ray uses Input.mousePosition either way.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)   //当点击时
            {

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);   //查看是否有对准的碰撞体
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    //有对准的碰撞体执行：
                
                    {
                        // Only zhuxiaopang_01 in state 3 starts the closing sequence, and clicks
                        // are turned off first so it starts once; NoVoice below still runs for any
                        // hit.
                        if (hit.transform.name == "zhuxiaopang_01")
                        {
                            if (state == 3)
                            {
                                Click.SetActive(false);
                                canClick = false;
                                StartCoroutine("ShowAnimation1");

                            }
                        }
                    }
                    NoVoice();
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Reached from the 30-second timer and from any collider tap; in state 2 with nothing received
    /// it plays clip 1 and sends Skill2 true to the UI screen.
    /// </summary>
    void NoVoice()
    {
        if (state == 2 && !IsRecive)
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
    /// Marks input as received, ending further NoVoice prompts, and plays clip 2 with fk09_sit01.
    /// </summary>
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fk09_sit01");
    }
    //logic
    public override void OnGameShow()
    {

    }

    /// <summary>
    /// Ends recording from the 60-second timer or Skill: state 3, recording widgets off, Star2
    /// restarted, anchor restored and clip 3 played, after which SpeakIsOver arms the five-second
    /// tap delay.
    /// </summary>
    void EndRecord()
    {

        //一定时长的语音输入后动效变化
        state = 3;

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
        PlayParticle(Star2);
        huatong.SetActive(false);

        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk09_sit01");
        script.PlayAudioClip(playVoice[3], 0, false);

        SpeakIsOver = true;
        canClick = false;
    }
    void Question()
    {
       
        // xiguapi takes xigua's place, growing from 0.1 and -0.28 to full size at 0 over one
        // second.
        PlayParticle(Star2);
        xigua.SetActive(false);
        xiguapi.SetActive(true);
        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        xiguapi.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack).
            OnComplete(() =>
            {
                // Runs only when the scale tween completes, so the question loop starts about a
                // second after Question is called; StartRecord follows 18 seconds later.
                CancelInvoke();
                state = 1;
                GetComponent<Animation>().Play("fk09_sit01");
                script.PlayAudioClip(playVoice[0], 0, false);
                Invoke("StartRecord", 18f);
            });
        

    }
    void PlayParticle(GameObject se)
    {
        // An inactive effect is activated; an active one has its ParticleSystem stopped and played
        // again so it repeats.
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
    void StartRecord()
    {
        
        // Same 60-second window as the timers below: no-voice prompt at 30, countdown clip at 54,
        // EndRecord at 60, unless Skill cancels them.
        state = 2;
        canClick = true;
        PlayParticle(Star2);
        huatong.SetActive(true);

        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        GetComponent<Animation>().Play("fk09_give01");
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
    IEnumerator ShowAnimation1()
    {
        // About nine seconds: clip 5 at one second, then at four a close-up while tianxinmao grows
        // in and plays fk09_jianlaji once grown.
        Click.SetActive(false);

        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[5], 0, false);

        GetComponent<Animation>().Play("fk09_sit01");

        yield return new WaitForSeconds(3);



        FixdedPosition.transform.localPosition = new Vector3(0.472f, 0.826f, -1.655f);
        tianxinmao.SetActive(true);
        tianxinmao.transform.localPosition = new Vector3(-1.014f,-0.309f, 0);
        tianxinmao.transform.localScale = new Vector3(1, 0.1f, 1);
        tianxinmao.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        tianxinmao.transform.DOScaleY(1, 1f).SetEase(Ease.OutBack).
            OnComplete(() =>
            {
                tianxinmao.GetComponent<Animation>().Play("fk09_jianlaji");
               

            });
      

        yield return new WaitForSeconds(3);
          // The two-second shrink matches the following two-second wait, so tianxinmao is
          // deactivated about when ShowAnimation2 starts.
          tianxinmao.transform.DOScale(Vector3.zero, 2).OnComplete(() =>
        {
            tianxinmao.SetActive(false);
        });

        yield return new WaitForSeconds(2f);
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2()
    {
      
        // At four seconds enters state 4 with rain and fk09_look01 for ten seconds; state -1 then
        // stops the clip chain before suliaodai and rain are hidden and Star restarts.
        yield return new WaitForSeconds(1f);

        FixdedPosition.transform.localPosition = CameraPos;
        script.PlayAudioClip(playVoice[6], 0, false);
        GetComponent<Animation>().Play("fk09_sit01");
        yield return new WaitForSeconds(3);
        state = 4;
        rain.SetActive(true);
        script.PlayAudioClip(playVoice[11], 0, false);
        GetComponent<Animation>().Play("fk09_look01");
        yield return new WaitForSeconds(10f);
        state = -1;
        suliaodai.SetActive(false);
        PlayParticle(Star);
        rain.SetActive(false);
        StartCoroutine("ShowAnimation3");
        
    }
    IEnumerator ShowAnimation3()
    {
        // Shows the three lubiao objects with the yan effect, plays fk09_jizaiyiqi01 at four
        // seconds, hides them at eight with yan restarted, and schedules EndGame four seconds
        // later.
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[7], 0, false);

       GetComponent<Animation>().Play("fk09_sit01");
        lubiao1.SetActive(true);
        lubiao2.SetActive(true);
        lubiao3.SetActive(true);
        PlayParticle(yan);
        yield return new WaitForSeconds(3);
        GetComponent<Animation>().Play("fk09_jizaiyiqi01");

        yield return new WaitForSeconds(4);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        lubiao3.SetActive(false);
        PlayParticle(yan);
        Invoke("EndGame", 4);
       
    }
    // 参数1 ：剪辑名称
    // 参数2 ：动画时间轴位置（如果想播放第一帧的姿态，就是 0 ）
    void AnimationReset(string name, float time)
    {
        // Enables the clip only for the Sample call, so the model takes the pose at the given time
        // without the clip staying active.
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
        // Cancels timers and coroutines so no later step runs, then plays clip 9 and sends ReGame
        // true.
        CancelInvoke();
        StopAllCoroutines();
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
        // EndRecord timers.
        EndRecord();

        CancelInvoke();
    }
    public override void ResetAll()
    {
        // Puts objects back to their opening visibility, returns to state 0, replays fk09_eat01
        // with clip 12 and runs Question after five seconds.
        GameObject g = GameObject.Find("UIScreen(Clone)");
        if (g)
        {
            g.SendMessage("ReGame", false);
        }
        xigua.SetActive(true);
        suliaodai.SetActive(true);
        suliaodai.SetActive(false);
        huatong.SetActive(false);
        lubiao1.SetActive(false);
        lubiao2.SetActive(false);
        lubiao3.SetActive(false);
        rain.SetActive(false);
        xiguapi.SetActive(false);
        tianxinmao.SetActive(false);

        state = 0;
        canClick = false;
        GetComponent<Animation>().Play("fk09_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        Invoke("Question", 5f);
        IsRecive = false;
    }
}
