/*
 * Runs one AR question-and-answer round for a character model. It tweens the model in, asks a
 * question, opens a 60 second recording window, and plays a three-part reward sequence when the
 * child taps the character. Control moves through Invoke timers and chained coroutines, and the
 * integer state those steps set tells Update which animation to keep looping. The UI is reached
 * only by name, through SendMessage to a UIScreen(Clone) object for the skill button, progress bar
 * and replay prompt.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class RedBalloonAR : ARLogicBase
{
	public AudioClip[] playVoice=new AudioClip[20];
	public GameObject Click;
	bool canClick=false;//学习阶段，可触发点击
	/// <summary>
	/// -1 and 8 match no animation branch in Update; 6 and 7 continue the intro dance-then-spin
	/// chain.
	/// </summary>
	int state=0;//-1锁定捕捉，其他状态 0问答阶段 1提问阶段 2录音阶段  3回答阶段 4蓝条转钻石阶段 5妈妈蒙眼捉钻石
	bool SpeakIsOver=false;//介绍已完播，可以点击
	float timer=0;//点击倒计时
	bool IsRecive=false;//小朋友回答问题接受到语音
	/// <summary>
	/// Captured once in Awake and restored after each camera move; CameraRot is only restored by
	/// ResetAll.
	/// </summary>
	private Vector3 CameraPos;//摄像机镜头位置  普通  录音
	private Vector3 CameraRot;//摄像机镜头位置  普通  录音
	public GameObject xingxing;//入场特效
	public GameObject mama;//妈妈
	public GameObject miaoxiaomei;//魔法少女喵小美
	public GameObject pos;//rgb文字位置
	public GameObject jingzi;//文字板镜子
	public GameObject HuaTong;//话筒
	public GameObject Star;//星星特效
	public GameObject FixdedPosition;//控制摄像头的位置，实现移动拍摄的效果
	void Awake()
	{
		state=0; //初始化状态为0问答阶段
		script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		script.PlayAudioClip(playVoice[19],1,true);
		CameraPos=FixdedPosition.transform.localPosition; //摄像机默认位置
		CameraRot=FixdedPosition.transform.localEulerAngles; //摄像机默认旋转度
		mama.SetActive(false);//关闭妈妈
		jingzi.SetActive(false);//关闭镜子
		xingxing.SetActive(false);//关闭入场特效
		HuaTong.SetActive(false);//关闭话筒
		IsRecive=false;//初始化判断小朋友回答
		Click.SetActive(false);
	}
	void Start()
	{
		//播放问答阶段动画
		state=0;
		canClick=false;
		Click.SetActive(false);
		// The model starts 0.1 below rest and at 10% height, then both tween back over 1 second
		// with OutBack, which overshoots slightly before settling.
		this.transform.localPosition=new Vector3(0,-0.1f,0);
		this.transform.localScale=new Vector3(1,0.1f,1);
		this.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		this.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		GetComponent<Animation>().Play("fk05_tiaowu01");
		// Question fires 3 seconds later and sets state 1, which ends the intro chain Update was
		// running.
		Invoke("Question",3);
	}
	public override void SetObjFix (bool fix)
	{
		base.SetObjFix (fix);
		// Assumes the model has a parent; the MoveModelToCamera there is optional and only gets
		// the flag when present.
		MoveModelToCamera m=transform.parent.GetComponent<MoveModelToCamera>();
		if(m){
			m.SetFix(fix);
		}
	}
	void Update()
	{
		//SpeakIsOver为true就倒计时5秒之后可以触发
		if(SpeakIsOver)
		{
			// After EndRecord sets SpeakIsOver, this waits just over 5 seconds before the tap
			// prompt appears and taps are accepted.
			timer+=Time.deltaTime;
			if(timer>5)
			{
				Click.SetActive(true);
				timer=0;
				SpeakIsOver=false;
				canClick=true;
			}
		}
		//动画播放-------------没有设置不循环的动画要设置为循环，不然动画不播放
		switch(state)
		{
		case 0:
			// State 0 restarts the dance once and moves to 6; state 6 waits for that dance to end
			// and starts the spin, and state 7 replays the spin whenever it stops.
			if(!GetComponent<Animation>().IsPlaying("fk05_tiaowu01"))
			{
				GetComponent<Animation>().Play("fk05_tiaowu01");
				state=6;
			}
			break;
		case 1:
			if(!GetComponent<Animation>().IsPlaying("fk05_talk01"))
			{
			}
			break;
		case 2:
			if(!GetComponent<Animation>().IsPlaying("fk05_huatong01"))
			{
				// During recording the microphone clip is posed at 1 second and replayed whenever
				// it stops, so it loops regardless of its wrap mode.
				AnimationReset("fk05_huatong01",1);
				GetComponent<Animation>().Play("fk05_huatong01");
			}
			break;
		case 3:
			break;
		case 4:
			if(!GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
				GetComponent<Animation>().Play("fk05_zuoxia01");
			break;
		case 5:
			// State 5 watches the mother model's Animation, not this one.
			if(!mama.GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
				mama.GetComponent<Animation>().Play("fk05_daixianglian");
			break;
		case 6:
			if(!GetComponent<Animation>().IsPlaying("fk05_tiaowu01"))
			{
				GetComponent<Animation>().Play("fk05_zhuanquan01");
				state=7;
			}
			break;
		case 7:
			if(!GetComponent<Animation>().IsPlaying("fk05_zhuanquan01"))
			{
				GetComponent<Animation>().Play("fk05_zhuanquan01");
			}
			break;
		case 8:
			break;
		}
		
		// canClick is true during recording (set by StartRecord) and after the 5 second wait; the
		// ray is cast from the mouse position for both mouse and touch input.
		if(canClick)//指定游戏状态下可点击 人物类型
			if(Input.GetMouseButtonDown(0) || (Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended)    ){
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitt;
				if (Physics.Raycast(ray,out hitt)) {
					// Any hit calls NoVoice first, so a tap during recording before an answer
					// replays the reminder; only a hit on miaoxiaomei_01 in state 3 starts the
					// reward sequence.
					NoVoice();
					switch (hitt.transform.name)
					{
					case "miaoxiaomei_01":
						if(state==3)
						{
							Click.SetActive(false);
							canClick=false;
							StartCoroutine("ShowAnimation1");
						}
						break;
					}
				}
		}	 
	}
	
	/// <summary>
	/// Also scheduled 30 seconds into recording; outside state 2, or once an answer is flagged, it
	/// does nothing.
	/// </summary>
	void NoVoice(){
		if(state==2&&!IsRecive){//状态为录音阶段并且小朋友没有回答
			script.PlayAudioClip(playVoice[1],0,false); //播放提醒语音
			GameObject go = GameObject.Find("UIScreen(Clone)");
			if (go!=null) {
				go.SendMessage ("Skill2",true);
			}
		}
	}
	void ReceiveVoice()
	{
		IsRecive=true;//小朋友回答成功
		script.PlayAudioClip(playVoice[2],0,false); //播放回答成功语音
		GetComponent<Animation>().Play("fk05_talk01"); 
	}
	public override void OnGameShow ()
	{
	}
	/// <summary>
	/// Reached by the 60 second timer or early through Skill. It turns off the UI skill and
	/// progress bar, restores the camera position and arms the 5 second countdown in Update.
	/// </summary>
	void EndRecord()
	{
		state=3;//结束录音 语音识别
		GameObject go=GameObject.Find("UIScreen(Clone)");
		if(go){
			go.SendMessage ("Skill2",false);//关闭技能冷却
			go.SendMessage("ProgressBar",false);
		}
		if(IsRecive){
			ReceiveVoice();//小朋友回答成功
		}
		HuaTong.SetActive(false);
		PlayParticle(Star);
		FixdedPosition.transform.localPosition=CameraPos;
		GetComponent<Animation >().Play("fk05_talk01");
		script.PlayAudioClip(playVoice[3],0,false); //语音合成 回答你真聪明
		SpeakIsOver=true; //结束语音可以点击手机
		canClick=false;//不可点击物体
	}
	void Question()
	{
		// Clears every pending Invoke so earlier timers do not fire into this round.
		CancelInvoke();
		state=1;//提问  语音合成
		GetComponent<Animation >().Play("fk05_talk01"); 
		script.PlayAudioClip(playVoice[0],0,false);
		// Recording opens 12 seconds after the question, 15 seconds after Start.
		Invoke("StartRecord",12);
	}
	void StartRecord()
	{
		state=2;//开启录音
		canClick=true;
		HuaTong.SetActive(true);
		PlayParticle(Star);
		FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ProgressBar",true);
		}
		GetComponent<Animation>().Play("fk05_huatong01");
		// Relative to now: reminder at 30 s, hurry-up clip at 54 s, which is 6 s before recording
		// ends at 60 s.
		Invoke("NoVoice",30);//用户30秒没有语音提示 不储存结果
		Invoke("EndRecord",60);
		Invoke ("TimeDown",54);
	}
	void TimeDown(){
		script.PlayAudioClip(playVoice[15],0,false);//时间不多啦，呜呜~我喜欢你们语音提示音
	}
	void PlayParticle(GameObject se)
	{
		// An inactive effect starts on activation; an active one is stopped and played again so it
		// restarts, which needs a ParticleSystem on the object.
		if(!se.activeSelf)
		{
			se.SetActive(true);
		}else
		{
			se.GetComponent<ParticleSystem>().Stop();
			se.GetComponent<ParticleSystem>().Play();
		}
	}
	//动画演示   
	IEnumerator ShowAnimation1(){
		// Part one lasts 1 + 5 + 2 = 8 seconds; state 4 switches Update to the sit clip before
		// part two starts.
		Click.SetActive(false);
		yield return new WaitForSeconds(1);
		script.PlayAudioClip(playVoice[5],0,false);
		xingxing.SetActive(true);
		GetComponent<Animation>().Play("fk05_zhuanquan01");
		yield return new WaitForSeconds(5);
		state=4;
		GetComponent<Animation>().Play("fk05_zuoxia01");
		yield return new WaitForSeconds(2);
		xingxing.SetActive(false);
		StartCoroutine("ShowAnimation2");
	}
	IEnumerator ShowAnimation2(){
		// Part two (1 + 3 + 5 = 9 seconds) raises the mother model as Start raised the character,
		// holding state -1 so Update plays nothing until state 5.
		yield return new WaitForSeconds(1);
		script.PlayAudioClip(playVoice[6],0,false);
		FixdedPosition.transform.localPosition=new Vector3(0.65f,1.016f,-2.065f);
		mama.SetActive(true);
		state=-1;
		mama.transform.localPosition=new Vector3(-0.72f,-0.5f,-0.02f);
		mama.transform.localScale=new Vector3(1,0.1f,1);
		mama.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		mama.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		GetComponent<Animation>().Play("fk05_zhuanquan01");
		yield return new WaitForSeconds(3);
		state=5;
		mama.GetComponent<Animation>().Play("fk05_daixianglian");
		yield return new WaitForSeconds(5);
		// The mother is only deactivated in the tween callback, after part three has already
		// started.
		mama.transform.DOScale(Vector3.zero,1).OnComplete(()=>{mama.SetActive(false);});
		StartCoroutine("ShowAnimation3");
	}
	/// <summary>
	/// Part three raises the mirror board, swings the camera over 3 seconds to the pos marker's
	/// local pose, and schedules EndGame 5 seconds after its last clip.
	/// </summary>
	IEnumerator ShowAnimation3(){
		yield return new WaitForSeconds(1);
		GetComponent<Animation>().Play("fk05_zhuanquan01");
		FixdedPosition.transform.localPosition=CameraPos;
		script.PlayAudioClip(playVoice[7],0,false);
		jingzi.SetActive(true);
		jingzi.transform.localPosition=new Vector3(0,-0.25f,0.4f);
		jingzi.transform.localScale=new Vector3(0.2947976f, 0.4600821f, 0.01f);
		jingzi.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		jingzi.transform.DOScaleZ(0.3216162f,1).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(3);
		GetComponent<Animation>().Play("fk05_zhaojingzi");
		FixdedPosition.transform.DOLocalRotate(pos.transform.localEulerAngles,3);
		FixdedPosition.transform.DOLocalMove(pos.transform.localPosition,3);
		yield return new WaitForSeconds(2);
		Invoke ("EndGame",5);
		script.PlayAudioClip(playVoice[8],0,false);
	}
	/// <summary>
	/// Poses the model at the given time of a clip by enabling that state just long enough to
	/// Sample it.
	/// </summary>
	void AnimationReset(string name,float time){//不循环动画重置
		GetComponent<Animation>()[name].time=time;
		GetComponent<Animation>()[name].enabled=true;
		GetComponent<Animation>().Sample();
		GetComponent<Animation>()[name].enabled=false;
	}
	void EndGame(){
		// Stops all timers and coroutines before asking the UI to offer a replay.
		CancelInvoke();
		StopAllCoroutines();
		script.PlayAudioClip(playVoice[9],0,false);//火箭步3次语音，小朋友再下一局中加油喔
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ReGame",true);
		}
	}
	public override void Skill ()
	{
		// Cancelling after EndRecord drops the pending NoVoice, TimeDown and EndRecord timers so
		// they cannot fire again.
		EndRecord ();
		CancelInvoke();
	}
	public override void ResetAll ()
	{
		// Restores the camera's full pose, hides the props and restarts the round with Question 2
		// seconds later.
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ReGame",false);
		}
		FixdedPosition.transform.localPosition=CameraPos;
		FixdedPosition.transform.localEulerAngles=CameraRot;
		mama.SetActive(false);//关闭妈妈
		jingzi.SetActive(false);//关闭镜子
		xingxing.SetActive(false);//关闭入场特效
		Click.SetActive(false);
		state=0; 
		canClick=false;
		GetComponent<Animation>().Play("fk05_tiaowu01");
		Invoke("Question",2);
		IsRecive=false;
	}
}
