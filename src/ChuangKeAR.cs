/*
 * Drives a timed AR scene around one animated model: it rises into view, draws, asks a question,
 * opens a recording window, then waits for a tap before playing three chained sequences and
 * ending. Progress lives in the integer state, which Update reads every frame to loop the right
 * animation and to gate taps, while Invoke timers and coroutines move it forward. The order is
 * Start, Drawing, Question, StartRecord, EndRecord, a tap on shaxiaopi_01 in state 3, then
 * ShowAnimation1 to 3 and EndGame. UI feedback goes by SendMessage to an object named
 * UIScreen(Clone) and is skipped when that object is absent.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class ChuangKeAR : ARLogicBase
{
	void Awake()
	{
		state=0;
		script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		// playVoice[19] is the only clip played with the arguments 1 and true; every other call in
		// this class passes 0 and false.
		script.PlayAudioClip(playVoice[19],1,true);
		// Parks the drawing effect on the Click marker so that the tween in Drawing starts from
		// there; ResetAll repeats this.
		Effect.transform.position=Click.transform.position;
		Effect.SetActive(false);
		changjinglu.SetActive(false);
		tizi.SetActive(false);
		shuye.SetActive(false);
		star.SetActive(false);
		transform.eulerAngles=new Vector3(0,-60,0);
		yanCJL.SetActive(false);
		huatong.SetActive(false);
		IsRecive=false;	
		Click.SetActive(false);
		// Caches the camera anchor's starting local position so that EndRecord and ResetAll can
		// put it back after StartRecord and the show coroutines move it.
		FixedPos=FixedPostion.localPosition;
	}
	private Vector3 FixedPos;
	public GameObject Click;
	void Start ()
	{
		state=0;
		canClick=false;
		Click.SetActive(false);
		birdfly.SetActive(false);
		Changcheng.SetActive(false);
		lou.SetActive(false);
		baba.SetActive(false);
		// The model starts at a tenth of its height and 0.1 below its place, then both tweens
		// spring it to full size at y 0 over one second with an OutBack overshoot.
		transform.localPosition=new Vector3(0,-0.1f,0);
		transform.localScale=new Vector3(1,0.1f,1);
		transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		GetComponent<Animation>().Play("fk02_huahua");
		Invoke("Drawing",3);
	}
	/// <summary>
	/// Holds 20 clips read by fixed index: 0 in Question, 1 in NoVoice, 2 in ReceiveVoice, 3 in
	/// EndRecord, 9 in EndGame, 15 in TimeDown, 19 in Awake, and 5, 6, 7, 12 and 13 in the show
	/// coroutines.
	/// </summary>
	public AudioClip[] playVoice=new AudioClip[20];
	public GameObject tizi;
	public GameObject shuye;
	public GameObject changjinglu;
	public GameObject huaban;
	public GameObject baba;
	public GameObject yan;
	public GameObject lou;
	public GameObject huatong;
	public GameObject star;
	public GameObject huabi;
	public GameObject yanCJL;
	public GameObject birdfly;
	public GameObject Changcheng;
	public GameObject Effect;
	public GameObject EffectPos;
	public Transform FixedPostion;
	public GameObject woo;
	bool canClick=false;
	/// <summary>
	/// Scene step: 0 drawing, 1 asking, 2 recording, 3 waiting for a tap, 4 to 6 show phases, and
	/// -1 during the jump, which matches no case in Update.
	/// </summary>
	int state=0;
	bool IsRecive=false;
	bool SpeakIsOver=false;
	float timer=0;
	void Update ()
	{
		if(SpeakIsOver)
		{
			timer+=Time.deltaTime;
			// More than 5 seconds of frame time after EndRecord, the tap hint appears and taps are
			// accepted; at 60 fps that is about the 301st frame.
			if(timer>5)
			{
				Click.SetActive(true);
				timer=0;
				SpeakIsOver=false;
				canClick=true;
			}
		}
		switch(state)
		{
		case 0:
			if(!GetComponent<Animation>().IsPlaying("fk02_huahua"))
			{
				GetComponent<Animation>().Play("fk02_huahua");
			}
			break;
		case 1:
			if(!GetComponent<Animation>().IsPlaying("fk02_talk"))
			{
				// Each time fk02_talk stops while state is 1, it is posed at its 1 second mark and
				// played again.
				AnimationReset("fk02_talk",1);
				GetComponent<Animation>().Play("fk02_talk");
			}
			break;
		case 2:
			break;
		case 3:
			break;
		case 4:
			// Switches to fk02_eat once fk02_weishi, which ShowAnimation2 starts, is no longer
			// playing.
			if(!GetComponent<Animation>().IsPlaying("fk02_weishi"))
				GetComponent<Animation>().Play("fk02_eat");
			break;
		case 5:
			baba.GetComponent<Animation>().Play("fk02_idel");
			if(!GetComponent<Animation>().IsPlaying("fk02_talk"))
				GetComponent<Animation>().Play("fk02_walk");
			break;
		case 6:
			baba.GetComponent<Animation>().Play("fk02_idel");
			if(!GetComponent<Animation>().IsPlaying("fk02_bishengao"))
				GetComponent<Animation>().Play("fk02_look");
			break;
		}
		// Taps count only while canClick is true, which is during recording and after the 5 second
		// wait that follows EndRecord.
		if(canClick)
		if (Input.GetMouseButtonDown(0)||(Input.touchCount>0&&Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit)){
				if(hit.transform.name=="shaxiaopi_01")
				{
					// Only a hit on shaxiaopi_01 in state 3 starts the show; canClick is cleared
					// first so that a second tap cannot launch it twice.
					if(state==3)
					{
						Click.SetActive(false);
						canClick=false;
						StartCoroutine("ShowAnimation1");
					}
				}	
				// Every hit also runs NoVoice, which acts only while recording with no voice
				// received.
				NoVoice();
			}
		}
	}
	/// <summary>
	/// Runs from the 30 second timer set in StartRecord and on each tap; outside state 2, or once
	/// IsRecive is true, it does nothing.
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
	/// <summary>
	/// Sets the flag that NoVoice checks; EndRecord calls this only when the flag is already set.
	/// </summary>
	void ReceiveVoice()
	{
		IsRecive=true;
		script.PlayAudioClip(playVoice[2],0,false);
		GetComponent<Animation>().Play("fk02_talk");
	}
	public override void OnGameShow(){}
	/// <summary>
	/// The effect travels to EffectPos over 3 seconds, then Changcheng grows from zero depth while
	/// the model turns to -180 over 3 seconds, after which Changcheng hides and Question starts.
	/// </summary>
	void Drawing()
	{
		Effect.SetActive(true);
		Effect.transform.DOMove(EffectPos.transform.position,3).OnComplete(()=>{
			Changcheng.SetActive(true);
			Effect.SetActive(false);
			Changcheng.transform.localScale=new Vector3(1,1,0);
			Changcheng.transform.DOScaleZ(1f,1).SetEase(Ease.OutBack);
			transform.DORotate(new Vector3(0,-180,0),3).OnComplete(()=>{
				Changcheng.SetActive(false);
				Question();
			});
		});
	}
	/// <summary>
	/// Closes the recording and moves to state 3: it hides the UI prompts, restores the anchor from
	/// FixedPos, plays clip 3 and starts the 5 second wait in Update. It is reached from the 60
	/// second timer or from Skill.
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
		if(IsRecive)
		{
			ReceiveVoice();	
		}
		FixedPostion.localPosition=FixedPos;
		GetComponent<Animation>().Play("fk02_talk");
		script.PlayAudioClip(playVoice[3],0,false);
		SpeakIsOver=true;
		canClick=false;
	}
	void Question()
	{
		state=1;//说话状态
		yan.SetActive(false);
		yan.SetActive(true);
		huatong.SetActive(true);
		huabi.SetActive(false);
		huaban.SetActive(false);
		huatong.SetActive(true);
		GetComponent<Animation>().Play("fk02_talk");
		script.PlayAudioClip(playVoice[0],0,false);
		// Recording opens 12 seconds after the question.
		Invoke("StartRecord",12);
	}
	/// <summary>
	/// Opens a 60 second recording window; counted from this call, NoVoice fires at 30 seconds,
	/// TimeDown at 54 and EndRecord at 60.
	/// </summary>
	void StartRecord()
	{
		state=2;
		canClick=true;
		FixedPostion.localPosition=new Vector3(0f,0.7f,-1);
		GetComponent<Animation>().Play("fk02_give");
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
	/// Passes the flag on to a MoveModelToCamera on the parent when there is one; the object must
	/// have a parent transform.
	/// </summary>
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		MoveModelToCamera mc=transform.parent.GetComponent<MoveModelToCamera>();
		if(mc)
		{
			mc.SetFix(fix);
		}
	}
	/// <summary>
	/// First show phase, about 12 seconds long: it raises lou with the anchor pulled back, turns
	/// the model to look, then shrinks lou to zero, shows star and chains into ShowAnimation2.
	/// </summary>
	IEnumerator ShowAnimation1()
	{
		Click.SetActive(false);
		yield return new WaitForSeconds(1f);
		script.PlayAudioClip(playVoice[5],0,false);
		GetComponent<Animation>().Play("fk02_talk");
		lou.SetActive(true);
		lou.transform.localPosition=new Vector3(2f,-2.26f,0);
		lou.transform.localScale=new Vector3(2f,2f,0);
		lou.transform.DOLocalMoveY(0f,1).SetEase(Ease.OutBack);
		lou.transform.DOScaleZ(2f,1).SetEase(Ease.OutBack);
		FixedPostion.localPosition=new Vector3(0,5f,-9f);
		birdfly.SetActive(true);
		yield return new WaitForSeconds(5f);
		script.PlayAudioClip(playVoice[13],0,false);
		GetComponent<Animation>().Play("fk02_walk");
		transform.DORotate(new Vector3(0,90,0),1).OnComplete(()=>{
			GetComponent<Animation>().Play("fk02_look");
		});
		yield return new WaitForSeconds(5f);
		GetComponent<Animation>().Play("fk02_walk");
		transform.DORotate(new Vector3(0, 180, 0), 1);
		lou.transform.DOScale(Vector3.zero,1).OnComplete(()=>{
			star.SetActive(true);
			birdfly.SetActive(false);
		});
		yield return new WaitForSeconds(1f);
		StartCoroutine("ShowAnimation2");
	}
	
	IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds(1f);
		GetComponent<Animation>().Play("fk02_talk");
		script.PlayAudioClip(playVoice[6],0,false);
		changjinglu.SetActive(true);
		tizi.SetActive(true);
		yanCJL.SetActive(true);
		FixedPostion.localPosition=new Vector3(0,4f,-10);
		yield return new WaitForSeconds(3f);
		transform.DORotate(new Vector3(0, -110, 0), 2).OnComplete(()=>
		{
			shuye.SetActive(true);
			// State 4 begins only when the 2 second turn finishes, about 5 seconds into this
			// coroutine.
			state=4;
			GetComponent<Animation>().Play("fk02_weishi");
			FixedPostion.localPosition=new Vector3(-2,2f,-4);
		});
		yield return new WaitForSeconds(4.5f);
		script.PlayAudioClip(playVoice[12],0,false);
		yield return new WaitForSeconds(3.5f);
		// -1 matches no case, so Update stops overriding animations while fk02_jump plays.
		state=-1;
		GetComponent<Animation>().Play("fk02_jump");
		yield return new WaitForSeconds(1f);
		changjinglu.SetActive(false);
		yanCJL.SetActive(false);
		yanCJL.SetActive(true);
		shuye.SetActive(false);
		tizi.SetActive(false);
		StartCoroutine("ShowAnimation3");
		
	}
	/// <summary>
	/// Grows baba in, then the model turns to -90, walks to world x -10 over 3 seconds and enters
	/// state 6 for fk02_bishengao; EndGame follows 2 seconds after the 10 second wait.
	/// </summary>
	IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(1f);
		transform.eulerAngles=new Vector3(0,-180,0);
		state=5;
		script.PlayAudioClip(playVoice[7],0,false);
		GetComponent<Animation>().Play("fk02_talk");
		FixedPostion.localPosition=new Vector3(-1.12f,1.5f,-2.66f);
		baba.SetActive(true);
		baba.transform.localPosition=new Vector3(-1.5f,-0.5f,0);
		baba.transform.localScale=new Vector3(1,1,0);
		baba.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);;
		baba.transform.DOScaleZ(1,1).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(3f);
		GetComponent<Animation>().Play("fk02_walk");
		transform.DORotate(new Vector3(0, -90, 0), 1).OnComplete(()=>{
			transform.DOMove(new Vector3(-10,0,0),3).OnComplete(()=>{
				GetComponent<Animation>().Play("fk02_bishengao");
				state=6;
			});
		});
		yield return new WaitForSeconds(10f);
		Invoke("EndGame",2f);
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
	void EndGame() 
	{
		// Cancels every pending timer and coroutine so that no earlier step fires after the end,
		// then plays clip 9 and sends ReGame with true.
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
	/// Ends the recording at once; the CancelInvoke afterwards drops the NoVoice, TimeDown and
	/// EndRecord timers so EndRecord does not run a second time at 60 seconds.
	/// </summary>
	public override	void Skill(){
		EndRecord();
		CancelInvoke();
	}
	/// <summary>
	/// Sends ReGame with false, hides the show objects, brings back huaban and huabi, restores
	/// pose, effect position and anchor, then schedules Drawing in 3 seconds as Start does.
	/// </summary>
	public override void ResetAll(){//变回最初状态
		GameObject UI=GameObject.Find("UIScreen(Clone)");
		if(UI)
		{
			UI.SendMessage("ReGame",false);
		}
		Click.SetActive(false);
		state=0;
		canClick=false;
		changjinglu.SetActive(false);
		lou.SetActive(false);
		tizi.SetActive(false);
		shuye.SetActive(false);
		baba.SetActive(false);
		star.SetActive(false);
		yanCJL.SetActive(false);
		birdfly.SetActive(false);
		huaban.SetActive(true);
		huabi.SetActive(true);
		huatong.SetActive(false);
		transform.position=Vector3.zero;
		transform.eulerAngles=new Vector3(0,-60,0);
		Effect.transform.position=Click.transform.position;
		Changcheng.SetActive(false);
		FixedPostion.localPosition=FixedPos;
		GetComponent<Animation>().Play("fk02_huahua");
		Invoke("Drawing",3);
		IsRecive=false;
	}
}
