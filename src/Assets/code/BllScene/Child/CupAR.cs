/*
 * Runs a staged AR scene for one model. Start pops the model up and plays tumeimei's intro, then
 * after 2.1 s Question plays the prompt and schedules StartRecord 10 s later. StartRecord opens
 * the recording stage (state 2), where timers fire NoVoice at 30 s, TimeDown at 54 s and EndRecord
 * at 60 s; Skill ends the stage at once. Five seconds after EndRecord, Update re-enables tapping,
 * and a tap on tumeimei_01 in state 3 runs ShowAnimation1→2→3, which ends in EndGame. The shared
 * fields (state, canClick, IsRecive, SpeakIsOver/timer) decide what Update and the timers do, and
 * ResetAll rewinds them and schedules Question again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CupAR : ARLogicBase
{
    /// <summary>
    /// Clips are read by fixed index: 19 loops from Awake, 0 is the prompt, 1–3 belong to the
    /// recording stage, 5–7 to the three coroutine steps, 9 to EndGame and 15 to TimeDown, so each
    /// of those slots must be filled.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    private bool canClick = false;
    /// <summary>
    /// Stage marker: 1 replays the intro while the prompt plays, 2 is recording, 3 waits for a tap;
    /// Update only acts on 1 and 2, and taps only start the sequence in 3.
    /// </summary>
    private int state = 0;
    public GameObject Click;
    /// <summary>
    /// FixdedPosition's starting local position, restored by EndRecord and ResetAll after
    /// StartRecord and the coroutines move it.
    /// </summary>
    private Vector3 CameraPos;

    /// <summary>
    /// Becomes true in ReceiveVoice; while true, NoVoice stays silent and EndRecord calls
    /// ReceiveVoice again. Only ResetAll clears it.
    /// </summary>
    private bool IsRecive = false;
    /// <summary>
    /// Set by EndRecord; Update then counts timer up past 5 s (about 300 frames at 60 fps) before
    /// showing Click and allowing taps.
    /// </summary>
    private bool SpeakIsOver = false;
    private float timer = 0;
    public GameObject huatong;
    public GameObject juanjuanyang;
    public GameObject tianxiaomao;
    public GameObject tumeimei;
    public GameObject Star;

    public GameObject[] baoxiang;
    public GameObject zuqiu;
    public GameObject FixdedPosition;
    /// <summary>
    /// Leaves state at 3, but Start runs afterwards and sets it back to 0.
    /// </summary>
    void Awake()
    {
        state = 0;
        // script comes from ARLogicBase; a GameObject named ARVoice with a VoiceManager must
        // exist, or this throws.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        IsRecive = false;
        Star.SetActive(false);
        huatong.SetActive(false);
        zuqiu.SetActive(true);
        // Captured here before StartRecord or the coroutines move the object.
        CameraPos = FixdedPosition.transform.localPosition;
        Click.SetActive(false);
        foreach (GameObject go in baoxiang)
        {
            go.SetActive(false);
        }
        state = 3;
    }
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // The model starts sunk 0.1 below and squashed to 0.1 height, then tweens over 1 s with
        // OutBack to y 0 and full height, giving a pop-up entry.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        // Speeds go back to 1 because ResetAll plays these clips at -1 to rewind them.
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = 1;
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = 1;
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
        Invoke("Question", 2.1f);
    }
    void Update()
    {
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
        // While state is 1 the intro replays from its 2.5 s pose each time it stops. While state
        // is 2, dihuatong02 repeats once dihuatong01 from StartRecord has finished.
        switch (state)
        {
            case 1:
                if (!tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_chuchang"))
                {
                    AnimationReset("fk13_tumeimei_chuchang", 2.5f);
                    tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
                }
                break;

            case 2:
                if (!tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_dihuatong01") && !tumeimei.GetComponent<Animation>().IsPlaying("fk13_tumeimei_dihuatong02"))
                {
                    tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_dihuatong02");
                }
                break;

            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                break;
        }

        // Fires on a mouse press or when the first touch ends. Any raycast hit also calls NoVoice,
        // which does nothing outside state 2.
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "tumeimei_01")
                    {
                        // Click and canClick are cleared before the coroutine starts, so a second
                        // tap cannot start the sequence twice.
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    NoVoice();
                }
            }
    }
    /// <summary>
    /// Runs from the 30 s timer and on every tap that hits. In state 2, if no voice has been
    /// received, it plays clip 1 and sends Skill2 true to the UI object.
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
        GetComponent<Animation>().Play("fk09_sit01");
    }
    public override void OnGameShow()
    {
        
    }
    /// <summary>
    /// Reached from the 60 s timer or from Skill. It moves to state 3, hides the UI's Skill2 and
    /// progress bar, and undoes StartRecord's changes to huatong, zuqiu and the camera anchor.
    /// canClick stays false until Update's 5-second wait ends.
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

        huatong.SetActive(false);
        PlayParticle(Star);
        zuqiu.SetActive(true);
        FixdedPosition.transform.localPosition = CameraPos;
        AnimationReset("fk13_tumeimei_chuchang", 2.5f);
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");

        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        canClick = false;
    }

    /// <summary>
    /// Passes the fix flag on to a MoveModelToCamera on the parent, if one exists; transform.parent
    /// must not be null.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera mmtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mmtc)
        {
            mmtc.SetFix(fix);
        }
    }
    /// <summary>
    /// CancelInvoke drops every pending Invoke on this component, including a repeat from ResetAll,
    /// before StartRecord is scheduled 10 s later.
    /// </summary>
    void Question()
    {
        CancelInvoke();
        state = 1;
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 10f);
    }
    /// <summary>
    /// The first call only activates the object, so its particles play on enable. Later calls
    /// restart the ParticleSystem, which must then exist on the object.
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
    /// Timers run from this call: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s.
    /// </summary>
    void StartRecord()
    {
        state = 2;
        canClick = true;
        zuqiu.SetActive(false);
        huatong.SetActive(true);
        PlayParticle(Star);
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1f);
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_dihuatong01");
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ProgressBar", true);
        }
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }
    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }
    /// <summary>
    /// Each of the three steps waits 1 + 3 + 3 = 7 s, and ShowAnimation3 calls EndGame 5 s later,
    /// so a tap leads to EndGame about 26 s later. They are started by name, so StopAllCoroutines
    /// ends them.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        
        Click.SetActive(false);
        zuqiu.SetActive(false);
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[5], 0, false);

        foreach(GameObject go1 in baoxiang)
        {
            go1.SetActive(true);
        }

        yield return new WaitForSeconds(3);
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = 1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_kaibaoxiang");
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation2");

    }
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[6], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(1, 0.837f, -1.64f);
        yield return new WaitForSeconds(3);
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = 1;
        tianxiaomao.GetComponent<Animation>().Play("fk13_kaibaoxiang");
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(playVoice[7], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(-1, 0.837f, -1.64f);
        yield return new WaitForSeconds(3);
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = 1;
        juanjuanyang.GetComponent<Animation>().Play("fk13_juanjuanyang_kaibaoxiang");
        yield return new WaitForSeconds(3);
        Invoke("EndGame", 5);
    }
    /// <summary>
    /// Applies the pose of tumeimei's clip name at time seconds: the state is enabled, sampled once
    /// and disabled again. name must be a clip on tumeimei's Animation.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        tumeimei.GetComponent<Animation>()[name].time = time;
        tumeimei.GetComponent<Animation>()[name].enabled = true;
        tumeimei.GetComponent<Animation>().Sample();
        tumeimei.GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// Stops every timer and coroutine, so nothing from earlier stages fires afterwards, then sends
    /// ReGame true to the UI object.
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
    /// Ends recording at once. CancelInvoke runs after EndRecord so the pending NoVoice, TimeDown
    /// and 60 s EndRecord timers do not fire later.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        CancelInvoke();
    }
    /// <summary>
    /// Restores the objects to how Awake left them and plays the three clips backward at speed -1.
    /// Question, due in 2.1 s, restarts the flow.
    /// </summary>
    public override void ResetAll()
    {
        GameObject go = GameObject.Find("UIScreen(Clone)");
        if (go)
        {
            go.SendMessage("ReGame", false);
        }
        CancelInvoke();
        StopAllCoroutines();
        SpeakIsOver = false;
        timer = 0;
        Star.SetActive(false);
        huatong.SetActive(false);
        zuqiu.SetActive(true);
        FixdedPosition.transform.localPosition = CameraPos;
        Click.SetActive(false);
        foreach (GameObject go1 in baoxiang)
        {
            go1.SetActive(false);
        }
        state = 0;
        canClick = false;
        tianxiaomao.GetComponent<Animation>()["fk13_kaibaoxiang"].speed = -1;
        tianxiaomao.GetComponent<Animation>().Play("fk13_kaibaoxiang");
        juanjuanyang.GetComponent<Animation>()["fk13_juanjuanyang_kaibaoxiang"].speed = -1;
        juanjuanyang.GetComponent<Animation>().Play("fk13_juanjuanyang_kaibaoxiang");
        tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed = -1;
        tumeimei.GetComponent<Animation>().Play("fk13_tumeimei_chuchang");
        Invoke("Question", 2.1f);
        IsRecive = false;
    }
}
