/*
 * Runs a tap-driven AR scene in steps. After an optional intro video, two character animations and
 * the clips start, and an 8-second timer shows the first hint. Tapping shaxiaopi_01 moves the hats
 * and enables dragging through ControllerCup; the drag step completes once hat[1]'s local z passes
 * -0.05. Tapping the hat and then the ball tweens the ball to targetPos; when slot 0 falls silent
 * afterwards, the final clip plays and the UI gets ReGame true. Start records the ball's and the
 * hats' positions so that ResetAll can restore them.
 */
using UnityEngine;
using DG.Tweening;
using EasyAR;

public class Secret : ARLogicBase
{
    /*0 背景音乐
     * 1 咳嗽声效
     * 2 拿起帽子
     * 3 小球滑动
     * 4 监视声效
     * 5 最终______
     * 6 打喷嚏
     */
    public AudioClip[] clips;
    /// <summary>
    /// rings[0] marks the first tap, rings[1] the hat, rings[2] the ball.
    /// </summary>
    public GameObject[] rings;
    /// <summary>
    /// hat[1] is the one dragged and checked; prePos_Hat holds two entries, so hat can't be longer
    /// than two.
    /// </summary>
    public Transform[] hat;
    //移动球的位置
    public GameObject targetPos;
    //箭头
    public GameObject Arrow;

    /// <summary>
    /// Lets clips[4] repeat on slot 0 once the intro period ends; the ball tap clears it.
    /// </summary>
    bool canFillerPlay = false;
    //脚本
    ControllerCup ctrlHat;
    Animator animBaby;
    Animator animShipi;
    Transform ball;
    /// <summary>
    /// Step state: 1 first tap, 2 and 3 drag, 4 hat tap, 5 waiting for a timer, 6 ball tap, 7
    /// waiting for audio, 0 finished.
    /// </summary>
    int index = 1;

    Vector3 prePos_Ball;//小球的初始化位置
    Vector3[] prePos_Hat = new Vector3[2];//帽子的初始化位置
    GameObject baby;

    //获取是否有播放视频的脚本信息
    GetMovieData MovieData = new GetMovieData();//播放视频

    //开始播视频
    private PlayMovie plane;//播放小视频动画材质

    GameObject screen;

    /// <summary>
    /// Marks the 8-second intro period before the first hint appears.
    /// </summary>
    bool isStartPlay = false;
    float timer = 0;

    Transform PlanePosition;

