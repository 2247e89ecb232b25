/*
 * Runs one timed AR story scene: the root grows into view, Effect flies to a marker, and
 * TheGreatWall pops up while ShaPi turns. Then the question clip plays and a recording window
 * opens, driven by Invoke timers. EndRecord comes from its 60 s timer or from Skill; it plays the
 * reply and sets isSpeaking. Update waits until IsPlaying(0) is false and shows Ring, and a tap on
 * shaxiaopi_01 then runs the chained ShowAnimation1-3 coroutines that end in EndGame. canClick,
 * isSpeaking and index decide what a tap does, and ResetAll restores them with the objects and
 * replays the drawing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class AR02_12GrandFatherCrutch : ARLogicBase 
{
	public GameObject Ring;    //点击圈圈
	public AudioClip[] clips;   //音频数组
	public GameObject TheGreatWall;  //长城
	public GameObject huaTong;  //录音按钮
	public GameObject huabi, huaBan; //画画笔，画板

	private GameObject[] papers = new GameObject[4]; //纸张运动
	

	private bool canClick = false; //是否能被点击
	private bool isSpeaking = false;  //是否正在播放音频

    private Animator shapiModel;
	private GameObject pic;
	
   
	/// <summary>
	/// Tap stage: 0 at start, 1 after the first tap during recording, 2 once Update sees the reply
	/// clip end, and 3 after the story tap. Since the branches set index to 3 or 1, one tap never
	/// passes both tests.
	/// </summary>
	private int index = 0; //判断标志位

	private Animation ShaPi; //沙琪玛对象
	
    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    private GameObject Effect;
    private Vector3 effectPrePos;
    private GameObject EffectPos;  //飞机初始位置

	
	void Awake()
	{
	    // script comes from ARLogicBase. Background clip 8 is started with 1 and true, while every
	    // story clip uses 0 and false, the same 0 that Update passes to IsPlaying. clips needs at
	    // least 10 entries, as NoVoice reads index 9.
	    script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		script.PlayAudioClip (clips [8], 1,true);  //播放背景音
		shapiModel = transform.Find("fk02_12_shapi01").GetComponent<Animator>();
        pic = transform.Find("pic").gameObject;
        papers[0] = shapiModel.transform.Find("fk02_12_zhi01").gameObject;
        papers[1] = shapiModel.transform.Find("fk02_12_zhi02").gameObject;
        papers[2] = shapiModel.transform.Find("fk02_12_zhibei").gameObject;
        papers[3] = shapiModel.transform.Find("fk02_12_zhichuan").gameObject;
        ShaPi = transform.Find("fk02_01").GetComponent<Animation>();

        Effect = ShaPi.transform.Find("effect").gameObject;
        effectPrePos = Effect.transform.localPosition;
        EffectPos = GameObject.Find("effectPos");

        FixedPostion = this.transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }
	
	// Use this for initialization
	void Start () 
	{
		huaTong.SetActive (false);
		canClick = false;
		Ring.SetActive(false);
        shapiModel.gameObject.SetActive(false);
		pic.SetActive (false);
        Effect.SetActive(false);
        TheGreatWall.SetActive(false);

		huabi.SetActive (true);
		huaBan.SetActive (true);
		for (int i =0;i<papers.Length;i++)
		{
			papers[i].SetActive(false);
		}
		
        // Starts at a tenth of its height and 0.1 below rest; both 1 s OutBack tweens bring it to
        // y 0 and scale 1, overshooting slightly before settling.
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        ShaPi.Play("fk02_huahua");
        Invoke("Drawing", 3);
    }

    private void Drawing()
    {
        Effect.SetActive(true);
        // Effect reaches the marker after 3 s. Only then is the wall grown along Z from 0 to 1 and
        // ShaPi turned to y 180 over 3 s, so Question runs about 6 s after Drawing starts.
        Effect.transform.DOMove(EffectPos.transform.position, 3).OnComplete(() =>   //召唤飞机
        {
            TheGreatWall.SetActive(true);
            Effect.SetActive(false);
            TheGreatWall.transform.localScale = new Vector3(1, 1, 0);
            TheGreatWall.transform.DOScaleZ(1, 1).SetEase(Ease.OutBack);
            ShaPi.transform.DORotate(new Vector3(0, 180, 0), 3).OnComplete(() =>
            {
                TheGreatWall.SetActive(false);
                Question();
            });        
        });
    }
   
	private void Question() //回答问题
	{
		huaTong.SetActive (true);
        huabi.SetActive(false);
        huaBan.SetActive(false);
        ShaPi.Play("fk02_talk");
        script.PlayAudioClip (clips [0],0,false);
		
		Invoke ("StartRecord",12);	
	}
	
	private void StartRecord() //开始录音
	{
		canClick = true;
        ShaPi.Play("fk02_give");
        ShaPi.PlayQueued("xunhuan");
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ProgressBar",true);
		}

		// From here NoVoice fires at 30 s, TimeDown at 54 s and EndRecord at 60 s; an earlier
		// EndRecord through Skill cancels the ones still pending.
		Invoke ("NoVoice", 30);
		Invoke ("EndRecord",60);
		Invoke ("TimeDown", 54);
	}

	private void EndRecord()//停止录音
	{
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", false);
			obj.SendMessage("ProgressBar", false);
		}
		
		canClick = false;
		isSpeaking = true;
		ShaPi.Play("fk02_talk");
		script.PlayAudioClip (clips [1],0,false);
		
		// A parameterless CancelInvoke clears every pending Invoke on this component, so a later
		// NoVoice or TimeDown cannot play after the reply.
		CancelInvoke ();
	}


    public void NoVoice()
    {
		script.PlayAudioClip(clips[9],0,false);
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", true);
		}
    }

    private void TimeDown()
	{
		script.PlayAudioClip (clips [7],0,false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isSpeaking) 
		{
			// Once the reply has finished, Ring appears, taps are accepted and index moves to 2,
			// which enables the story branch below.
			if(!script.IsPlaying(0))
			{
			    Ring.SetActive(true);
				isSpeaking = false;
				canClick = true;
				index = 2;
			}
		}
		
		// A tap is a mouse press or the first touch ending. Only a ray hit on an object named
		// shaxiaopi_01 is handled, and only while canClick is true.
		if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name == "shaxiaopi_01")
				{
					if (canClick) 
					{
						if(index == 2) //沙琪玛悄悄话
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
	
    /// <summary>
    /// From the tap, ShowAnimation1 takes 5 s, ShowAnimation2 8 s and ShowAnimation3 6.5 s, and
    /// EndGame is invoked 1 s later, about 20.5 s in total. The papers are shown in the order 0, 3,
    /// then 1, 2.
    /// </summary>
    private IEnumerator ShowAnimation1() //沙琪玛悄悄话
    {
        yield return new WaitForSeconds(1);
		script.PlayAudioClip (clips [3], 0, false);
		yield return new WaitForSeconds(3);
        ShaPi.gameObject.SetActive(false);
        shapiModel.gameObject.SetActive(true);
        shapiModel.SetBool("ToPlay1", true);
		papers[0].SetActive(true);
		yield return new WaitForSeconds(1);
		papers [0].SetActive (false);
		papers [3].SetActive (true);
		StartCoroutine ("ShowAnimation2");
	}

	private IEnumerator ShowAnimation2()
	{
        yield return new WaitForSeconds(4);
        papers[3].SetActive(false);
        script.PlayAudioClip (clips [4], 0, false);
		pic.SetActive (true);
		yield return new WaitForSeconds(4);
		StartCoroutine ("ShowAnimation3");
	}

	private IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds(1);
		script.PlayAudioClip (clips [5], 0, false);
        pic.SetActive(false);
        papers [1].SetActive (true);
        shapiModel.SetBool("ToPlay1", false);
        shapiModel.SetBool("ToPlay2", true);
        yield return new WaitForSeconds(1.5f);
        papers [1].SetActive (false);
		papers [2].SetActive (true);
		yield return new WaitForSeconds(4);
		Invoke ("EndGame", 1);
	}

	void EndGame()
	{
		CancelInvoke ();

        StopAllCoroutines();

        script.PlayAudioClip(clips[6], 0, false);
        shapiModel.SetBool("ToPlay2", false);
        shapiModel.StopPlayback();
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

    public override void ResetAll()
    {
        // DOKill stops the Effect and ShaPi tweens without completing them. Their OnComplete
        // callbacks do not run, so an interrupted Drawing chain cannot call Question after the
        // reset.
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        Effect.transform.DOKill();
        ShaPi.transform.DOKill();
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        papers[0].SetActive(false);
        papers[1].SetActive(false);
        papers[2].SetActive(false);
        papers[3].SetActive(false);
        pic.SetActive(false);
        shapiModel.gameObject.SetActive(false);
        ShaPi.gameObject.SetActive(true);
        canClick = false;
        huaTong.SetActive(false);
        Effect.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);
        ShaPi.transform.localPosition = Vector3.zero;
        ShaPi.transform.eulerAngles = new Vector3(0, -60, 0);
        index = 0;
        Effect.transform.localPosition = effectPrePos;
        TheGreatWall.SetActive(false);
        ShaPi.Play("fk02_huahua");
        Invoke("Drawing", 3);
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fix flag on to a MoveModelToCamera on the parent when one exists; otherwise
        // only the base handling runs.
        MoveModelToCamera moveCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveCamera)
        {
            moveCamera.SetFix(fix);
        }
    }
}
