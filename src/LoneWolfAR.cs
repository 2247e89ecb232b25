/*
 * Runs a timed AR lesson for one animated character. After an eating intro it asks a question,
 * opens a 60-second recording window, and waits for a tap on the character. The tap plays three
 * chained scenes: Rain over tudi with yu, a growing tree, and then wuzi with Pen. After that the
 * UI is told the round is over. The integer state is read by Update every frame to keep the
 * current clip looping, either on this character or, in state 4, on yu using the clip named by
 * active. Invoke timers and coroutines move state forward. Narration goes through the shared
 * VoiceManager, UI changes go out by SendMessage, and PlayParticle restarts effects that are
 * already active.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LoneWolfAR : ARLogicBase {

    /// <summary>
    /// Tap prompt. Update shows it five seconds after EndRecord, and it is hidden when the tap is
    /// accepted or the scene resets.
    /// </summary>
    public GameObject Click;
    // 结束时摄像机回到原位
    private Vector3 CameraPos;

    // 音频
    public AudioClip[] playVoice = new AudioClip[20];

    // 鱼
    public GameObject yu;
    /// <summary>
    /// Shown only in ShowAnimation3 alongside wuzi; Awake and ResetAll hide it.
    /// </summary>
    public GameObject Pen;
    // 水滴
    public GameObject shui;
    // 食物
    public GameObject[] food;
    // 土地
    public GameObject tudi;
    // 种子
    public GameObject wuzi;
    // Star
    public GameObject Star;
    // 烟雾特效
    public GameObject yan;
    /// <summary>
    /// Effect replayed through PlayParticle when tree appears and again when tree is hidden.
    /// </summary>
    public GameObject yantree;
    // 小树
    public GameObject tree;
    // 位置需要固定前跟踪的位置
    public GameObject FixdedPosition;
    // 话筒
    public GameObject huatong;
    // 雨过程
    public GameObject Rain;

    // 可点击
    private bool canClick = false;
    // AR状态机
    private int state = 0;
    // 是否回复狼
    bool IsRecive = false;
    /// <summary>
    /// Set by EndRecord. While it is true, Update counts timer up and, past 5 seconds, shows Click,
    /// enables tapping and clears this flag.
    /// </summary>
    bool SpeakIsOver = false;
    /// <summary>
    /// Seconds counted since SpeakIsOver was set; it goes back to 0 when the prompt appears.
    /// </summary>
    float timer = 0f;

    /// <summary>
    /// Name of the clip that state 4 keeps looping on yu. ShowAnimation1 sets it to fk12_zhengzha
    /// and later switches it to Take 001 inside a tween callback.
    /// </summary>
    private string active;

    void Awake()
    {
        state = 0;

        // Finds the VoiceManager on the scene object named ARVoice, which every narration call
        // below uses.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);

        huatong.SetActive(false);

        IsRecive = false;

        // Every scene object starts hidden; the scenes and ResetAll control them from here on.
        Pen.SetActive(false);
        tudi.SetActive(false);
        wuzi.SetActive(false);
        tree.SetActive(false);
        yantree.SetActive(false);
        yan.SetActive(false);

        // Captured before any step moves the anchor, so EndRecord, ShowAnimation2 and ResetAll can
        // restore it.
        CameraPos = FixdedPosition.transform.localPosition;
        Click.SetActive(false);

        state = 3;
    }

	// Use this for initialization
	void Start () {
        // 进入ARScene
        state = 0;

        canClick = false;
        // Rain is hidden only here and in ResetAll; ShowAnimation1 turns it on.
        Rain.SetActive(false);
        Click.SetActive(false);

        // Starts 0.1 below and at 10% height, then tweens back to full over 1 second with InCubic.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.InCubic);
        transform.DOScaleY(1, 1).SetEase(Ease.InCubic);

        GetComponent<Animation>().Play("fk12_eat01");
        script.PlayAudioClip(playVoice[12], 0, false);
        // Question follows after 5.5 s, while ResetAll uses 5 s.
        Invoke("Question", 5.5f);
    }
    void Update()
    {
            //消失文字状态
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

            //动画状态机
            switch (state)
            {
                case 0:
                    // Start plays fk12_eat01; once it ends, fk12_eat02 takes over and stays as
                    // long as state is 0.
                    if (!GetComponent<Animation>().IsPlaying("fk12_eat01"))
                    {
                        GetComponent<Animation>().Play("fk12_eat02");
                    }
                    break;
                case 1:
                    if (!GetComponent<Animation>().IsPlaying("fk12_eat02"))
                    {
                        // In state 1 (set by Question), fk12_eat02 is replayed from its 3-second
                        // pose each time it stops.
                        AnimationReset("fk12_eat02", 3.0f);
                        GetComponent<Animation>().Play("fk12_eat02");
                    }
                    break;
                case 2:
                    if (!GetComponent<Animation>().IsPlaying("fk12_dihuatong01"))
                    {
                        // StartRecord plays fk12_dihuatong01 once, and after it ends this keeps
                        // fk12_dihuatong02 going.
                        GetComponent<Animation>().Play("fk12_dihuatong02");
                    }
                    break;
                case 3:
                    break;
                case 4:
                    // Loops whichever yu clip active currently names, so changing active mid-scene
                    // changes the loop without touching state.
                    if (!yu.GetComponent<Animation>().IsPlaying(active))
                    {
                        yu.GetComponent<Animation>().Play(active);
                    }
                    break;
                case 5:
                    // Set by the wuzi tween in ShowAnimation3. EndGame leaves state alone, so
                    // fk12_fachou keeps looping after the game ends.
                    if (!GetComponent<Animation>().IsPlaying("fk12_fachou"))
                    {
                        GetComponent<Animation>().Play("fk12_fachou");
                    }
                    break;
                case 6:
                    break;
                case 7:
                    break;
            }
            // 点击
            if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only a hit on the object named daweilang_01 in state 3 starts the scenes. A
                    // tap during recording (state 2) only reaches NoVoice.
                    if (hit.transform.name == "daweilang_01"&&state==3)
                    {
                        Click.SetActive(false);
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
                    }
                    NoVoice();
                }
            }
        }

        /// <summary>
        /// 无人说话
        /// </summary>
        void NoVoice()
        {
            // Called by the 30-second timer and by taps. During recording with no reply received,
            // it plays clip 1 and sends Skill2(true) to the UI.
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
        /// 接收到声音
        /// </summary>
        void ReceiveVoice()
        {
            IsRecive = true;
            script.PlayAudioClip(playVoice[2], 0, false);
            GetComponent<Animation>().Play("fk12_eat02");
        }

        public override void OnGameShow()
        {
        }

        

        /// <summary>
        /// 结束录音
        /// </summary>
        void EndRecord()
        {
            // Reached from the 60-second timer or from Skill. State 3 is the only state in which a
            // tap starts ShowAnimation1.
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
            // StartRecord already activated Star, so here PlayParticle stops and replays it.
            PlayParticle(Star);
            huatong.SetActive(false);
            FixdedPosition.transform.localPosition = CameraPos;
            // Puts fk12_eat02 at its 1-second pose before playing it, so the closing clip starts
            // from that frame.
            AnimationReset("fk12_eat02", 1);
            GetComponent<Animation>().Play("fk12_eat02");
            script.PlayAudioClip(playVoice[3], 0, false);

            SpeakIsOver = true;
            canClick = false;
        }

        /// <summary>
        /// 提出问题
        /// </summary>
        void Question()
        {
            // Hides every food object; ResetAll shows them again.
            foreach (var item in food)
            {
                item.SetActive(false);
            }
            PlayParticle(yan);
            // Clears every pending Invoke on this component before the next timer is set.
            CancelInvoke();
            state = 1;
            script.PlayAudioClip(playVoice[0], 0, false);
            // Gives 18 s for the question before recording opens.
            Invoke("StartRecord", 18);

        }

        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="se"></param>
        void PlayParticle(GameObject se)
        {
            // An inactive effect is simply activated. An active one is stopped and played again so
            // it restarts, which requires a ParticleSystem on the same object.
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

        /// <summary>
        /// 开始录音
        /// </summary>
        void StartRecord()
        {
            state = 2;
            canClick = true;
            PlayParticle(Star);
            huatong.SetActive(true);
            // Moves the anchor for the recording view; EndRecord restores CameraPos.
            FixdedPosition.transform.localPosition = new Vector3(0, 1.0f, -1.2f);
            GetComponent<Animation>().Play("fk12_dihuatong01");
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
            {
                go.SendMessage("ProgressBar", true);
            }
            // Timers are measured from this call: NoVoice at 30 s, TimeDown at 54 s and EndRecord
            // at 60 s. Skill cancels them when it ends recording early.
            Invoke("NoVoice", 30);
            Invoke("EndRecord", 60);
            Invoke("TimeDown", 54);
        }
        /// <summary>
        /// 计时器
        /// </summary>
        void TimeDown()
        {
            script.PlayAudioClip(playVoice[15], 0, false);
        }
        /// <summary>
        /// 换位置
        /// </summary>
        /// <param name="fix"></param>
        public override void SetObjFix(bool fix)
        {
            // Also passes the fix flag to a MoveModelToCamera on the parent, when the parent has
            // one.
            base.SetObjFix(fix);
            MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
            if (move)
            {
                move.SetFix(fix);
            }
        }
        /// <summary>
        /// 动画一
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowAnimation1()
        {
            Click.SetActive(false);
            yield return new WaitForSeconds(1);

            AnimationReset("fk12_eat02", 3.0f);
            Rain.SetActive(true);
            GetComponent<Animation>().Play("fk12_eat02");
            // Moves the anchor for the Rain scene; ShowAnimation2 puts CameraPos back.
            FixdedPosition.transform.localPosition = new Vector3(0, 1.18f, -4.45f);

            script.PlayAudioClip(playVoice[5], 0, false);

            tudi.SetActive(true); 
            active = "fk12_zhengzha";
            // State 4 makes Update loop the yu clip named by active, starting with fk12_zhengzha.
            state = 4;
            // shui is reset to zero scale at its origin each run, so it grows in again even after
            // an earlier run.
            shui.transform.localScale = Vector3.zero;
            shui.transform.localPosition = Vector3.zero;
            
            tudi.transform.localScale = new Vector3(1, 0.1f, 1);
            // tudi rises from 10% height over 1 s. Then yu plays fk12_zhengzha, shui grows over 2
            // s, and finally shui drifts to z 0.2 while active switches the loop to Take 001.
            tudi.transform.DOScaleY(1, 1).SetEase(Ease.InCubic).OnComplete(
                () =>
                {
                    yu.GetComponent<Animation>().Play("fk12_zhengzha");
                    shui.transform.DOScale(new Vector3(1, 1, 1), 2).OnComplete(
                        () =>
                        {
                            shui.transform.DOLocalMoveZ(0.2f, 2);
                            active = "Take 001";
                            yu.GetComponent<Animation>().Play("Take 001");
                        });
                });
            // The 9 s wait outlasts the chained 1 + 2 s tweens, so the Take 001 loop is running
            // before the scene ends.
            yield return new WaitForSeconds(9);

            state = -1;
            // State -1 stops the yu loop, and tudi shrinks to zero over 2 s before it is
            // deactivated. The next scene starts without waiting for the shrink; the explicit
            // scale set above undoes it on a later run.
            tudi.transform.DOScale(Vector3.zero, 2).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    tudi.SetActive(false);
                });
            StartCoroutine("ShowAnimation2");
        }

        /// <summary>
        /// 动画二
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowAnimation2()
        {
            yield return new WaitForSeconds(1);
            AnimationReset("fk12_eat02", 3.0f);
            GetComponent<Animation>().Play("fk12_eat02");
            script.PlayAudioClip(playVoice[6], 0, false);

            // Restores the anchor moved in ShowAnimation1.
            FixdedPosition.transform.localPosition = CameraPos;

            yield return new WaitForSeconds(3);

            tree.SetActive(true);
            PlayParticle(yantree);
            // tree starts at scale 0.1534 and y -4.255, then over 3 s moves to y -6.563 and grows
            // to 0.2367.
            tree.transform.localPosition = new Vector3(-0.383f, -4.255f, 0.992f);
            tree.transform.localScale = new Vector3(0.1534397f, 0.1534397f, 0.1534397f);
            tree.transform.DOLocalMoveY(-6.563f, 3.0f);
            tree.transform.DOScale(new Vector3(0.2366695f, 0.2366695f, 0.2366695f),3);
            yield return new WaitForSeconds(4);

            // tree is hidden one second after its 3-second tween, with a second smoke burst.
            tree.SetActive(false);
            PlayParticle(yantree);
            StartCoroutine("ShowAnimation3");
        }

        /// <summary>
        /// 动画三
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowAnimation3()
        {
            yield return new WaitForSeconds(1);

            AnimationReset("fk12_eat02", 3.0f);
            GetComponent<Animation>().Play("fk12_eat02");
            script.PlayAudioClip(playVoice[7], 0, false);

            yield return new WaitForSeconds(3);

            Pen.SetActive(true);
            wuzi.SetActive(true);
            wuzi.transform.localPosition = new Vector3(0, -0.8f, 0);
            wuzi.transform.localScale = new Vector3(1, 0.1f, 1);
            wuzi.transform.DOLocalMoveY(0, 1).SetEase(Ease.InCubic);
            // The wuzi rise runs over 1 s; only when it completes does state 5 start the
            // fk12_fachou loop.
            wuzi.transform.DOScaleY(1, 1).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    state = 5;
                    GetComponent<Animation>().Play("fk12_fachou");
                });
            

            yield return new WaitForSeconds(4.5f);

            // EndGame runs 4.5 + 5 s after Pen and wuzi appear.
            Invoke("EndGame", 5); 
        }

        /// <summary>
        /// 动画重置
        /// </summary>
        /// <param name="name">动画名称</param>
        /// <param name="time">动画时间点</param>
        void AnimationReset(string name, float time)
        {
            // Sets the clip's time and enables it just long enough for Sample to apply that pose,
            // then disables it; the caller's Play follows.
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
            // Cancels remaining timers and scene coroutines, plays clip 9 and sends ReGame(true)
            // to the UI.
            CancelInvoke();
            StopAllCoroutines();
            script.PlayAudioClip(playVoice[9], 0, false);
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
                go.SendMessage("ReGame", true);
        }

        /// <summary>
        /// 技能键
        /// </summary>
        public override void Skill()
        {
            EndRecord();
            // EndRecord schedules nothing, so cancelling afterwards only removes the timers left
            // by StartRecord.
            CancelInvoke();
            
        }

        /// <summary>
        /// 重新开始
        /// </summary>
        public override void ResetAll()
        {
            GameObject go = GameObject.Find("UIScreen(Clone)");
            if (go)
                go.SendMessage("ReGame", false);

            huatong.SetActive(false);
            Pen.SetActive(false);
            // Brings back the food that Question hid and hides every scene object again.
            foreach(var item in food)
            {
                item.SetActive(true);
            }
            tudi.SetActive(false);
            Rain.SetActive(false);
            wuzi.SetActive(false);
            tree.SetActive(false);
            yantree.SetActive(false);
            yan.SetActive(false);

            FixdedPosition.transform.localPosition = CameraPos;

            state = 0;

            canClick = false;
            GetComponent<Animation>().Play("fk12_eat01");
            script.PlayAudioClip(playVoice[12], 0, false);
            // Restarts the chain after 5 s, and IsRecive is cleared so NoVoice can act in the next
            // recording.
            Invoke("Question", 5);
            IsRecive = false;
            
        }
}
