/*
 * Runs a timed voice-recording AR sequence for one animated character. Start pops the model up
 * with tweens, and Question runs 3 s later. StartRecord follows 12 s after that, showing a
 * progress bar and scheduling NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s; Skill can
 * end recording early. After EndRecord, clicking Box001 starts the coroutine chain ShowAnimation1
 * to ShowAnimation3, which plays props, voices and animations and ends in EndGame. ResetAll
 * restores the objects and restarts the sequence from Question.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class WindAR : ARLogicBase {

	public AudioClip[] playVoice = new AudioClip[20];
	private bool canClick = false;
	private int state = 0;
	private bool IsRecive = false;
	private bool SpeakIsOver = false;
	private float timer = 0f;

	public GameObject Click;
	private Vector3 CameraPos;
	public GameObject Toy_1;
	public GameObject HuaTong;
	public GameObject Star;
	public GameObject Starhb;
	public GameObject HuaBi;
	public GameObject Yan;
	public GameObject Yun;
	public GameObject YanY;
	public GameObject Toy_2;
	public GameObject yu;
	public GameObject shuidi;
	public GameObject FixdedPosition;

	void Awake(){
		state = 0;
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		script.PlayAudioClip (playVoice[19], 1,true);
		Toy_1.SetActive (false);
		Toy_2.SetActive (false);
		Star.SetActive (false);
		HuaTong.SetActive (false);
		Yan.SetActive (false);
		YanY.SetActive (false);
		shuidi.SetActive (false);
		yu.SetActive (false);
		Yun.SetActive (true);
		Starhb.SetActive (false);
		// FixdedPosition is moved by StartRecord and ShowAnimation3; this starting value is what
		// EndRecord and ResetAll restore.
		CameraPos = FixdedPosition.transform.localPosition;
		IsRecive = false;
		Click.SetActive (false);
	}

	void Start () {
		state = 0;
		canClick = false;
		Click.SetActive (false);
		// The model starts squashed to 0.1 height, 0.1 below its place, and grows back over 1 s
		// with an OutBack overshoot.
		transform.localPosition = new Vector3 (0f, -0.1f, 0f);
		transform.localScale = new Vector3 (1f, 0.1f, 1f);
		transform.DOLocalMoveY (0f, 1f).SetEase(Ease.OutBack);
		transform.DOScaleY (1f, 1f).SetEase(Ease.OutBack);
		GetComponent<Animation> ().Play ("talk_02");
		Invoke ("Question", 3f);
	}
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveModel = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModel)
        {
            moveModel.SetFix(fix);
        }
    }
	void Update () {
		// SpeakIsOver is set by EndRecord; 5 s later the click hint appears and clicks are
		// enabled.
		if (SpeakIsOver) {
			timer += Time.deltaTime;
			if (timer > 5f) {
				Click.SetActive (true);
				timer = 0f;
				canClick = true;
				SpeakIsOver = false;
			}
		}
		switch (state) {
		// While the question plays, talk_02 is looped by posing it at 1.5 s through AnimationReset
		// before playing it again.
		case 1:
			if (!GetComponent<Animation> ().IsPlaying ("talk_02")) {
				AnimationReset ("talk_02",1.5f);
				GetComponent<Animation> ().Play ("talk_02");
			}
			break;
		case 2:
			break;
		case 3:
			break;
		case 4:
			if (!yu.transform.GetChild (0).GetComponent<Animation> ().IsPlaying ("Take 001")) {
				yu.transform.GetChild (0).GetComponent<Animation> ().IsPlaying ("Take 001");
				yu.transform.GetChild (1).GetComponent<Animation> ().IsPlaying ("Take 001");
				yu.transform.GetChild (2).GetComponent<Animation> ().IsPlaying ("Take 001");
				yu.transform.GetChild (3).GetComponent<Animation> ().IsPlaying ("Take 001");
				yu.transform.GetChild (4).GetComponent<Animation> ().IsPlaying ("Take 001");
			}
			break;
		// State 5 is set in ShowAnimation3; once the rain animation ends the model switches to
		// san_01 and the drops are hidden.
		case 5:
			if (!GetComponent<Animation> ().IsPlaying ("rian_01")) {
				GetComponent<Animation> ().Play ("san_01");
				shuidi.SetActive (false);
			}
			break;
		case 6:
			break;
		}
		if (canClick) {
			// Accepts a mouse press or the end of the first touch; both cases cast the ray from
			// Input.mousePosition.
			if (Input.GetMouseButtonDown (0) || Input.touchCount>0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
				Ray Cray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (Cray, out hit)) {
					// Any hit calls NoVoice, which only acts during recording (state 2).
					NoVoice ();
					if (hit.transform.name == "Box001") {
						// Box001 only responds in state 3, and clicking is turned off so the
						// animation chain starts once.
						if (state == 3) {
                            Click.SetActive(false);
							canClick = false;
							StartCoroutine("ShowAnimation1");
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// During recording, if no voice has been received, plays a prompt and tells the UI to show
	/// Skill2; also runs from the 30 s invoke.
	/// </summary>
	void NoVoice(){
		if (state == 2) {
			if (!IsRecive) {
				script.PlayAudioClip (playVoice[1], 0,false);
				GameObject screen = GameObject.Find ("UIScreen(Clone)");
				if (screen) {
					screen.SendMessage ("Skill2", true);
				}
			}
		}
	}
	void ReceiveVoice(){
		IsRecive = true;
		script.PlayAudioClip (playVoice[2], 0,false);
		GetComponent<Animation> ().Play ("fa04_talk01");
	}
    public override void OnGameShow()
    {
        
    }
	/// <summary>
	/// Closes recording: hides the UI skill and progress bar, answers through ReceiveVoice if a
	/// voice came in, restores the camera point and starts the 5 s countdown in Update before
	/// clicks reopen.
	/// </summary>
	void EndRecord(){
		state = 3;
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("Skill2", false);
			screen.SendMessage ("ProgressBar", false);
		}
		if (IsRecive) {
			ReceiveVoice ();
		}
		HuaTong.SetActive (false);
		PlayParticle (Star);
        FixdedPosition.transform.localPosition = CameraPos;
		GetComponent<Animation> ().Play ("talk_01");
		script.PlayAudioClip (playVoice[3], 0,false);
		SpeakIsOver = true;
		canClick = false;
	}
	/// <summary>
	/// The first call only activates the object; later calls restart its ParticleSystem.
	/// </summary>
	void PlayParticle(GameObject se){
		if (!se.activeSelf) {
			se.SetActive (true);
		} else {
			se.GetComponent<ParticleSystem> ().Stop ();
			se.GetComponent<ParticleSystem> ().Play ();
		}
	}
	/// <summary>
	/// CancelInvoke clears any pending Question, so ResetAll's and Start's schedules cannot run it
	/// twice.
	/// </summary>
	void Question(){
		Yun.SetActive (false);
        PlayParticle(YanY);
		CancelInvoke ();
		state = 1;
		GetComponent<Animation> ().Play ("talk_01");
		script.PlayAudioClip (playVoice[0], 0,false);
		Invoke ("StartRecord", 12f);
	}
	void StartRecord(){
		state = 2;
		canClick = true;
		HuaTong.SetActive (true);
		PlayParticle (Star);
		PlayParticle (Starhb);
		HuaBi.SetActive (false);
		FixdedPosition.transform.localPosition = new Vector3 (0f, 0.7f, -1f);
		GetComponent<Animation> ().Play ("gave_01");
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("ProgressBar", true);
		}
		// Times count from StartRecord: the prompt at 30 s, the warning at 54 s and the end at 60
		// s.
		Invoke ("NoVoice", 30f);
		Invoke ("EndRecord", 60f);
		Invoke ("TimeDown", 54f);
	}
	void TimeDown(){
		script.PlayAudioClip (playVoice[15], 0,false);
	}
	IEnumerator ShowAnimation1(){
		Click.SetActive (false);
		yield return new WaitForSeconds (1f);
		script.PlayAudioClip (playVoice[5], 0,false);
		Toy_1.SetActive (true);
		PlayParticle (Star);
		GetComponent<Animation> ().Play ("talk_03");
		yield return new WaitForSeconds (6f);
		PlayParticle (Star);
		Toy_1.SetActive (false);
		StartCoroutine ("ShowAnimation2");
	}
	IEnumerator ShowAnimation2(){
		yield return new WaitForSeconds (1f);
		GetComponent<Animation> ().Play ("talk_01");		
		script.PlayAudioClip (playVoice[6], 0,false);
		yield return new WaitForSeconds (3f);
        yu.SetActive(true);
        // yu swims to x -1 over 5 s, then is hidden; state 10 has no case in Update's switch.
        yu.transform.DOLocalMoveX(-1f, 5f).OnComplete(delegate() {
            state = 10;
            yu.SetActive(false);
        });
		GetComponent<Animation> ().Play ("swimming_01");
		yield return new WaitForSeconds (5f);
		StartCoroutine ("ShowAnimation3");
	}
	IEnumerator ShowAnimation3(){
		yield return new WaitForSeconds (1f);
        FixdedPosition.transform.localPosition = new Vector3(0f,0.951f,-1.464f);
        script.PlayAudioClip (playVoice[7], 0,false);
        GetComponent<Animation> ().Play ("talk_03");
		yield return new WaitForSeconds (3f);
		Toy_2.SetActive (true);
		shuidi.SetActive (true);
		GetComponent<Animation> ().Play ("rian_01");
		state = 5;
		// state 5 lets Update swap to san_01 when the rain ends; after 5.5 s the prop is removed
		// and EndGame is scheduled 2 s later.
		yield return new WaitForSeconds (5.5f);
		Toy_2.SetActive (false);
		PlayParticle (Yan);
		Invoke ("EndGame", 2f);
		state = 7;
	}
    void AnimationReset(string name,float time)
    {
        // Samples the clip's pose at the given time with the state briefly enabled, so the model
        // shows that frame without the clip being left running.
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// Ends recording at once; the CancelInvoke after it drops the pending NoVoice, TimeDown and
    /// EndRecord invokes so EndRecord does not run again at 60 s.
    /// </summary>
    public override void Skill()
    {
        EndRecord();
		CancelInvoke ();
    }
	void EndGame(){
		// Cancels leftover invokes and coroutines, then plays the closing voice and asks the UI to
		// offer a replay.
		CancelInvoke ();
		StopAllCoroutines ();
		script.PlayAudioClip (playVoice[9], 0,false);
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if (screen) {
			screen.SendMessage ("ReGame", true);
		}
	}
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        FixdedPosition.transform.localPosition = CameraPos;
        Toy_1.SetActive(false);
        Toy_2.SetActive(false);
        Star.SetActive(false);
        HuaTong.SetActive(false);
        Yan.SetActive(false);
        Starhb.SetActive(false);
        HuaBi.SetActive(true);
        YanY.SetActive(false);
        Yun.SetActive(true);
        Click.SetActive(false);
        yu.SetActive(false);
        // Puts yu back at its start point so the next run's swim tween moves it from the same
        // place.
        yu.transform.localPosition = new Vector3(1f,0.56f,-0.67f);
        state = 0;
        canClick = false;
        GetComponent<Animation>().Play("talk_02");
        Invoke("Question", 3f);
        IsRecive = false;
    }
}
