/*
 * Runs a timed AR scene built on the same pattern as ParkAR: rise-in tween, spoken question,
 * 60-second recording phase with UI progress, then a tap on "juanjuanyang_01" that chains three
 * coroutines. Those coroutines swap table props, play a watch clip and bring in a crawling second
 * model before EndGame asks the UI for a replay. The integer state drives per-frame animation
 * handling in Update, including one-shot transitions that set it to -1 so they fire only once.
 * Invoke and coroutines carry the timing, and ResetAll stops both, kills the crawl tween and
 * restores every shown or moved object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TianxinAR : ARLogicBase
{
    /// <summary>
    /// Indexed directly (19 in Awake, 0, 1, 2, 3, 15 for recording, 5, 16, 6, 7 in the show, 9 at
    /// the end), so at least 20 entries are needed.
    /// </summary>
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    private bool canClick = false;
    /// <summary>
    /// States 4 and 6 are followed by -1 once their transition fires, which leaves Update's switch
    /// idle.
    /// </summary>
    private int state = 0;//0--kaichang   1--tiaowen   2--jilu    3--jilujieshu    4--kanbiao
    private bool IsRecive = false;

    public GameObject fangdajing;
    public GameObject Star;


    public GameObject HuaTong;//话筒

    public GameObject canzhuo;//餐桌
    public GameObject shubao;//书包
    public GameObject lubo;

    /// <summary>
    /// Recorded in Start rather than Awake, and restored by ResetAll together with the bag's
    /// visibility, which ShowAnimation3 turns off.
    /// </summary>
    private Vector3 shubaoPrePos;


    public GameObject zhuozi;
    public GameObject wugui;
    public GameObject yan;

	
	private Vector3 CameraPos;//相机定位位置
	private Quaternion CameraRot;//相机定位位置
    public GameObject FixdedPosition;

    void Awake()
    {
        state = 0;
        // Requires a scene object named "ARVoice" carrying a VoiceManager.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        fangdajing.SetActive(true);

		CameraPos = FixdedPosition.transform.localPosition;
		CameraRot = FixdedPosition.transform.localRotation;
        HuaTong.SetActive(false);
        Star.SetActive(false);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        zhuozi.SetActive(true);
        wugui.SetActive(false);
        IsRecive = false;
        Click.SetActive(false);
    }

    void Start()
    {
        state = 0;
        canClick = false;
        Click.SetActive(false);

        // Grows the model from 10% height at y -0.1 to full size at y 0 over one second before the
        // question starts.
        transform.localPosition = new Vector3(0,-0.1f,0);
		transform.localScale = new Vector3(1,0.1f,1);
		transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		transform.DOScaleY(1,1).SetEase(Ease.OutBack);


        shubaoPrePos = shubao.transform.localPosition;
        GetComponent<Animation>().Play("fk14_guancha");
        Invoke("Question", 2.0f);
    }

	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		// Assumes a parent transform exists; the flag is forwarded only if it has a
		// MoveModelToCamera.
		MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
		if(move)
			move.SetFix(fix);
	}

	/// <summary>
	/// Armed by EndRecord; once timer passes 5 seconds, Update shows the Click hint and enables
	/// taps, then disarms itself.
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
                canClick = true;
                SpeakIsOver = false;
            }
        }

        switch (state)
        {
            case 1:
                if (GetComponent<Animation>().IsPlaying("fk14_guancha") == false)
                {
                    // Keeps the observe clip looping from its 1-second pose while the question
                    // plays.
                    AnimationReset("fk14_guancha",1);
                    GetComponent<Animation>().Play("fk14_guancha");
                }
                break;
            case 2:
                if (GetComponent<Animation>().IsPlaying("fk14_dihuatong") == false)
                {
                    // Unlike ParkAR, the microphone clip itself is replayed from its 1-second pose
                    // for the whole recording phase.
                    AnimationReset("fk14_dihuatong", 1);
                    GetComponent<Animation>().Play("fk14_dihuatong");
                }
                break;
            case 3:
                break;
            case 4:
                // After the watch clip ends, the bag clip plays once, and state -1 stops this
                // check from repeating.
                if (GetComponent<Animation>().IsPlaying("fk14_kanbiao") == false)
                {
                    GetComponent<Animation>().Play("fk14_beishubao");
                    state = -1;
                }
                break;
            case 5:
                if (GetComponent<Animation>().IsPlaying("fk14_paxing") == false)
                {
                    wugui.GetComponent<Animation>().Play("fk14_paxing");
                    
                }
                break;
            case 6:
                // Watches the poke clip's time; once it reaches 1 second the second model plays
                // its reaction and state -1 makes this happen once.
                if (GetComponent<Animation>()["fk14_chuowugui"].time >= 1)
                {
                    wugui.GetComponent<Animation>().Play("fk14_suodaokeli");
                    state = -1;
                }
                break;
        }

        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only this object in state 3 starts the show; any hit still reaches NoVoice,
                    // which acts only while recording.
                    if (hit.transform.name == "juanjuanyang_01")
                    {
                        if (state == 3)
                        {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }

                    NoVoice();
                    return;
                }
            }
    }

    /// <summary>
    /// Called by the 30-second Invoke and by taps that hit something; it prompts and shows the UI's
    /// Skill2 only during state 2 when no voice was received.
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

    void ReceiveVoice()
    {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0, false);
        GetComponent<Animation>().Play("fk14_guancha");
    }

    public override void OnGameShow()
    {

    }

    /// <summary>
    /// Ends recording from the 60-second Invoke or from Skill; state 3 plus SpeakIsOver means taps
    /// return five seconds later.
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
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[3], 0, false);
        SpeakIsOver = true;
        canClick = false;
    }

    /// <summary>
    /// The first call activates the object; later calls restart its ParticleSystem. Here it is used
    /// for both Star and yan.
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
        // Clears any duplicate pending Question before scheduling StartRecord twelve seconds
        // later.
        CancelInvoke();
        state = 1;
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[0], 0, false);
        Invoke("StartRecord", 12.0f);

    }

    /// <summary>
    /// Invoke delays count from this call: NoVoice at 30 s, TimeDown at 54 s, EndRecord at 60 s.
    /// </summary>
    void StartRecord()
    {
        state = 2;
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        canClick = true;
        fangdajing.SetActive(false);
        PlayParticle(Star);
        HuaTong.SetActive(true);
        GetComponent<Animation>().Play("fk14_dihuatong");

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
    /// Runs 1 + 3 + 3 = 7 seconds: the table is swapped for the dining table and lubo during the
    /// eat clip, then swapped back with a yan burst before ShowAnimation2.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        Click.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        PlayParticle(yan);
        zhuozi.SetActive(false);
        canzhuo.SetActive(true);
        lubo.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0, false);
        AnimationReset("fk14_guancha", 1);
        GetComponent<Animation>().Play("fk14_guancha");


        yield return new WaitForSeconds(3.0f);
        GetComponent<Animation>().Play("fk14_eat");
        script.PlayAudioClip(playVoice[16], 0, false);
        yield return new WaitForSeconds(3.0f);
      
        PlayParticle(yan);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }

    /// <summary>
    /// After 4 seconds it sets state 4 and plays the watch clip, so Update can follow it with the
    /// bag clip; ShowAnimation3 starts 1 + 3 + 10 = 14 seconds in.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(1.0f);
        AnimationReset("fk14_guancha", 1f);
        GetComponent<Animation>().Play("fk14_guancha");
        script.PlayAudioClip(playVoice[6], 0, false);
        FixdedPosition.transform.localPosition = new Vector3(0, 1.45f, -2.59f);
        yield return new WaitForSeconds(3.0f);
        state = 4;
        GetComponent<Animation>().Play("fk14_kanbiao");
        yield return new WaitForSeconds(10.0f);
        StartCoroutine("ShowAnimation3");
    }

    /// <summary>
    /// Restores the camera anchor, hides the bag and shows the second model, which after three more
    /// seconds tweens over two seconds to a fixed local point. Completion plays the poke clip and
    /// sets state 6. EndGame is invoked 1 + 3 + 6 + 5 = 15 seconds after the start.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1.0f);
        script.PlayAudioClip(playVoice[7], 0, false);
        FixdedPosition.transform.localPosition = CameraPos;
        shubao.SetActive(false);
        AnimationReset("fk14_guancha", 1);
        GetComponent<Animation>().Play("fk14_guancha");
        wugui.SetActive(true);
		
		yield return new WaitForSeconds(3.0f);
		state = 5;
		wugui.GetComponent<Animation>().Play("fk14_paxing");
		wugui.transform.DOLocalMove(new Vector3(-0.035f,0.003f,0.222f),2).OnComplete(delegate {
            GetComponent<Animation>().Play("fk14_chuowugui");
            state = 6;
		});

        yield return new WaitForSeconds(6);
        Invoke("EndGame", 5);
    }

    /// <summary>
    /// Samples the named clip once at the given time, then disables it, so the model holds that
    /// pose until the next Play.
    /// </summary>
    void AnimationReset(string name, float time)
    {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }

    /// <summary>
    /// Cancels all pending Invokes and coroutines, plays clip 9 and asks the UI to offer a replay.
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
    /// CancelInvoke after EndRecord removes the recording timers queued by StartRecord so they do
    /// not fire after the early end.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
        CancelInvoke();
    }

    /// <summary>
    /// Stops coroutines, invokes and the crawl tween first, so nothing reshuffles the objects this
    /// method restores. The scene then goes back to state 0 with Question two seconds later.
    /// </summary>
    public override void ResetAll()
    {
        StopAllCoroutines();
        CancelInvoke();
        wugui.transform.DOKill();
        SpeakIsOver = false;
        timer = 0;
        canClick = false;
        GameObject UIScreen = GameObject.Find("UIScreen(Clone)");
        if (UIScreen)
        {
            UIScreen.SendMessage("ReGame", false);
        }

		fangdajing.SetActive(true);
		
		FixdedPosition.transform.localPosition = CameraPos;
		FixdedPosition.transform.localRotation = CameraRot;
        HuaTong.SetActive(false);
        Star.SetActive(false);
        canzhuo.SetActive(false);
        lubo.SetActive(false);
        zhuozi.SetActive(true);
        wugui.SetActive(false);
        Click.SetActive(false);
        state = 0;
        GetComponent<Animation>().Play("fk14_guancha");
        Invoke("Question", 2.0f);
        shubao.SetActive(true);
        shubao.transform.localPosition = shubaoPrePos;
        IsRecive = false;
    }
}
