/*
 * Runs one timed AR story scene built on the ZhuXiaoPang Animator. After the grow-in tween the
 * question clip plays, and 15 s later a recording window opens with hint, warning and end timers.
 * EndRecord comes from the 60 s timer or from Skill; it plays the reply and sets index to 2 and
 * isSpeaking. Update then waits until IsPlaying(0) is false, shows Ring and accepts a tap on
 * zhuxiaopang_01. That tap starts ShowAnimation1-3, which toggle Animator bools, the drum and door
 * props and the picture materials before EndGame sends ReGame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class AR02_13BeautifulPattern : ARLogicBase 
{
	public GameObject Ring;    //点击圈圈
	public AudioClip[] clips;   //音频数组
	public GameObject huaTong;  //录音按钮
	public Material[] mat;  //材质数组


	private GameObject pic;
   
    private bool canClick = false; //是否能被点击
	private bool isSpeaking = false;  //是否正在播放音频
	
	private Animator ZhuXiaoPang; //朱晓庞对象

    private Vector3 prePos;
    private Quaternion preRotation;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    GameObject[] gu;  //鼓
	GameObject door; //门
	GameObject xiGua, guaPi; //西瓜

	/// <summary>
	/// Tap stage: 0 before any tap, 1 after a tap during recording, 2 as set by EndRecord, and 3
	/// once the story tap has started ShowAnimation1.
	/// </summary>
	private int index = 0; //判断标志位
	
	void Awake()
	{
	    script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		// clips needs at least 12 entries, since NoVoice plays index 11. Background clip 10 uses 1
		// and true, while story clips use 0 and false.
		script.PlayAudioClip (clips [10], 1,true);  //播放背景音
		pic = transform.Find("pic").gameObject;
		ZhuXiaoPang = transform.Find ("fk02_13").GetComponent<Animator>();
		gu = new GameObject[3];
		gu[0] = ZhuXiaoPang.transform.Find("fk02_13_gu").gameObject;
		gu[1] = ZhuXiaoPang.transform.Find("fk02_13_guchui01").gameObject;
		gu[2] = ZhuXiaoPang.transform.Find ("fk02_13_guchui02").gameObject;
		door = ZhuXiaoPang.transform.Find ("fk02_13_men").gameObject;
        xiGua = ZhuXiaoPang.transform.Find("xigua_01").gameObject;
        guaPi = ZhuXiaoPang.transform.Find("guapi_01").gameObject;
        
        Ring.SetActive(false);
        FixedPostion = this.transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
	}
	
	// Use this for initialization
	void Start () 
	{
		pic.SetActive(false);
		huaTong.SetActive (false);
		for (int i = 0; i < gu.Length; i++) 
		{
			gu[i].SetActive(false);
		}
		door.SetActive (false);
		canClick = false;
		Ring.SetActive(false);

        // Captured in Start, before any story step moves the model, so ShowAnimation3 can undo the
        // door-step pose.
        prePos = ZhuXiaoPang.transform.localPosition;
        preRotation = ZhuXiaoPang.transform.localRotation;

        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
		ZhuXiaoPang.SetBool ("ToStart", true);

       
		// Question runs 2.7 s after ToStart is raised, clears it and hides xiGua; StartRecord
		// follows 15 s after the question clip starts.
		Invoke("Question", 2.7f); 
	}

	private void Question() //回答问题
	{
	    xiGua.SetActive(false);
		ZhuXiaoPang.SetBool ("ToStart", false);
		script.PlayAudioClip (clips [0],0,false); 
		Invoke ("StartRecord",15);
	}

	// Update is called once per frame
	void Update () 
	{
		if (isSpeaking)
		{
			if(!script.IsPlaying(0))
			{
				Ring.SetActive(true);
				isSpeaking = false;
				canClick = true;
			}
		}


        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "zhuxiaopang_01")
                {
					if (canClick) 
					{
						if(index == 2) //朱晓庞悄悄话
						{
							Ring.SetActive(false);
							StartCoroutine("ShowAnimation1");
							index = 3;
						}
						if (index == 0)
						{
							GameObject obj = GameObject.Find("UIScreen(Clone)");
							if(obj)
							{
								obj.SendMessage("Skill2", true);  
							}

							index = 1;
						}
                    }
                }
            }
        }
	}

	private void StartRecord() //开始录音
	{
		huaTong.SetActive (true); //打开话筒
        guaPi.SetActive(false);
		canClick = true;
		
		
		ZhuXiaoPang.SetBool ("ToDiHuaTong", true);
		
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ProgressBar",true);
		}

		// NoVoice fires at 30 s, TimeDown at 54 s and EndRecord at 60 s; EndRecord's CancelInvoke
		// drops any still pending.
		Invoke ("NoVoice", 30);
		Invoke ("EndRecord",60);
		Invoke ("TimeDown", 54); 

	}

    public void NoVoice()
    {
		script.PlayAudioClip(clips[11],0,false);
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", true);
		}
    }
	private void TimeDown()
	{
		script.PlayAudioClip (clips [9],0,false);
	}

	private void EndRecord()//停止录音
	{
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", false);
			obj.SendMessage("ProgressBar", false);
		}

		ZhuXiaoPang.SetBool ("ToDiHuaTong",false);
		ZhuXiaoPang.SetBool ("ToTalk", true);
		huaTong.SetActive (false);

		canClick = false;
		isSpeaking = true;
		script.PlayAudioClip (clips [1],0,false); 
		
		// index is 2 here but canClick is false, so the story tap waits until Update sees
		// IsPlaying(0) go false and sets canClick again.
		index = 2;
		CancelInvoke ();
	}
		
	/// <summary>
	/// From the tap, ShowAnimation1 takes 5 s, ShowAnimation2 5 s and ShowAnimation3 6 s, then
	/// EndGame runs 3 s later, about 19 s in all. ToQiaoGu and ToQiaoMen are each held true for 1 s
	/// and then cleared.
	/// </summary>
	private IEnumerator ShowAnimation1() //朱晓庞悄悄话
	{
		yield return new WaitForSeconds (1);
        script.PlayAudioClip (clips [3],0,false);
		yield return new WaitForSeconds (3);
		ZhuXiaoPang.SetBool ("ToTalk", false);
		ZhuXiaoPang.SetBool ("ToQiaoGu", true);
        yield return new WaitForSeconds(1);
		for (int i=0; i<gu.Length; i++)
		{
			gu[i].SetActive(true);
		}
		ZhuXiaoPang.SetBool ("ToQiaoGu", false);
		StartCoroutine ("ShowAnimation2");
    }
	
	private IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds (3);
        script.PlayAudioClip (clips [4],0,false);
		for (int i=0; i<gu.Length; i++)
		{
			gu[i].SetActive(false);
		}
        yield return new WaitForSeconds(1);
        // The model is moved to a fixed local spot and turned to y 267 for the door step;
        // ShowAnimation3 restores prePos and preRotation.
        ZhuXiaoPang.transform.localPosition = new Vector3(0.07f, 0, -0.12f);
        ZhuXiaoPang.transform.localRotation = Quaternion.Euler(0, 267, 0);
		door.SetActive (true);
		ZhuXiaoPang.SetBool ("ToQiaoMen",true);
        yield return new WaitForSeconds(1);
        ZhuXiaoPang.SetBool("ToQiaoMen", false);
        StartCoroutine("ShowAnimation3");
    }

	private IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds (3);
        ZhuXiaoPang.transform.localPosition = prePos;
        ZhuXiaoPang.transform.localRotation = preRotation;
        script.PlayAudioClip (clips [5],0,false);
		pic.SetActive (true);
		door.SetActive(false);
		pic.GetComponent<Renderer>().material = mat [0];
        // FixedPostion is moved to a fixed point while the picture shows; ResetAll puts
        // PreFixedPos back.
        FixedPostion.localPosition = new Vector3(-1.758f, 0.77999f, -1.43f);

        yield return new WaitForSeconds (3);
		// mat needs at least two entries: mat[0] is shown first and mat[1] 3 s later.
		pic.GetComponent<Renderer>().material = mat [1];
		Invoke("EndGame",3);
	}

	void EndGame()
	{
		CancelInvoke ();
		
		StopAllCoroutines ();
		
		script.PlayAudioClip (clips [8],0,false);
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ReGame", true);
		}
    }

    public override void Skill()
    {
        EndRecord();
    }

    /// <summary>
    /// Sends ReGame with false, hides the props and shows xiGua and guaPi again. It also restores
    /// FixedPostion and restarts at Question 2.7 s after ToStart is raised, without the Start
    /// grow-in.
    /// </summary>
    public override void ResetAll()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }
        pic.SetActive(false);
        huaTong.SetActive(false);
        for (int i = 0; i < gu.Length; i++)
        {
            gu[i].SetActive(false);
        }
        door.SetActive(false);
        Ring.SetActive(false);
        xiGua.SetActive(true);
        guaPi.SetActive(true); 

        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        ZhuXiaoPang.SetBool("ToStart", true);
        Invoke("Question", 2.7f);
       
    }
    /// <summary>
    /// Passes the fix flag on to a MoveModelToCamera on the parent when one exists.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveCamera)
        {
            moveCamera.SetFix(fix);
        }
    }
}