    void Awake () {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        ctrlHat = (ControllerCup)GetComponentInChildren(typeof(ControllerCup));
        baby = transform.Find("mesh/ar06_baby").gameObject;
        animBaby = transform.Find("mesh/ar06_baby").GetComponent<Animator>();
        animShipi = transform.Find("mesh/ar6_shapi").GetComponent<Animator>();
        ball = transform.Find("color mesh/ar06_qiu");

        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    void Start()
    {
        index = 1;
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

            MovieData.GetData(GetMovieData.Jsoncontent, "BS0206MK2017CXEY.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }

        else
        {
            
            script.PlayAudioClip(clips[0], 0, false);
            canFillerPlay = true;
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true);
        }

        // The ball is stored in world space and the hats in local space, matching how ResetAll
        // restores each.
        prePos_Ball = ball.position;
        for (int i = 0; i < hat.Length; i++)
        {
            prePos_Hat[i] = hat[i].localPosition;
        }

        foreach (GameObject obj in rings)
        {
            obj.SetActive(false);
        }
    }

    void Update()
    {
        if (hasMovie)
        {
            if (!isLose)
            {
                plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
            }
            else
            {
                plane.transform.rotation = PlanePosition.rotation;
                plane.transform.localPosition = PlanePosition.localPosition;
            }
        }
        if (hasMovie && plane.isFinish)
        {
            script.PlayAudioClip(clips[0], 0, false);
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true);
            plane.isFinish = false;

            canFillerPlay = true;
        }



        if (isStartPlay)
        {
            timer += Time.deltaTime;
            // 8 s after the start, rings[0] appears and the timer is cleared.
            if (timer > 8)
            {
                isStartPlay = false;

                rings[0].SetActive(true);

                timer = 0;
            }
        }
        // Skipped during the intro; afterwards clips[4] plays whenever slot 0 is free.
        if (!isStartPlay && canFillerPlay && !script.IsPlaying(0))
        {
            print("没有其他音乐播放");
            script.PlayAudioClip(clips[4], 0, false);
        }


        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Step 1: hat[0] slides and hat[1] rises to y 0.36 over 1 s, dragging is enabled,
                // and ActiveRing opens step 3 after 5 s.
                if (hit.collider.name == "shaxiaopi_01"&&index==1)//第一步点击饼干罐子
                {
                    rings[0].SetActive(false);
                    hat[0].DOLocalMove(new Vector3(-0.188f, -0.03f, 0), 1);
                    hat[1].DOLocalMoveY(0.36f, 1);
                    ctrlHat.canDrag = true;
                    ctrlHat.dragcup = true;
                    script.PlayAudioClip(clips[1], 0, false);
                    index = 2;
                    Invoke("ActiveRing", 5);
                    
                }

                if (hit.collider.name == "hat" && index == 4)//第三步点击帽子
                {
                    rings[1].SetActive(false);
                    script.PlayAudioClip(clips[2], 0, false);
                    index = 5;
                    // ActiveRing1 shows the ball hint and opens step 6 after 5 s; ResetAll's
                    // CancelInvoke drops a pending call.
                    Invoke("ActiveRing1", 5);
                }

                // Clearing canFillerPlay leaves slot 0 to clips[3], so step 7 can detect when it
                // ends.
                if (hit.collider.name == "ar06_qiu" && index == 6)
                {
                    rings[2].SetActive(false);
                    ball.DOMove(targetPos.transform.position, 1);
                    script.PlayAudioClip(clips[3], 0, false);
                    canFillerPlay = false;
                    animBaby.Play("play");
                    animShipi.Play("OK");

                    index = 7;
                }
              
            }
        }

        // This check runs before the threshold check below, so a drag finished during step 2 keeps
        // isFinish set until ActiveRing makes index 3, and is then handled on the next frame.
        if (index == 3 && ctrlHat.isFinish)
        {
            Arrow.SetActive(false);
            hat[1].transform.localPosition = new Vector3(-0.171f, -0.027f, 0);
            index = 4;
            rings[1].SetActive(true);
            ctrlHat.isFinish = false;
        }

        // The snap puts z at -0.051, just under the -0.05 threshold, so the snap itself doesn't
        // trigger this check again.
        if ((index == 2 || index == 3) && hat[1].transform.localPosition.z > -0.05f)
        {
            ctrlHat.isFinish = true;
            hat[1].transform.localPosition = new Vector3(0f, 0.36f, -0.051f);
        }

        // Setting index to 0 makes this block run once.
        if (index == 7 && !script.IsPlaying(0))
        {
            index = 0;
            script.PlayAudioClip(clips[5],0,false);
            script.Stop(1);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
        }
    }

    void ActiveRing()
    {
        rings[1].SetActive(true);
        index = 3;
    }

    void ActiveRing1()
    {
        rings[2].SetActive(true);
        index = 6;
    }

    /// <summary>
    /// Sends ReGame false, cancels pending timers, and restarts either the video or the intro.
    /// DOKill stops running tweens before the hats and ball are put back, and the arrow is shown
    /// again.
    /// </summary>
    public override void ResetAll()
    {

        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }

        CancelInvoke();
        canFillerPlay =false;
        isStartPlay = false;
        timer = 0;
        if (hasMovie)
        {
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.isFinish = false;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[0], 0, false);
            canFillerPlay = true;
            isStartPlay = true;
            animShipi.Play("fachou");
            animBaby.Play("ku");
            script.PlayAudioClip(clips[6], 1, true);
        }

        index = 1;
        ctrlHat.isFinish = false;
        ctrlHat.canDrag = false;
        for (int i = 0; i < hat.Length; i++)
        {
            hat[i].DOKill();
            hat[i].localPosition = prePos_Hat[i];
        }
        ball.DOKill();
        ball.position = prePos_Ball;


        foreach (GameObject obj in rings)
        {
            obj.SetActive(false);
        }
        Arrow.SetActive(true);
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }
}
