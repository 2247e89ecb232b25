/*
 * Runs a staged AR scene for one model. Start pops the model up, and after 3 s Question clears
 * yun, plays the prompt and schedules StartRecord 12 s later. StartRecord opens the recording
 * stage (state 2) with timers for NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s, and
 * Skill can end it early. Five seconds after EndRecord, Update allows taps, and a tap on Box001 in
 * state 3 runs ShowAnimation1→2→3. These steps tween FixdedPosition to POS1 and then POS2 and
 * reveal objects before EndGame. The shared state, canClick, IsRecive and SpeakIsOver/timer decide
 * what Update and the timers do, and ResetAll restores the start layout and schedules Question
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FriendsAR : ARLogicBase
{
    /// <summary>
    /// Indices 0–3, 5–7, 9, 15 and 19 are read directly, so those slots must be filled.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    private bool canClick = false;
    /// <summary>
    /// 1 replays talk_02 during the prompt, 2 is recording, 3 waits for a tap, and 4 repeats the
    /// Scene run clip. ShowAnimation2 sets -1 and ShowAnimation3 sets 7, and neither of those has a
    /// case.
    /// </summary>
    private int state = 0;
    public GameObject Click;

    private bool IsRecive = false;
    private bool SpeakIsOver = false;
    private float timer = 0;

    /// <summary>
    /// The anchor's start position and rotation, saved in Awake and restored by ResetAll after the
    /// tweens to POS1 and POS2.
    /// </summary>
    private Vector3 CameraPos;
    private Vector3 CameraRot;
    public GameObject ball;
    public GameObject floor;
    public GameObject tumeimei;
    public GameObject zhuxiaopang;
    public GameObject HuaBi;
    /// <summary>
    /// The child Box001, the object a tap must hit. It is hidden during the sequence and shown
    /// again by ResetAll.
    /// </summary>
    private GameObject houzi;

    public GameObject Star;

    public Transform POS1;
    public Transform POS2;
    public GameObject HuaTong;
    public GameObject yun;

    public GameObject yan;
    public GameObject StarHB;

    public GameObject Scene;
    public GameObject FixdedPosition;
    public GameObject StarEffect;

    void Awake()
    {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        // Needs a direct child named Box001, or .gameObject throws.
        houzi = transform.Find("Box001").gameObject;
        zhuxiaopang.SetActive(false);
        yan.SetActive(false);
        Star.SetActive(false);
        HuaTong.SetActive(false);
        StarHB.SetActive(false);
        tumeimei.SetActive(false);
        StarEffect.SetActive(false);
        floor.SetActive(false);
        ball.SetActive(false);
        CameraRot = FixdedPosition.transform.localEulerAngles;
        CameraPos =  FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);
    }
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // Starts 0.1 below and at 0.1 height, then tweens over 1 s with OutBack to full size at y
        // 0.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        GetComponent<Animation>().Play("talk_02");
        Invoke("Question", 3);
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera mmtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mmtc)
        {
            mmtc.SetFix(fix);
        }
    }
    void Update()
    {
        // After EndRecord, about 5 s pass before Click appears and taps count.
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

        switch (state)
        {
            case 1:
                // Each time talk_02 stops, it restarts from its 1.5 s pose while the prompt plays.
                if (!GetComponent<Animation>().IsPlaying("talk_02"))
                {
                    AnimationReset("talk_02", 1.5f);
                    GetComponent<Animation>().Play("talk_02");
                }
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                // Between the 3 s and 9 s marks of ShowAnimation2, the run clip repeats whenever
                // it stops.
                if (!Scene.GetComponent<Animation>().IsPlaying("fk11_tumeimei_run"))
                {
                    Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");
                }
                break;
            case 5:
                break;
            case 6:
                break;
        }
        if (canClick)
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // Called for any hit, before the name check; it only acts in state 2.
                NoVoice();
                if (hit.transform.name == "Box001")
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
    /// <summary>
    /// In state 2, with no voice received yet, plays clip 1 and sends Skill2 true to the UI object.
    /// </summary>
    void NoVoice()
    {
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
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fa04_talk01");
    }
    public override void OnGameShow()
    {
    }
    /// <summary>
    /// Reached from the 60 s timer or Skill. It moves to state 3, hides the UI's Skill2 and
    /// progress bar, and restores the anchor position. Taps stay blocked until Update's 5-second
    /// wait ends.
    /// </summary>
    void EndRecord()
    {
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

        HuaTong.SetActive(false);
        PlayParticle(Star);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("talk_01");

        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        canClick = false;
    }
    /// <summary>
    /// The first call activates the object. Later calls restart its ParticleSystem, which must then
    /// exist.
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
    /// <summary>
    /// Cancels all pending Invoke calls, including a repeat from ResetAll, then schedules
    /// StartRecord 12 s later.
    /// </summary>
    void Question()
    {
        yun.SetActive(false);
        PlayParticle(yan);
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12f);
    }
    /// <summary>
    /// The timers count from here: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s.
    /// </summary>
    void StartRecord()
    {
        state = 2;
        canClick = true;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        HuaBi.SetActive(false);
        PlayParticle(StarHB);
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ProgressBar", true);
        }
        GetComponent<Animation>().Play("gave_01");
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown",54);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// Takes 1 + 2 + 1 + 3 = 7 s. tumeimei and ball only appear once the 1 s move to POS1
    /// completes.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        houzi.SetActive(false);
        Click.SetActive(false);
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[5], 0, false);
        FixdedPosition.transform.DOLocalRotateQuaternion(POS1.rotation, 1);
        FixdedPosition.transform.DOMove(POS1.position, 1).OnComplete(delegate ()
        {
            tumeimei.SetActive(true);
            ball.SetActive(true);
        });
        GetComponent<Animation>().Play("talk_03");
        yield return new WaitForSeconds(2);
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");
        yield return new WaitForSeconds(1);
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_football");
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation2");
    }
    /// <summary>
    /// Takes 1 + 3 + 6 = 10 s. State 4 lets Update keep the run clip going until state -1 stops it.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        ball.SetActive(false);
        StarEffect.SetActive(true);
        GetComponent<Animation>().Play("talk_03");
        script.PlayAudioClip(playVoice[6], 0, false);
        yield return new WaitForSeconds(3);
        state = 4;
        Scene.GetComponent<Animation>().Play("fk11_tumeimei_run");
        yield return new WaitForSeconds(6);
        state = -1;
        StartCoroutine("ShowAnimation3");
    }
    /// <summary>
    /// Takes 7 s, then EndGame follows 2 s later, so a tap leads to EndGame about 26 s later. floor
    /// and zhuxiaopang appear when the move to POS2 completes.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[7], 0, false);
        GetComponent<Animation>().Play("talk_03");
        FixdedPosition.transform.DOLocalRotateQuaternion(POS2.rotation, 1);
        FixdedPosition.transform.DOMove(POS2.position, 1).OnComplete(delegate ()
        {
            floor.SetActive(true);
            zhuxiaopang.SetActive(true);
        });
        yield return new WaitForSeconds(3);
        Scene.GetComponent<Animation>().Play("fk11_yongbao");
        yield return new WaitForSeconds(3);
        Invoke("EndGame", 2);
        state = 7;
    }
    /// <summary>
    /// Samples the pose of this object's clip name at time seconds, leaving the state disabled
    /// afterwards.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// CancelInvoke after EndRecord drops the recording stage's pending timers.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        CancelInvoke();
    }
    /// <summary>
    /// Stops every timer and coroutine, plays clip 9 and sends ReGame true to the UI object.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame",true);
        }
    }
    /// <summary>
    /// Sends ReGame false, puts the anchor and every toggled object back to their start state, and
    /// schedules Question in 3 s, which cancels earlier Invoke calls when it runs.
    /// </summary>
    public override void ResetAll()
    {
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        FixdedPosition.transform.localEulerAngles = CameraRot;
        zhuxiaopang.SetActive(false);
        yan.SetActive(false);
        Star.SetActive(false);
        houzi.SetActive(true);
        HuaTong.SetActive(false);
        StarHB.SetActive(false);
        HuaBi.SetActive(true);
        yun.SetActive(true);
        tumeimei.SetActive(false);
        StarEffect.SetActive(false);
        floor.SetActive(false);
        ball.SetActive(false);
        state = 0;
        canClick = false;
        GetComponent<Animation>().Play("talk_02");
        Invoke("Question", 3);
        IsRecive = false;
    }
}
