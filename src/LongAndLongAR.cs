/*
 * Runs a question, record and show scene with one model: it rises into view, asks a question after
 * 2 seconds, records for up to 60 seconds, then waits for a tap on juanjuanyang_01 to play three
 * chained sequences and end. Update reads the integer state every frame to loop animations and
 * gate taps, while Invoke timers and coroutines move it forward. The camera anchor FixdedPosition
 * moves during the steps and is put back from the local pose saved in Awake. UI messages go to
 * UIScreen(Clone) when it exists.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class LongAndLongAR : ARLogicBase
{
	void Awake()
	{
		state=0;
		script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		script.PlayAudioClip(playVoice[19],1,true);
		fangdajing.SetActive(true);
		Toy_3.SetActive(false);
		Toy_4.SetActive(false);
		Toy_5.SetActive(false);
		Toy_6.SetActive(false);
		// Water starts at pos1, and ShowAnimation1 tweens it to pos2.
		Water.transform.position=pos1.transform.position;
		// Saves the anchor's starting local pose for EndRecord, ShowAnimation2 and ResetAll;
		// ShowAnimation3 later moves the anchor in world space instead.
		CameraPos=FixdedPosition.transform.localPosition;
		CameraRot=FixdedPosition.transform.localRotation;
		Water.SetActive(false);
		HuaTong.SetActive(false);
		Star.SetActive(false);
		IsRecive=false;
		Click.SetActive(false);
	}
	public GameObject Click;
	void Start ()
	{
		state=0;
		canClick=false;
		Click.SetActive(false);
		transform.localPosition=new Vector3(0,-0.1f,0);
		transform.localScale=new Vector3(1,0.1f,1);
		transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		GetComponent<Animation>().Play("fk03_guancha");
		// Question runs 2 seconds after the rise starts.
		Invoke("Question",2);
	}
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		MoveModelToCamera mc=transform.parent.GetComponent<MoveModelToCamera>();
		if(mc)
		{
			mc.SetFix(fix);
		}
	}
	private Vector3 CameraPos;
	private Quaternion CameraRot;	
	public GameObject fangdajing;
	public GameObject Toy_3;
	public GameObject Toy_4;
	public GameObject Toy_5;
	public GameObject Toy_6;
	public GameObject Star;
	public GameObject HuaTong;
	public GameObject Water;
	public GameObject pos2;
	public GameObject pos1;
	public GameObject FixdedPosition;
	public GameObject woo;
	private bool canClick=false;
	/// <summary>
	/// 0 intro, 1 asking, 2 recording, 3 waiting for a tap, 5 bath sequence, 6 final clip; case 4
	/// in Update loops Toy_3's fk03_xizao.
	/// </summary>
	private int state=0;
	private bool IsRecive=false;
	private bool SpeakIsOver=false;
	private float timer=0;
	public AudioClip[] playVoice=new AudioClip[20];
	void Update ()
	{
		if(SpeakIsOver)
		{
			timer+=Time.deltaTime;
			if(timer>5)
			{
				// More than 5 seconds after EndRecord, the tap hint shows and taps are accepted
				// again.
				Click.SetActive(true);
				timer=0;
				SpeakIsOver=false;
				canClick=true;
			}
		}
		switch(state)
		{
		case 1:
			if(!GetComponent<Animation>().IsPlaying("fk03_guancha"))
			{
				AnimationReset("fk03_guancha",1f);
				GetComponent<Animation>().Play("fk03_guancha");
			}
			break;
		case 2:
			if(!GetComponent<Animation>().IsPlaying("fk03_dihuatong"))
			{
				AnimationReset("fk03_dihuatong",1f);
				GetComponent<Animation>().Play("fk03_dihuatong");
			}
			break;
		case 3:
			break;
		case 4:
			if(!Toy_3.GetComponent<Animation>().IsPlaying("fk03_xizao"))
				Toy_3.GetComponent<Animation>().Play("fk03_xizao");
			break;
		case 5:
			break;
		case 6:
			if(!GetComponent<Animation>().IsPlaying("fk03_tiaowang"))
				GetComponent<Animation>().Play("fk03_tiaowang");
			break;
			
		}
		// Whenever no clip at all is playing, fk03_look is started, so the model is not left
		// without an animation.
		if(!GetComponent<Animation>().isPlaying)
						GetComponent<Animation>().Play("fk03_look");
		if(canClick)
		if (Input.GetMouseButtonDown(0)||(Input.touchCount>0&&Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit)){
				if(hit.transform.name=="juanjuanyang_01")
				{
					// Only juanjuanyang_01 in state 3 starts the show; canClick is cleared first
					// so that the show cannot start twice.
					if(state==3)
					{
						Click.SetActive(false);
						canClick=false;
						StartCoroutine("ShowAnimation1");
					}
				}	
				NoVoice();
			}
		}
	}
	/// <summary>
	/// Fires from the 30 second timer and on taps; it acts only in state 2 before a voice is
	/// received.
	/// </summary>
	void NoVoice()
	{
		if(state==2&&!IsRecive)
		{
			script.PlayAudioClip(playVoice[1],0,false);
			GameObject UIScreen=GameObject.Find("UIScreen(Clone)");
			if(UIScreen)
			{
				UIScreen.SendMessage("Skill2",true);
			}	
		}
	}
	void ReceiveVoice()
	{
		IsRecive=true;
		script.PlayAudioClip(playVoice[2],0,false);
		GetComponent<Animation>().Play("fk03_guancha");
	}
	public override void OnGameShow(){}
	/// <summary>
	/// Moves to state 3, hides the UI prompts, restores the anchor, plays clip 3 and starts the 5
	/// second wait in Update; it is reached from the 60 second timer or from Skill.
	/// </summary>
	void EndRecord()
	{
		state=3;
		GameObject UIScreen=GameObject.Find("UIScreen(Clone)");
		if(UIScreen)
		{
			UIScreen.SendMessage("Skill2",false);
			UIScreen.SendMessage("ProgressBar",false);
		}	
		FixdedPosition.transform.localPosition=CameraPos;
		if(IsRecive)
		{
			ReceiveVoice();			
		}
		GetComponent<Animation>().Play("fk03_guancha");
		script.PlayAudioClip(playVoice[3],0,false);
		SpeakIsOver=true;
		canClick=false;
	}
	void Question()
	{
		// CancelInvoke clears earlier timers, so only the new StartRecord timer, 12 seconds out,
		// remains.
		CancelInvoke();
		state=1;//说话状态
		GetComponent<Animation>().Play("fk03_guancha");
		script.PlayAudioClip(playVoice[0],0,false);
		Invoke("StartRecord",12);
	}
	/// <summary>
	/// Hides fangdajing, shows HuaTong and starts timers counted from this call: NoVoice at 30
	/// seconds, TimeDown at 54 and EndRecord at 60.
	/// </summary>
	void StartRecord()
	{
		state=2;
		FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
		canClick=true;
		fangdajing.SetActive(false);
		HuaTong.SetActive(true);
		GetComponent<Animation>().Play("fk03_dihuatong");
		GameObject UIScreen=GameObject.Find("UIScreen(Clone)");
		if(UIScreen)
		{
			UIScreen.SendMessage("ProgressBar",true);
		}	
		Invoke("NoVoice",30);
		Invoke("EndRecord",60);
		Invoke("TimeDown",54f);
	}
	void TimeDown()
	{
		script.PlayAudioClip(playVoice[15],0,false);
	}
	/// <summary>
	/// Grows Toy_3 in, plays its bath clip, then sends Water to pos2 over 2 seconds; when that
	/// ends, Toy_3 shrinks to zero, Star shows and ShowAnimation2 starts from the tween callback,
	/// not at the coroutine's end.
	/// </summary>
	IEnumerator ShowAnimation1()
	{
		Click.SetActive(false);
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(playVoice[5],0,false);//儿童洗澡
		Toy_3.SetActive(true);
		Toy_3.transform.localScale=new Vector3(0.4f,0,0.4f);
		Toy_3.transform.DOScaleY(0.4f,1).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(3f);
		state=5;//指引动画
		Toy_3.GetComponent<Animation>().Play("fk03_xizao");
		script.PlayAudioClip(playVoice[13],0,false);
		yield return new WaitForSeconds(1.5f);
		script.PlayAudioClip(playVoice[14],0,false);
		Water.SetActive(true);
		Water.transform.DOMove(pos2.transform.position,2).OnComplete(()=>{
			Water.SetActive(false);
			Toy_3.transform.DOScale(new Vector3(0,0,0),1).OnComplete(()=>{
				Star.SetActive(true);
				StartCoroutine("ShowAnimation2");
			});
		});
	}
	/// <summary>
	/// Shows Toy_4 and Toy_5 with HuaTong hidden for about 8.5 seconds, then restores the anchor
	/// and HuaTong and chains into ShowAnimation3.
	/// </summary>
	IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds(1f);
		Toy_5.SetActive(true);Toy_4.SetActive(true);
		HuaTong.SetActive(false);
		script.PlayAudioClip(playVoice[6],0,false);
		FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
	
		yield return new WaitForSeconds(3f);
		GetComponent<Animation>().Play("fk03_eat");
		script.PlayAudioClip(playVoice[12],0,false);
		yield return new WaitForSeconds(4.5f);
		FixdedPosition.transform.localPosition=CameraPos;
		HuaTong.SetActive(true);
		Toy_4.SetActive(false);
		Toy_5.SetActive(false);

		StartCoroutine("ShowAnimation3");
	}
	/// <summary>
	/// Grows Toy_6 and plays fk03_tiaowang in state 6; EndGame is scheduled 5 seconds after the
	/// last wait.
	/// </summary>
	IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(playVoice[7],0,false);
		Toy_6.SetActive(true);
		Toy_6.transform.localScale=new Vector3(1f,-0.1f,1f);
		Toy_6.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(3f);
		state=6;	
		GetComponent<Animation>().Play("fk03_tiaowang");
		script.PlayAudioClip(playVoice[16],0,false);
	
		yield return new WaitForSeconds(3f);
		Invoke("EndGame",5f);
		// Snaps the anchor in world space onto the object named POS, which must exist because Find
		// returns null otherwise.
		FixdedPosition.transform.position = GameObject.Find("POS").transform.position;
		FixdedPosition.transform.rotation = GameObject.Find("POS").transform.rotation;
	}
	/// <summary>
	/// Enabling the state, sampling and disabling it again poses the model at time seconds into
	/// name without leaving the clip running.
	/// </summary>
	void AnimationReset(string name,float time)
	{//播放动画某一帧
		GetComponent<Animation>()[name].time=time;
		GetComponent<Animation>()[name].enabled=true;
		GetComponent<Animation>().Sample();
		GetComponent<Animation>()[name].enabled=false;
	}
	/// <summary>
	/// Cancels pending timers and coroutines so that no step fires after the end, then plays clip 9
	/// and sends ReGame with true.
	/// </summary>
	void EndGame() 
	{
		CancelInvoke();
		StopAllCoroutines();
		script.PlayAudioClip(playVoice[9],0,false);
		GameObject UI=GameObject.Find("UIScreen(Clone)");
		if(UI)
		{
			UI.SendMessage("ReGame",true);
		}
	}
	/// <summary>
	/// Ends the recording at once; the CancelInvoke afterwards drops the pending NoVoice, TimeDown
	/// and EndRecord timers so EndRecord does not repeat at 60 seconds.
	/// </summary>
	public override	void Skill(){
		EndRecord();
		CancelInvoke();
	}
	/// <summary>
	/// Stops coroutines, timers and the Water and Toy_3 tweens first so that nothing from the old
	/// run fires after the reset, then restores objects, anchor pose and state 0 and schedules
	/// Question in 2 seconds.
	/// </summary>
	public override void ResetAll(){//变回最初状态
		StopAllCoroutines();
		CancelInvoke();
		Water.transform.DOKill();
		Toy_3.transform.DOKill();
		SpeakIsOver=false;
		timer=0;
		Click.SetActive(false);
		GameObject UI=GameObject.Find("UIScreen(Clone)");
		if(UI)
		{
			UI.SendMessage("ReGame",false);
		}
		fangdajing.SetActive(true);
		Toy_3.SetActive(false);
		Toy_4.SetActive(false);
		Toy_5.SetActive(false);
		Toy_6.SetActive(false);
		Water.transform.position=pos1.transform.position;
		Water.SetActive(false);
		HuaTong.SetActive(false);
		Star.SetActive(false);
		FixdedPosition.transform.localPosition=CameraPos;
		FixdedPosition.transform.localRotation=CameraRot;
		state=0;
		canClick=false;
		GetComponent<Animation>().Play("fk03_guancha");
		Invoke("Question",2);
		IsRecive=false;
	}
}
