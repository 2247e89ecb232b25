/*
 * Drives a timed, voiced AR scene as a chain of delayed steps, with state recording the current
 * step. Start grows the model into place and invokes Drawing, whose tweens lead to Question.
 * Question invokes StartRecord, and StartRecord schedules NoVoice, TimeDown and EndRecord; Skill
 * jumps straight to EndRecord. After EndRecord, Update waits five seconds before allowing a tap on
 * shaxiaopi_01. That tap starts ShowAnimation1, ShowAnimation2 and ShowAnimation3 in sequence, and
 * they end in EndGame. Update loops the animation that matches the current state, and ResetAll
 * cancels every invoke, coroutine and tween before restarting the chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class YuanyuanAR : ARLogicBase
{
    /// <summary>
    /// The indices used go up to 19, so the array needs at least 20 clips.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    private bool canClick = false;
    /// <summary>
    /// The step in the sequence: 0 drawing, 1 question, 2 recording, 3 waiting for a tap, 4
    /// watching the stars, and -1 after that, for which Update loops no clip.
    /// </summary>
    private int state = 0;
    private bool IsRecive = false;
    private bool SpeakIsOver = false;

    private Vector3 FixedPos;
    private Vector3 CameraRot;
    private float timer = 0;
    public GameObject huaban;
    public GameObject yan;
    public GameObject huatong;
    public GameObject star;
    public GameObject XingXing;
    public GameObject huabi;
    public GameObject chuang;
    public GameObject Changcheng;
    public GameObject Effect;
    public GameObject EffectPos;
    public GameObject shaxiaopi;
    public GameObject tiaosepan;
    public GameObject feichuan;
    public Transform FixedPostion;

    private void Awake() 
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        // The drawing effect starts at the Click marker and tweens toward EffectPos in Drawing.
        Effect.transform.position = Click.transform.position;
        //相机偏移值
        CameraRot = FixedPostion.localEulerAngles;
        Effect.SetActive(false);
        XingXing.SetActive(false);
        chuang.SetActive(false);
        star.SetActive(false);
        transform.eulerAngles = new Vector3(0, -60, 0);
        huatong.SetActive(false);
        IsRecive = false;
        Click.SetActive(false);
        FixedPos = FixedPostion.localPosition;
    }
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        Changcheng.SetActive(false);
        // Starts sunk 0.1 below and squashed to 0.1 in height, then rises and grows to full size
        // over one second with an overshoot ease.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1f).SetEase(Ease.OutBack);

        GetComponent<Animation>().Play("fk15_huahua");
        Invoke("Drawing",3f);
    }
    void Update()
    {
        // EndRecord sets SpeakIsOver; five seconds later the Click marker appears and taps are
        // accepted again.
        if (SpeakIsOver)
        {
            timer += Time.deltaTime;
            if (timer > 5)
            {
                Click.SetActive(true);
                timer = 0;
                canClick = true;
                SpeakIsOver = false;
            }
        }
        #region 重播动作
        switch (state)
        {
            case 0:
                if (!GetComponent<Animation>().IsPlaying("fk15_huahua"))
                {
                    GetComponent<Animation>().Play("fk15_huahua");
                }
                break;
            case 1:
                if (!GetComponent<Animation>().IsPlaying("fk15_shuohua"))
                {
                    GetComponent<Animation>().Play("fk15_shuohua");
                }
                break;
            case 2:
                if (!GetComponent<Animation>().IsPlaying("fk15_dihuatong"))
                {
                    // Once the fk15_dihuatong intro clip is no longer playing, this switches to
                    // fk15_dihuatongxunhuan.
                    GetComponent<Animation>().Play("fk15_dihuatongxunhuan");
                }
                break;
            case 3:
                break;
            case 4:
                if (!GetComponent<Animation>().IsPlaying("fk15_kanxingxing"))
                {
                    GetComponent<Animation>().Play("fk15_kanxingxing");
                }
                break;
            case 5:
                break;
            case 6:
                break;
        }
        #endregion
        #region 点中沙小皮的动作
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "shaxiaopi_01")//沙小皮
                    {
                        // A tap is honored only in state 3, and the marker and canClick are
                        // cleared at once, so a second tap cannot start the chain again.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // Runs for any collider hit; during recording (state 2) any tap repeats the
                    // prompt.
                    NoVoice();
                }
            }
        #endregion
    }


    //加固定的方法
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // transform.parent must exist, or this throws; the MoveModelToCamera call is skipped when
        // the parent has no such component.
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }

    void NoVoice()
    {
        // Plays the prompt and shows the Skill2 UI only while recording and only if IsRecive is
        // still false.
        if (state == 2 && !IsRecive)//点击表情
        {
            script.PlayAudioClip(playVoice[1], 0, false);
            GameObject screen = GameObject.Find("UIScreen(Clone)");
            if (screen)
            {
                screen.SendMessage("Skill2", true);
            }

        }
    }

    //回应
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fk15_shuohua");
    }

    public override void OnGameShow()
    {

    }
    //画小苗的效果
    void Drawing()
    {
        Effect.SetActive(true);
        // Three chained steps: the effect tweens to EffectPos over three seconds, Changcheng
        // unfolds from zero depth over one second, and the model turns to -180° on y over three
        // seconds before Question runs.
        Effect.transform.DOMove(EffectPos.transform.position, 3f).OnComplete(delegate
        {
            Changcheng.SetActive(true);
            Effect.SetActive(false);
            Changcheng.transform.localScale = new Vector3(1, 1, 0);
            Changcheng.transform.DOScaleZ(1, 1).SetEase(Ease.OutBack);
            transform.DORotate(new Vector3(0, -180, 0), 3, RotateMode.Fast).OnComplete(delegate
            {
                Question();
            });
        });
    }



    void EndRecord()
    {
        // The state changes first, so the Update switch stops looping the recording clip and a tap
        // on shaxiaopi_01 becomes valid.
        state = 3;
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("Skill2", false);
            screen.SendMessage("ProgressBar", false);
        }
        if (IsRecive)
        {
            ReceiveVoice();
        }

        huatong.SetActive(false);
        PlayParticle(star);
        // Returns the camera anchor to the pose captured in Awake.
        FixedPostion.localPosition = FixedPos;
        FixedPostion.localEulerAngles = CameraRot;

        GetComponent<Animation>().Play("fk15_shuohua");
        script.PlayAudioClip(playVoice[3], 0, false);
        // canClick stays false until Update's five-second SpeakIsOver timer sets it.
        SpeakIsOver = true;
        canClick = false;
    }



    //出现问题
    void Question()
    {
        state = 1;
        PlayParticle(yan);
        Changcheng.SetActive(false);
        huabi.SetActive(false);
        huaban.SetActive(false);

        GetComponent<Animation>().Play("fk15_shuohua");
        script.PlayAudioClip(playVoice[0], 0, false);
        // Recording starts 12 seconds after the question begins.
        Invoke("StartRecord",12f);
    }

    
    //开始收取信息
    void StartRecord()
    {

        state = 2;
        canClick = true;
        PlayParticle(star);
        huatong.SetActive(true);
        // Moves the camera anchor to a fixed recording pose; EndRecord restores it.
        FixedPostion.localPosition = new Vector3(0, 0.7f, -1);
        FixedPostion.localEulerAngles = new Vector3(15, 0, 90);
        GetComponent<Animation>().Play("fk15_dihuatong");
        //进度条开
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ProgressBar", true);
        }
        // Timeline from the start of recording: a prompt at 30 s, a countdown voice at 54 s, and
        // the end at 60 s, unless Skill cancels these first.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54f);
    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }


    //奇怪的星星
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1f);
        XingXing.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0, false);
        GetComponent<Animation>().Play("fk15_shuohua");
        yield return new WaitForSeconds(3f);
        // State 4 makes Update loop fk15_kanxingxing; three seconds later state -1 stops any
        // looping before ShowAnimation2.
        state = 4;
        GetComponent<Animation>().Play("fk15_kanxingxing");
        yield return new WaitForSeconds(3f);
        XingXing.SetActive(false);
        state = -1;
        StartCoroutine("ShowAnimation2");
    }
    //小苗睡着了
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1f);
        GetComponent<Animation>().Play("fk15_shuijiao");
        script.PlayAudioClip(playVoice[6], 0, false);
        chuang.SetActive(true);
        PlayParticle(yan);
        yield return new WaitForSeconds(7f);
        chuang.SetActive(false);
        PlayParticle(yan);
        StartCoroutine("ShowAnimation3");
    }

    //小苗做梦
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1f);
        script.PlayAudioClip(playVoice[7], 0, false);
        GetComponent<Animation>().Play("fk15_shuohua");
        yield return new WaitForSeconds(3f);
        //游戏结束
        shaxiaopi.SetActive(false);
        PlayParticle(yan);
        tiaosepan.SetActive(false);
        feichuan.GetComponent<Animation>().Play("fk14_fly");
        yield return new WaitForSeconds(3f);
        // The final step fires 2 s after this coroutine's last wait, about 21 seconds after the
        // tap on shaxiaopi_01 (7 + 8 + 7 - 1 for the first coroutine's wait, counting every wait).
        Invoke("EndGame", 2f);
    }


    /// <summary>
    /// Poses the model at the given time in the named clip by enabling the clip, sampling it once,
    /// and disabling it again, without playing it.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    //结束游戏
    void EndGame()
    {
        // Clears any leftover invokes and coroutines before the replay offer is sent to the UI.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
    }

    void PlayParticle(GameObject se)
    {
        // An inactive object is just activated; an active one has its particle system stopped and
        // played again, so it restarts. An active object must carry a ParticleSystem.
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


    public override void Skill()
    {
        // EndRecord runs first; CancelInvoke then drops the pending NoVoice, TimeDown and
        // EndRecord from StartRecord, so recording does not end a second time.
        EndRecord();
        CancelInvoke();
    }
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }

        CancelInvoke();
        StopAllCoroutines();
        // Killing the tweens stops Drawing's OnComplete chain from calling Question after the
        // reset.
        transform.DOKill();
        Effect.transform.DOKill();
        SpeakIsOver = false;
        timer = 0;
        Click.SetActive(false);
        state = 0;
        canClick = false;
        Effect.SetActive(false);
        XingXing.SetActive(false);
        chuang.SetActive(false);
        shaxiaopi.SetActive(true);
        tiaosepan.SetActive(true);
        huabi.SetActive(true);
        huaban.SetActive(true);
        star.SetActive(false);
        huatong.SetActive(false);
        transform.position = Vector3.zero;
        transform.eulerAngles = new Vector3(0, -60, 0);
        Effect.transform.position = Click.transform.position;
        Changcheng.SetActive(false);
        FixedPostion.localPosition = FixedPos;
        FixedPostion.localEulerAngles = CameraRot;
        GetComponent<Animation>().Play("fk15_huahua");
        // Restarts the sequence exactly as Start does, with Drawing three seconds later.
        Invoke("Drawing", 3f);
        IsRecive = false;
    }
}
