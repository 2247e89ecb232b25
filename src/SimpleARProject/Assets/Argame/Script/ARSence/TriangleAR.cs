/*
 * Runs an ask, record and reward round for a character with four toy props, driven by Invoke
 * timers, chained coroutines and an integer state that Update turns into looping animations. The
 * question starts 10 seconds after Start and recording lasts 60 seconds. A tap on miaoxiaomei_01
 * in state 3 plays three reward parts that show and hide the toys, after which EndGame asks the
 * UI, by SendMessage to UIScreen(Clone), for a replay. ResetAll stops all coroutines and timers
 * and clears the tap countdown before restarting.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class TriangleAR : ARLogicBase 
{
	public AudioClip[] playVoice=new AudioClip[20];
	public GameObject Click;
	bool canClick=false;//学习阶段，可触发点击
	private bool IsRecive=false;//小朋友回答问题接受到语音
	/// <summary>
	/// 4 and 5 continue the intro chain after state 0; 6 matches no animation branch.
	/// </summary>
	int  state=0;//-1锁定捕捉，其他状态 0问答阶段 1提问阶段 2录音阶段  3回答阶段 4入场演示阶段 
	bool SpeakIsOver=false;//介绍已完播，可以点击
	float timer=0;//点击倒计时
	private Vector3 CameraPos;//摄像机镜头位置
	public GameObject Toy_1;//不倒翁1
	public GameObject Toy_2;//不倒翁2
	public GameObject Toy_3;//小苹果
	public GameObject Toy_4;//超级大黑苹果
	public GameObject huatong;//话筒
	public GameObject stareffect;//入场特效
	public GameObject FixdedPosition;//摄像头的控制
	void Awake()
	{
		state=0; //初始化状态为0问答阶段
		script=GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		script.PlayAudioClip(playVoice[19],1,true);
		Toy_1.SetActive(false);
		Toy_2.SetActive(false);
		Toy_3.SetActive(false);
		Toy_4.SetActive(false);
		stareffect.SetActive(false);
		CameraPos=FixdedPosition.transform.localPosition;//获得摄像机默认位置
		IsRecive=false;//初始化判断小朋友回答
		Click.SetActive(false);
	}
	void Start()
	{
		//播放问答阶段动画
		state=0;
		canClick=false;
		Click.SetActive(false);
		// Sunk 0.1 and flattened to 10% height, the model tweens back to rest over 1 second with
		// an overshooting OutBack ease.
		this.transform.localPosition=new Vector3(0,-0.1f,0);
		this.transform.localScale=new Vector3(1,0.1f,1);
		this.transform.DOLocalMoveY(0,1).SetEase(Ease.OutBack);
		this.transform.DOScaleY(1,1).SetEase(Ease.OutBack);
		huatong.SetActive(false);
		GetComponent<Animation>().Play("fk04_wudao01");
		// The intro dance and spin chain has these 10 seconds before Question sets state 1.
		Invoke ("Question",10);
	}
	public override void SetObjFix (bool fix)
	{
		base.SetObjFix (fix);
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
			// State 0 restarts the dance once and moves to 4; 4 starts the spin when the dance
			// ends and moves to 5; 5 requests the exit clip whenever the spin is not playing.
			if(!GetComponent<Animation>().IsPlaying("fk04_wudao01"))
			{
				GetComponent<Animation>().Play("fk04_wudao01");
				state=4;
			}
			break;
		case 1:
			if(!GetComponent<Animation>().IsPlaying("fa04_talk01"))
			{
			}
			break;
		case 2:
			if(!GetComponent<Animation>().IsPlaying("fa04_dihuatong01"))
			{
				// The microphone clip is posed at 1 second and replayed whenever it stops, so it
				// loops during recording.
				AnimationReset("fa04_dihuatong01",1);
				GetComponent<Animation>().Play("fa04_dihuatong01");
			}
			break;
		case 3:
			break;
		case 4:
			if(!GetComponent<Animation>().IsPlaying("fk04_wudao01"))
			{
				GetComponent<Animation>().Play("fk04_xuanzhuan01");
				state=5;
			}
			break;
		case 5:
			if(!GetComponent<Animation>().IsPlaying("fk04_xuanzhuan01"))
			{
				GetComponent<Animation>().Play("fk04_chuchang01");
			}
			break;
		case 6:
			break;
		}
		
		
		//其他动画播放
		if(!GetComponent<Animation>().isPlaying){
			// Falls back to the idle clip whenever nothing is playing, including in states with no
			// case above.
			GetComponent<Animation>().Play("fa04_idel01");
		}
		// Toy_3's floating clip is requested every frame while it is shown.
		if(Toy_3.activeSelf){
			Toy_3.GetComponent<Animation>().Play("fk04_piao01");
		}
		
		
		// canClick is set by StartRecord for the recording phase and by the 5 second countdown
		// after it.
		if(canClick)//指定游戏状态下可点击 人物类型
			if(Input.GetMouseButtonDown(0) || (Input.touchCount>0&&Input.GetTouch(0).phase==TouchPhase.Ended)    ){
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitt;
				if (Physics.Raycast(ray,out hitt)) {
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
					// Any hit also calls NoVoice, which only acts while recording and before an
					// answer is flagged.
					NoVoice();
				}
		}	 
	}
	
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
		GetComponent<Animation>().Play("fa04_talk01"); 
	}
	public override void OnGameShow ()
	{
	}
	void TimeDown(){
		script.PlayAudioClip(playVoice[15],0,false);//时间不多啦，呜呜~我喜欢你们语音提示音
	}
	/// <summary>
	/// Reached by the 60 second timer or early through Skill; it arms the 5 second countdown and
	/// keeps taps off until it ends.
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
		huatong.SetActive(false);
		// Switched off and on so the effect is activated afresh even if it was already showing.
		stareffect.SetActive(false);
		stareffect.SetActive(true);
		FixdedPosition.transform.localPosition=CameraPos;
		GetComponent<Animation >().Play("fa04_idel02");
		script.PlayAudioClip(playVoice[3],0,false); //语音合成 回答你真聪明
		SpeakIsOver=true; //结束语音可以点击手机
		canClick=false;//不可点击物体
	}
	void Question()
	{
		CancelInvoke();
		state=1;//提问  语音合成
		GetComponent<Animation >().Play("fa04_talk01");
		script.PlayAudioClip(playVoice[0],0,false);
		// Recording opens 12 seconds after the question, 22 seconds after Start.
		Invoke("StartRecord",12);
	}
	void StartRecord()
	{
		state=2;//开启录音
		canClick=true;
		huatong.SetActive(true);
		stareffect.SetActive(true);
		FixdedPosition.transform.localPosition=new Vector3(0,0.7f,-1);
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ProgressBar",true);
		}
		GetComponent<Animation>().Play("fa04_dihuatong01");
		// Relative to now: reminder at 30 s, hurry-up clip at 54 s, end of recording at 60 s.
		Invoke("NoVoice",30);//用户30秒没有语音提示 不储存结果
		Invoke("EndRecord",60);
		Invoke ("TimeDown",54);
	}
	//动画演示   
	IEnumerator ShowAnimation1(){
		// Part one (1 + 5 + 1.5 = 7.5 seconds) shows Toy_1 and Toy_2 while the character spins,
		// then hides them.
		Click.SetActive(false);
		yield return new WaitForSeconds(1);
		script.PlayAudioClip(playVoice[5],0,false);
		GetComponent<Animation>().Play("fk04_xuanzhuan01");
		Toy_1.SetActive(true);
		Toy_2.SetActive(true);
		yield return new WaitForSeconds(5);
		GetComponent<Animation>().Play("fk04_dajian01");
		yield return new WaitForSeconds(1.5f);
		Toy_1.SetActive(false);
		Toy_2.SetActive(false);
		StartCoroutine("ShowAnimation2");
	}
	IEnumerator ShowAnimation2(){
		// Part two (1 + 1 + 3 = 5 seconds) pulls the camera back and shows Toy_3.
		yield return new WaitForSeconds(1);
		script.PlayAudioClip(playVoice[6],0,false);
		GetComponent<Animation>().Play("fk04_xuanzhuan01");
		FixdedPosition.transform.localPosition=new Vector3(0,1.788f,-3.701f);
		yield return new WaitForSeconds(1);
		Toy_3.SetActive(true);
		yield return new WaitForSeconds(3);
		StartCoroutine("ShowAnimation3");
	}
	IEnumerator ShowAnimation3(){
		// Part three swaps Toy_3 for Toy_4 and restores the camera, then hides Toy_4, replays the
		// stars and schedules EndGame 9 seconds later.
		yield return new WaitForSeconds(1);
		Toy_3.SetActive(false);
		Toy_4.SetActive(true);
		GetComponent<Animation>().Play("fk04_xuanzhuan01");
		FixdedPosition.transform.localPosition=CameraPos;
		script.PlayAudioClip(playVoice[7],0,false);
		yield return new WaitForSeconds(3);
		GetComponent<Animation>().Play("fk04_tian01");
		script.PlayAudioClip(playVoice[10],0,false);
		yield return new WaitForSeconds(3);
		Toy_4.SetActive(false);
		stareffect.SetActive(false);
		stareffect.SetActive(true);
		Invoke("EndGame",9);
		script.PlayAudioClip(playVoice[8],0,false);
		GetComponent<Animation >().Play("fa04_talk01");
	}
	/// <summary>
	/// Poses the model at the given time of a clip by enabling that state only long enough to
	/// Sample it.
	/// </summary>
	void AnimationReset(string name,float time){//不循环动画重置
		GetComponent<Animation>()[name].time=time;
		GetComponent<Animation>()[name].enabled=true;
		GetComponent<Animation>().Sample();
		GetComponent<Animation>()[name].enabled=false;
	}
	void EndGame(){
		// Stops all timers and coroutines, returns to idle and asks the UI to offer a replay.
		CancelInvoke();
		StopAllCoroutines();
		script.PlayAudioClip(playVoice[9],0,false);//火箭步3次语音，小朋友再下一局中加油喔
		GetComponent<Animation>().Play("fa04_idel01");
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ReGame",true);
		}
	}
	public override void Skill ()
	{
		// Cancelling afterwards drops the pending NoVoice, TimeDown and EndRecord timers.
		EndRecord ();
		CancelInvoke();
	}
	public override void ResetAll ()
	{
		// Stopping coroutines and timers first keeps the finished round from firing after the
		// restart; Question is then scheduled 8 seconds later.
		StopAllCoroutines();
		CancelInvoke();
		SpeakIsOver=false;
		timer=0;
		GameObject go = GameObject.Find("UIScreen(Clone)");
		if (go!=null) {
			go.SendMessage ("ReGame",false);
		}
		Toy_1.SetActive(false);
		Toy_2.SetActive(false);
		Toy_3.SetActive(false);
		Toy_4.SetActive(false);
		Click.SetActive(false);
		huatong.SetActive(false);
		stareffect.SetActive(false);
		FixdedPosition.transform.localPosition=CameraPos;
		state=0;
		canClick=false;
		GetComponent<Animation>().Play("fk04_wudao01");
		Invoke("Question",8);
		IsRecive=false;
	}
}
