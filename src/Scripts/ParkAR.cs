/*
 * Runs a timed AR scene: the model rises in, a question is spoken, then a 60-second recording
 * phase shows a microphone prop and a UI progress bar. After that, a tap on the object named
 * "juanjuanyang_01" starts three chained coroutines that show props, play voice clips and walk a
 * second character in, ending by asking the UI for a replay. Progress lives in the integer state,
 * which Update reads both to loop animations and to decide whether a tap starts the show. Timed
 * steps rely on Invoke and coroutines, so only CancelInvoke and StopAllCoroutines in EndGame and
 * ResetAll halt a running sequence. The UI object "UIScreen(Clone)" is reached by name through
 * SendMessage, and ResetAll restores the layout that Awake sets up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ParkAR : ARLogicBase
{
    /// <summary>
    /// Indexed directly by the sequence (19 in Awake, 0 question, 1 no-voice prompt, 2 received, 3
    /// end of recording, 15 countdown, 5, 16, 12, 6, 13, 7, 14 in the show, 9 at the end), so at
    /// least 20 entries are needed or index 19 throws.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    /// <summary>
    /// Gates tap handling in Update; turned on by StartRecord and again five seconds after
    /// EndRecord.
    /// </summary>
    private bool canClick = false;
    /// <summary>
    /// The code here sets 0, 1, 2, 3, 5 and 6; Update loops animations for 1, 2 and 5, and a tap
    /// starts the show only in 3.
    /// </summary>
    private int state = 0;//0--kaichang   1--tiaowen   2--jilu    3--jilujieshu    5--walk
    /// <summary>
    /// Once true, NoVoice stays silent and EndRecord calls ReceiveVoice; only Awake and ResetAll
    /// clear it.
    /// </summary>
    private bool IsRecive = false;

	/// <summary>
	/// Captured in Awake from FixdedPosition so EndRecord and ResetAll can move the camera anchor
	/// back after StartRecord and the show coroutines shift it.
	/// </summary>
	private Vector3 CameraPos;//相机定位位置
	private Quaternion CameraRot;//相机定位位置
	/// <summary>
	/// Saved in Awake before ShowAnimation3 tweens the character, so ResetAll can put it back.
	/// </summary>
	private Vector3 tianxiaomiaoPos;

    public GameObject fangdajing;
    public GameObject Star;

	public GameObject Panzi;

	public GameObject chazi;
	public GameObject huabi;//画笔
	public GameObject HuaTong;//话筒
	public GameObject tianxiaomiao;

    public GameObject putao01;//葡萄01
    public GameObject putao02;//葡萄02
    public GameObject putao03;//葡萄03
    public GameObject putao04;//葡萄04

	public GameObject bihe;//笔盒
    public GameObject EffectStar;

    public GameObject zhuozi;
    public GameObject yan;

    public GameObject FixdedPosition;

    void Awake()
    {
        state = 0;
        // Requires an object named "ARVoice" with a VoiceManager in the scene; Find would return
        // null and the GetComponent call would throw otherwise.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        fangdajing.SetActive(true);

        tianxiaomiao.SetActive(false);
        tianxiaomiaoPos = tianxiaomiao.transform.localPosition;

        CameraPos = FixdedPosition.transform.localPosition;
        CameraRot = FixdedPosition.transform.localRotation;
        HuaTong.SetActive(false);
        chazi.SetActive(false);
        huabi.SetActive(false);
		bihe.SetActive(false);
		Star.SetActive(false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        zhuozi.SetActive(true);
        putao03.SetActive(false);
        EffectStar.SetActive(false);
        yan.SetActive(false);
        putao04.SetActive(false);
        IsRecive = false;
        Panzi.SetActive(false);
        Click.SetActive(false);
    }

    /// <summary>
    /// The object starts at y -0.1 and 10% height and grows to full size at y 0 over one second
    /// with an overshooting ease; Question follows two seconds later.
    /// </summary>
    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);

        transform.localPosition = new Vector3(0,-0.1f,0);
		transform.localScale = new Vector3(1,0.1f,1);
		transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		transform.DOScaleY(1,1).SetEase(Ease.OutBack);

        GetComponent<Animation>().Play("fk07_kaichang");
        Invoke("Question", 2.0f);
    }

	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		// Assumes the object has a parent; the fix flag is forwarded only when that parent carries
		// a MoveModelToCamera.
		MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
		if(move)
			move.SetFix(fix);
	}

	/// <summary>
	/// Set by EndRecord; Update adds frame time to timer, and once it passes 5 seconds it shows the
	/// Click hint and re-enables taps, clearing both so it fires once.
	/// </summary>
	private bool SpeakIsOver = false;
	private float timer = 0;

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

        switch (state)
        {
            case 1:
                // Poses the model at the clip's 1-second frame before replaying it, keeping the
                // question pose looping while state is 1.
                if (GetComponent<Animation>().IsPlaying("fk07_kaichang") == false)
                {
                    AnimationReset("fk07_kaichang", 1);
                    GetComponent<Animation>().Play("fk07_kaichang");
                }
                break;
            case 2:
                // When the microphone clip ends, the idle loop clip takes over for the rest of the
                // recording phase.
                if (GetComponent<Animation>().IsPlaying("fk07_dihuatong") == false)
                {
                    GetComponent<Animation>().Play("fk07_xunhuan");
                }
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                if (tianxiaomiao.GetComponent<Animation>().IsPlaying("fk07_walk") == false)
                {
                    tianxiaomiao.GetComponent<Animation>().Play("fk07_walk");
                }
                break;
            case 6:
                break;
        }

		// Falls back to the idle clip whenever the second character has no animation playing, for
		// example after the walk ends in state 6.
		if(tianxiaomiao.GetComponent<Animation>().isPlaying == false)
			tianxiaomiao.GetComponent<Animation>().Play("fk07_idel");
			
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only this named object in state 3 starts the show; in other states the tap
                    // just falls through to NoVoice.
                    if (hit.transform.name == "juanjuanyang_01")
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }

                    // Runs for any hit object, but NoVoice does something only while recording
                    // (state 2) with no voice received; the return ends this frame's Update.
                    NoVoice();
                    return;
                }
            }
    }

    /// <summary>
    /// Reached from the 30-second Invoke set in StartRecord and from any tap that hits something,
    /// so the prompt can repeat on each tap during recording.
    /// </summary>
    void NoVoice()
    {
        if (state == 2)
        {
            if (IsRecive == false)
            {
                script.PlayAudioClip(playVoice[1], 0, false);
                GameObject ui = GameObject.Find("UIScreen(Clone)");
                if (ui)
                {
                    ui.SendMessage("Skill2", true);
                }
            }
        }
    }

    /// <summary>
    /// Marks the voice as received, which mutes later NoVoice prompts, then plays clip 2 with the
    /// question animation.
    /// </summary>
    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fk07_kaichang");
    }

    public override void OnGameShow()
    {

    }

    /// <summary>
    /// Ends recording, either from the 60-second Invoke or early through Skill: state becomes 3,
    /// the UI hides its Skill2 and progress bar, the camera anchor returns, and taps come back five
    /// seconds later through SpeakIsOver.
    /// </summary>
    void EndRecord()
    {
        state = 3;
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            UIScreen.SendMessage("Skill2", false);
            UIScreen.SendMessage("ProgressBar", false);
        }

        FixdedPosition.transform.localPosition = CameraPos;
        if (IsRecive)
        {
            ReceiveVoice();
        }

        PlayParticle(Star);
        HuaTong.SetActive(false);
        GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        canClick = false;
    }

    /// <summary>
    /// The first call only activates the object so its particle system starts on enable; later
    /// calls stop and replay it, so the object must carry a ParticleSystem.
    /// </summary>
    void PlayParticle(GameObject se)
    {
        if (se.activeSelf == false)
        {
            se.SetActive(true);
        }
        else
        {
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }

    void Question()
    {
        // Clears any pending Question, for example when ResetAll schedules one while another is
        // still queued.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12.0f);
    }

    /// <summary>
    /// The Invoke delays count from this call: NoVoice at 30 s, TimeDown at 54 s (six seconds
    /// before the end) and EndRecord at 60 s. Started 14 s after Start (2 + 12), recording ends at
    /// 74 s.
    /// </summary>
    void StartRecord()
    {
        state = 2;
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        canClick = true;
        fangdajing.SetActive(false);
        PlayParticle(Star);
        HuaTong.SetActive(true);
        GetComponent<Animation>().Play("fk07_dihuatong");

        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ProgressBar", true);
        }

        Invoke("NoVoice", 30.0f);
        Invoke("EndRecord", 60f);
        Invoke("TimeDown", 54);

    }

    void TimeDown()
    {
        script.PlayAudioClip(playVoice[15], 0, false);
    }

    /// <summary>
    /// Runs 1 + 3 + 3 + 5 = 12 seconds: the table gives way to yan, the plate, grapes and fork
    /// appear for the eat clip and are then removed, and ShowAnimation2 follows.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        yan.SetActive(true);
        zhuozi.SetActive(false);
        script.PlayAudioClip(playVoice[5], 0, false);
        AnimationReset("fk07_kaichang", 1);
        GetComponent<Animation>().Play("fk07_kaichang");
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1.2f);

        yield return new WaitForSeconds(3.0f);
        PlayParticle(Star);
        Panzi.SetActive(true);
        putao01.SetActive(true);
        putao02.SetActive(true);
        putao03.SetActive(true);
        putao04.SetActive(true);
        chazi.SetActive(true);
        GetComponent<Animation>().Play("fk07_eat");
        script.PlayAudioClip(playVoice[16], 0, false);

        yield return new WaitForSeconds(3.0f);
        AnimationReset("fk07_kaichang", 1);
        EffectStar.SetActive(true);
        GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[12], 0, false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        putao03.SetActive(false);
        putao04.SetActive(false);
        Panzi.SetActive(false);
        PlayParticle(Star);
        yield return new WaitForSeconds(5);

        PlayParticle(Star);
        EffectStar.SetActive(false);
        chazi.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }

    /// <summary>
    /// Runs 1 + 3 + 3 + 5 = 12 seconds showing the pen box and pen with their clips, then hides
    /// both and chains to ShowAnimation3.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1.0f);
        PlayParticle(Star);
        bihe.SetActive(true);
        AnimationReset("fk07_kaichang", 1);
        GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[6], 0, false);

        yield return new WaitForSeconds(3.0f);
        GetComponent<Animation>().Play("fk07_nahuabi");
        huabi.SetActive(true);
        yield return new WaitForSeconds(3.0f);
        AnimationReset("fk07_kaichang", 1);
        GetComponent<Animation>().Play("fk07_kaichang");
        script.PlayAudioClip(playVoice[13], 0, false);

        yield return new WaitForSeconds(5.0f);
        PlayParticle(Star);
        huabi.SetActive(false);
        bihe.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }

    /// <summary>
    /// Brings the second character in after four seconds. It grows from 10% height over one second,
    /// then walks to local z 0 over three seconds while state 5 loops the walk. EndGame is invoked
    /// 1 + 3 + 6 + 5 = 15 seconds after this coroutine starts.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1.0f);
        FixdedPosition.transform.localPosition = new Vector3(0.3f, 0.82f, -1.58f);
        script.PlayAudioClip(playVoice[7], 0, false);
        AnimationReset("fk07_kaichang", 1);
        GetComponent<Animation>().Play("fk07_kaichang");

		yield return new WaitForSeconds(3.0f);
		state = 5;
        tianxiaomiao.SetActive(true);
        tianxiaomiao.transform.localScale = new Vector3(1,0.1f,1);
        // The walk tween begins only after the scale tween completes, and its completion sets
        // state 6 so Update stops looping the walk clip.
        tianxiaomiao.transform.DOScaleY(1,1).SetEase(Ease.OutBack).OnComplete(delegate {
            tianxiaomiao.transform.DOLocalMoveZ(0,3).OnComplete(delegate {
                script.PlayAudioClip(playVoice[14], 0, false);
                AnimationReset("fk07_kaichang", 1f);
                GetComponent<Animation>().Play("fk07_kaichang");
                state = 6;
            });
        });

        yield return new WaitForSeconds(6);
        // Scheduled with Invoke, so it still fires after this coroutine finishes; ResetAll's
        // CancelInvoke can prevent it.
        Invoke("EndGame",5);
    }

    /// <summary>
    /// Enables the named state at the given time, samples once to apply that pose, then disables it
    /// so it does not keep blending with the next Play.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    /// <summary>
    /// Stops every pending Invoke and coroutine before playing the closing clip and asking the UI
    /// to offer a replay.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0, false);
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            UIScreen.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// CancelInvoke after EndRecord drops the NoVoice, TimeDown and EndRecord calls queued by
    /// StartRecord, so they cannot fire after an early finish.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        CancelInvoke();
    }

    /// <summary>
    /// Returns to the Awake layout and restarts from Question after two seconds. DOKill runs before
    /// the position is restored, so a running walk tween cannot move the character afterwards.
    /// </summary>
    public override void ResetAll()
    {
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            UIScreen.SendMessage("ReGame", false);
        }
        CancelInvoke();
        StopAllCoroutines();
        SpeakIsOver = false;
        timer = 0;
        fangdajing.SetActive(true);

        tianxiaomiao.SetActive(false);
        tianxiaomiao.transform.DOKill();
        tianxiaomiao.transform.localPosition = tianxiaomiaoPos;

		FixdedPosition.transform.localPosition = CameraPos;
		FixdedPosition.transform.localRotation = CameraRot;
        HuaTong.SetActive(false);
        chazi.SetActive(false);
        huabi.SetActive(false);
		bihe.SetActive(false);
		Star.SetActive(false);
        putao01.SetActive(false);
        putao02.SetActive(false);
        zhuozi.SetActive(true);
        putao03.SetActive(false);
        yan.SetActive(false);
        putao04.SetActive(false);
        Panzi.SetActive(false);
        EffectStar.SetActive(false);
        Click.SetActive(false);

        state = 0;
        GetComponent<Animation>().Play("fk07_kaichang");
        Invoke("Question", 2.0f);
        IsRecive = false;
    }
}
