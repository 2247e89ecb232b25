/*
 * Runs an AR story scene in which a character speaks an intro, after which two story buttons
 * become clickable. Each button click seeks a shared video plane to a segment looked up by name
 * and plays it for a timed duration. After both segments, four pictures can be clicked: wrong ones
 * slide into a result slot and back, right ones stay with a check mark. When both right pictures
 * are placed, the wrong pictures shrink into the bin and timed invokes swap the first model for
 * the transformed one. The integer State drives Update's idle animations and voice-gated
 * transitions, and ResetAll restores every field and object so the scene can replay from the
 * intro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyAR;
using DG.Tweening;

public class AR_5 : ARLogicBase {
	public AudioClip[] clips;

	private VideoPlayerBaseBehaviour CommonVideo;

	public GameObject ImageTarget;
	public GameObject CommonPlane;
	public GameObject QiaoSiPlane;

	public GameObject ResultPlane1;
	public GameObject ResultPlane2;	//成功框

	public GameObject Story1;
	public GameObject Story2;	//可点击的故事按钮	
	
	public GameObject RightSel1;
	public GameObject RightSel2;		//两个正确的图片

	public GameObject Cat_Obj;
	public GameObject Cat_Obj2;			//变身前与变身后的猫
	
	public GameObject Wrong1;
	public GameObject Wrong2;			//需要回收的图片
	public GameObject RecycleBin;		//回收桶

	public GameObject Effect1;
	public GameObject Effect2;
	public GameObject Effect3;
	public GameObject Effect4;	

	public GameObject StoryClick1;
	public GameObject StoryClick2;		//点击视频的点击范围
	//控制是否可以点击故事按钮
	private bool CanClick = false;
	private int State;		//记录交互状态
	private int SelNum;	//记录选择正确图片的次数

	private bool ToChange;	//判断时候可以播放变身动画
	private bool isOpen = false;
	private float timer = 0f;
	private bool isPlayer = false;		//是否在播放视频
	private ArrayList rightObj;

	private GetMovieData MovieData = new GetMovieData();
	private string arName;
	private bool isPlayingAtPos = false;
	private Vector3 PreScale;
    private Vector3[] WrongPrePos = new Vector3[2];
	/// <summary>
	/// Original local positions of moved pictures, keyed by GameObject name; ResetAll finds each
	/// object again by that name with GameObject.Find and puts it back.
	/// </summary>
	private Dictionary<string,Vector3> oldPos = new Dictionary<string, Vector3>() ;
	private bool isMove = false;
	private bool bothAreRight = false;

	void Awake(){
		// Falls back to the children robot_01 and robot_02 when the inspector fields are empty;
		// the voice manager is fetched here so Start can use it.
		if (Cat_Obj == null)
			Cat_Obj = transform.Find ("robot_01").gameObject;
		if (Cat_Obj2 == null)
			Cat_Obj2 = transform.Find ("robot_02").gameObject;
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
	}

	// Use this for initialization
	void Start () {

        // The wrong pictures' parents are later tweened into the bin and scaled to zero, so their
        // starting positions and scale are kept for ResetAll to restore.
        WrongPrePos[0] = Wrong1.transform.parent.localPosition;
        WrongPrePos[1] = Wrong2.transform.parent.localPosition;
        PreScale = Wrong1.transform.parent.localScale;
        CommonVideo = CommonPlane.GetComponent<VideoPlayerBaseBehaviour>();
		// Drops the last 7 characters of the target's name, e.g. "frog_Target" (11 characters)
		// gives "frog"; a name shorter than 7 characters makes Substring throw.
		arName = ImageTarget.name.Substring(0,ImageTarget.name.Length - 7);
		CommonVideo.Path = Application.persistentDataPath + "/AR/" + arName + ".mp4";
		CommonVideo.Storage = StorageType.Absolute;
        
		CommonPlane.SetActive (false);
		QiaoSiPlane.SetActive (false);
		Wrong1.SetActive (false);
		Wrong2.SetActive (false);
		StoryClick1.SetActive (false);
		StoryClick2.SetActive (false);
		SelNum = 0;
		State = 0;
		isPlayer = false;
		rightObj = new ArrayList ();
		Effect1.SetActive (false);
		Effect2.SetActive (false);
		Effect3.SetActive (false);
		Effect4.SetActive (false);
		Story1.SetActive (true);
		Story2.SetActive (true);

		PlayVoice(clips[0]);
		Cat_Obj2.SetActive (false);

		Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
		// Story buttons stay unclickable until the intro clip has had time to finish, when
		// StoryPlay enables them.
		Invoke ("StoryPlay", clips [0].length);
		script.PlayAudioClip (clips[10], 1,true);		
	}

	void StoryPlay(){
		CanClick = true;
		StoryClick1.SetActive (true);
		StoryClick2.SetActive (true);
		Cat_Obj.GetComponent<Animation> ().Play ("idel_01");
	}
	
	// Update is called once per frame
	void Update () {
		// Seek is retried every frame after Open until it succeeds; only then does playback start
		// and the segment timer begin counting.
		if (isOpen) {
			if (CommonVideo.Seek (moviePosition)) {
				CommonVideo.Play ();
				isPlayingAtPos = true;
				isOpen = false;
			}
		}
		if (isPlayingAtPos) {
			timer += Time.deltaTime;
			// duration is in milliseconds and timer in seconds, so a duration of 4500 stops the
			// video once timer passes 4.5; if both click areas are already off, both segments have
			// been seen and the picture-choice stage (State 2) opens.
			if (timer * 1000 > duration) {
				timer = 0f;
				CommonVideo.Stop ();
				CommonVideo.Close ();
				isPlayingAtPos = false;
				isPlayer = false;
				if (!StoryClick1.activeSelf && !StoryClick2.activeSelf) {
					QiaoSiPlane.SetActive (true);
					PlayVoice (clips [1]);
					State = 2;
					Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
				}
				script.PlayAudioClip (clips [10], 1, true);
				print ("PlayVideo End ");
				CommonPlane.SetActive (false);
			}
		}

		// State 1 returns to idle once the video-pose animation ends; State 2 returns to idle once
		// voice channel 0 is silent.
		if (!Cat_Obj.GetComponent<Animation>().IsPlaying ("tuoju_01")&&State == 1)
			Cat_Obj.GetComponent<Animation> ().Play ("idel_01");
		if (!script.IsPlaying (0) && State == 2)
			Cat_Obj.GetComponent<Animation> ().Play ("idel_01");
		
		// Clicks are ignored once two pictures are placed or while a video runs; CanClick stays
		// false until the intro ends.
		if (Input.GetMouseButtonDown (0)) {
			if (SelNum == 2)
				return;
			if(isPlayer)
				return;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit) && CanClick) {			
				print (hit.collider.name);
				if (hit.collider.gameObject == Story1) {
					StoryClick1.SetActive (false);
					Effect1.SetActive (true);
					PlayVideo (1);
				} else if (hit.collider.gameObject == Story2) {
					StoryClick2.SetActive (false);
					Effect2.SetActive (true);
					PlayVideo (2);
				} else if (hit.collider.name == "Sel1") {
					PlayVoice (clips [2]);
					MoveSel (hit.collider.gameObject);
				} else if (hit.collider.name == "Sel2") {
					PlayVoice (clips [4]);
					MoveSel (hit.collider.gameObject);
				} else if (hit.collider.name == "Sel3") {
					PlayVoice (clips [5]);
					MoveSel (hit.collider.gameObject);
				} else if (hit.collider.name == "Sel4") {
					PlayVoice (clips [7]);
					MoveSel (hit.collider.gameObject);
				}
			}
		}

		// bothAreRight is set by SelMoveEnd; waiting for silence lets the current clip finish
		// before clips[3], and ToChange then lets the State 3 check below start the transformation
		// once clips[3] ends.
		if (bothAreRight && !script.IsPlaying (0)) {
			PlayVoice (clips [3]);
			bothAreRight = false;
			ToChange = true;
		}
		if (!script.IsPlaying (0) && State == 3) {
			if (ToChange)
				Obj1Trans ();
		}
		// State 5 is set by ShowObj2; after its voice ends the UI is told to offer a replay, and
		// moving to State 6 makes this run only once.
		if (!script.IsPlaying (0) && State == 5) {
			GameObject screen = GameObject.Find ("UIScreen(Clone)");
			if (screen) {
				screen.SendMessage ("ReGame", true);
			}
			PlayVoice (clips [11]);
			State = 6;
		}
	}

    public override void OnGameShow()
    {
        Light light = GameObject.Find("Directional light").GetComponent<Light>();
        if (light != null)
            light.enabled = false;
    }
    public override void OnGameHide()
    {
    }
	/// <summary>
	/// Fixing turns the model to 180 on z and raises it to y 0.207; unfixing returns it to -90 on x
	/// and y 0, both over 0.1 s, and the parent's MoveToTarget, if any, is told as well.
	/// </summary>
	public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        if (fix)
        {
            gameObject.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 0.1f);
            gameObject.transform.DOLocalMoveY(0.207f,0.1f);
        }
        else
        {
            gameObject.transform.DOLocalRotate(new Vector3(-90f, 0f, 180f), 0.1f);
            gameObject.transform.DOLocalMoveY( 0f,0.1f);
        }
        MoveToTarget moveModel = transform.parent.GetComponent<MoveToTarget>();
        if (moveModel)
        {
            moveModel.SetFix(fix);
        }
    }
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }

		// Pending StoryPlay, ShowObj1 and ShowObj2 invokes are cancelled so they cannot fire into
		// the restarted scene.
		CancelInvoke ();
		SelNum = 0;
		State = 0;		
		isPlayer = false;
		isOpen = false;
		isPlayingAtPos = false;
		timer = 0f;
		CommonVideo.Stop ();
		CommonVideo.Close ();
		script.PlayAudioClip (clips [10], 1, true);
		bothAreRight = false;
		ToChange = false;
		CanClick = false;
		isMove = false;
		rightObj.Clear ();
		PlayVoice (clips[0]);	

		// DOKill comes first so a running tween cannot overwrite the restored position on its next
		// step.
		foreach (KeyValuePair<string,Vector3> item in oldPos) {
			GameObject obj = GameObject.Find (item.Key);
			if (obj != null) {
				obj.transform.DOKill ();
				obj.transform.localPosition = item.Value;
			}
		}

		Wrong1.transform.parent.DOKill ();
		Wrong2.transform.parent.DOKill ();
		RightSel1.transform.Find ("Check").gameObject.SetActive (false);
		RightSel2.transform.Find ("Check").gameObject.SetActive (false);
		Wrong1.transform.parent.localPosition = WrongPrePos [0];
		Wrong2.transform.parent.localPosition = WrongPrePos [1];
		Wrong2.transform.parent.localScale = PreScale;
		Wrong1.transform.parent.localScale = PreScale;
		
		CommonPlane.SetActive (false);
		QiaoSiPlane.SetActive (false);
		Wrong1.SetActive (false);
		Wrong2.SetActive (false);
		Cat_Obj.SetActive (true);
		Cat_Obj2.SetActive (false);
		Effect1.SetActive (false);
		Effect2.SetActive (false);
		Effect3.SetActive (false);
		Effect4.SetActive (false);
		Story1.SetActive (true);
		Story2.SetActive (true);
		Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
		Invoke ("StoryPlay", clips [0].length);
    }
	//播放视频
	void PlayVideo(int kind){
		if (isPlayer)
			return;
		CommonPlane.SetActive (true);
		if (kind == 1) {
			Story1.SetActive (false);
			MovieData.GetData (GetMovieData.Jsoncontent, arName+".mp4", "arin", out moviePosition, out duration);
		} else if (kind == 2) {
			Story2.SetActive (false);
			MovieData.GetData (GetMovieData.Jsoncontent, arName+".mp4", "arout", out moviePosition, out duration);
		}
		CommonVideo.Open ();
		isOpen = true;
		timer = 0f;
		isPlayer = true;
		print ("PlayVideo: "+arName+" ; "+moviePosition+" ; "+duration);		
		State = 1;
		Cat_Obj.GetComponent<Animation> ().Play ("tuoju_01");

		script.Stop (1);
	}

	/// <summary>
	/// Same end-of-video handling as the timed stop in Update, written with an event-handler
	/// signature.
	/// </summary>
	void PlayEnd(object sender, System.EventArgs e){
		isPlayer = false;
		if (!StoryClick1.activeSelf && !StoryClick2.activeSelf) {
			QiaoSiPlane.SetActive (true);
			PlayVoice (clips [1]);
			State = 2;
			Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
		}
		script.PlayAudioClip (clips [10], 1,true);
		print ("PlayVideo End ");
		CommonPlane.SetActive (false);
	}

	/// <summary>
	/// Overwrites an existing key, so the latest recorded position for that name is kept.
	/// </summary>
	void AddOldPos(string oldName,Vector3 pos){
		if (!oldPos.ContainsKey (oldName)) {
			oldPos.Add (oldName, pos);
		} else {
			oldPos [oldName] =pos;
		}
	}

	//选择图片，并判断图片是否正确
	void MoveSel(GameObject sel){
		if (isMove)
			return;
		Vector3 pos = new Vector3 ();
		foreach (GameObject item in rightObj) {
			if (item == sel)
				return;
		}
		isMove = true;
		if (SelNum == 0)
			pos = ResultPlane1.transform.localPosition;
		else if (SelNum == 1)
			pos = ResultPlane2.transform.localPosition;		
		AddOldPos (sel.name, sel.transform.localPosition);
		sel.transform.DOLocalMove (pos, 0.5f).OnComplete(delegate() {				
			SelMoveEnd (sel);
		});
		SelNum += 1;
		Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
	}

	//图片移动结束的回调方法
	void SelMoveEnd(GameObject sel){
		isMove = false;
		if (sel != RightSel1 && sel != RightSel2) {
			sel.transform.DOLocalMove (oldPos [sel.name], 0.5f).OnComplete(delegate {
                sel.transform.GetChild(0).gameObject.SetActive(true);
            });
			SelNum -= 1;
		} else {
			sel.transform.Find ("Check").gameObject.SetActive (true);
			rightObj.Add (sel);
			if (SelNum == 2) {
				State = 3; //走完后进入动画阶段
				Cat_Obj.GetComponent<Animation> ().Play ("talk_01");
				bothAreRight = true;
				Wrong1.SetActive (true);
				Wrong2.SetActive (true);
				Wrong1.transform.parent.DOLocalMove (RecycleBin.transform.localPosition, 2f);
				Wrong1.transform.parent.DOScale (Vector3.zero, 2f);
				Wrong2.transform.parent.DOLocalMove (RecycleBin.transform.localPosition, 2f);
				Wrong2.transform.parent.DOScale (Vector3.zero, 2f);
			}
		}
	}
	//两张图片变化动画的传递方法
	void Obj1Trans(){
		ToChange = false;
		State = 4;
		PlayVoice (clips [8]);
		Invoke ("ShowObj1", 9f);

	}
	void ShowObj1(){
		Cat_Obj.GetComponent<Animation> ().Play ("bianshen_01");
		Invoke ("ShowObj2", 1f);
	}
	void ShowObj2(){
		PlayVoice (clips [9]);
		State = 5;
		Cat_Obj.SetActive (false);
		Cat_Obj2.SetActive (true);
		Cat_Obj2.GetComponent<Animation> ().Play ("bianshen_01");
		// The idle loop is queued so it starts only after the transformation clip ends.
		Cat_Obj2.GetComponent<Animation> ().PlayQueued ("bianshen_idel01");
	}
    
}
