/*
 * Runs a dog-walking scene as an index state machine with timed helpers. Tapping the dog makes the
 * character run to a set local x and fall, and after 3 s a ring marks the next tap. That tap plays
 * a spraying animation, swaps a gas object for a stone after 1.5 s and starts a slow walk, and
 * once channel 0 narration ends the arrows and the cup ring appear. Tapping the cup turns on
 * dragging on a ControllerCup; when it reports isFinish the cup returns and PlayAgain ends the
 * round 3 s later. ResetAll cancels pending Invoke calls and restores everything, including a
 * static counter on ControllerCup.
 */
using UnityEngine;

public class Pat : ARLogicBase
{
	public AudioClip[] clips;

	public GameObject[] gases;
	
	public GameObject[] Arrows;

	public GameObject[] stones;

	public GameObject[] rings;
	
	Animator anim;
	
	/// <summary>
	/// Its windMain is 0 while the movie plays and 0.5 once there is no movie or it has finished.
	/// </summary>
	WindZone wind;

	ControllerCup cup;

	Vector3 PreCupPos;

	private int index = 1;
	
	private bool canRun = false;

	private bool canWalk = false;

	private GetMovieData MovieData = new GetMovieData();

	PlayMovie plane;

	/// <summary>
	/// A world position, restored through transform.position in ResetAll, while the cup is restored
	/// by its local position.
	/// </summary>
	Vector3 prePos;

	GameObject screen;

	Transform PlanePosition;

	void Awake()
	{
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		
		anim = transform.Find("color mesh/zhuxiaopang&gou_01").GetComponent<Animator>();
		
		cup = transform.Find("mesh/ar05_penhu_01").GetComponent<ControllerCup>();

		PreCupPos = cup.transform.localPosition;

		prePos = anim.transform.position;

		wind = GetComponent<WindZone>();
		screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find("PlanePosition");
	}

	// Use this for initialization
	void Start ()
	{
		foreach(GameObject g in Arrows)
		{
			g.SetActive(false);
		}
		
		wind.windMain = 0f;

		if(transform.parent.Find("Plane"))
		{
			hasMovie = true;
			plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
			
			MovieData.GetData(GetMovieData.Jsoncontent, "BS0205MK2017GDOD.mp4","zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay();
		}
		else
		{
			print("没有视频");
			script.PlayAudioClip(clips[6],1,true);
			wind.windMain = 0.5f;
		}
		
		foreach(GameObject g in stones)
		{
			g.SetActive(false);
		}
		
		foreach(GameObject g in gases)
		{
			g.SetActive(true);
		}
		
		foreach(GameObject g in rings)
		{
			g.SetActive(false);
		}
		
		index = 1;
		
		canRun = false;
		
		rings[0].SetActive(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(hasMovie && !isLose)
		{
			plane.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,0f));
			plane.transform.localPosition = new Vector3(0.1f,0.1f,0f);
		}
		else if(hasMovie && isLose)
		{
			plane.transform.rotation = PlanePosition.rotation;
			plane.transform.localPosition = PlanePosition.localPosition;
		}

		if(hasMovie && plane.isFinish)
		{
			wind.windMain = 0.5f;
			plane.isFinish = false;
			script.PlayAudioClip(clips[6],1,true);
		}

		// Slow walk at 0.2 units per second along local x, switched on by the second tap and off
		// in PlayAgain or ResetAll.
		if(canWalk)
		anim.transform.localPosition += new Vector3(1f,0f,0f) * Time.deltaTime * 0.2f;

		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray,out hit))
			{
				if(hit.collider.name == "ar05_gou_01" && index == 1)
				{
					anim.Play("run");
					canRun = true;
					script.PlayAudioClip(clips[0],0,false);
					rings[0].SetActive(false);
					index = 2;
				}
				
				if(hit.collider.name == "zhuxiaopang_01" && index == 2)
				{
					rings[1].SetActive(false);
					anim.Play("pen");
					script.PlayAudioClip(clips[2],0,false);
					// index stays 2 here and moves on only in the check below, once this narration
					// ends and canWalk is set.
					Invoke("ChangeStone",1.5f);
					canWalk = true;
				}
				
				if(hit.collider.name == "ar05_penhu_01" && index == 3)
				{
					cup.canDrag = true;
					cup.dragcup = true;
				}
			}
		}
		
		if(index == 2)
		{
			if(script.IsPlaying(0) == false && canWalk)
			{
				rings[2].SetActive(true);
				
				foreach(GameObject g in Arrows)
				{
					g.SetActive(true);
				}
				
				index = 3;
			}
		}
		
		if(canRun)
		{
			anim.transform.localPosition += new Vector3(1f,0f,0f) * Time.deltaTime * 0.7f;
			// At 0.7 units per second, from local x 0.3 the threshold is reached in about 1 s;
			// clearing canRun makes the fall and its clip run once.
			if(anim.transform.localPosition.x >= 1)
			{
				canRun  = false;
				anim.Play("fall down");
				
				script.PlayAudioClip(clips[1],0,false);

				Invoke("DelayRing",3f);
			}
		}
		
		if(cup && cup.isFinish && index == 3)
		{
			// Setting index to 1 stops this check from repeating while the 3 s delay before
			// PlayAgain runs.
			index = 1;
			
			rings[2].SetActive(false);
			
			cup.isFinish = false;

			cup.transform.localPosition = PreCupPos;

			Invoke("PlayAgain",3);
		}
	}
	
	void ChangeStone()
	{
		stones[0].SetActive(true);
		gases[0].SetActive(false);
	}
	
	void DelayRing()
	{
		rings[1].SetActive(true);
	}
	
	void PlayAgain()
	{
		canWalk = false;
		
		anim.Play("Idle");
		script.Stop(1);
		if(screen)
		{
			screen.gameObject.SendMessage("ReGame",true);
		}
		script.PlayAudioClip(clips[5],0,false);
	}
	
	public override void ResetAll()
	{
		// Cancels ChangeStone, DelayRing and PlayAgain calls still pending, so none of them fires
		// into the new round.
		CancelInvoke();
		canWalk = false;
		anim.transform.position = prePos;
		
		wind.windMain = 0.5f;
		if(screen)
		{
			screen.gameObject.SendMessage("ReGame",false);
		}
		if(hasMovie)
		{
			plane.StartPlay();
			plane.SetAllLayer(transform.parent.GetChild(0),"Hide");
			plane.isFinish = false;
		}
		else
		{
			print("没有视频~~~");
			script.PlayAudioClip(clips[6],1,true);
			wind.windMain = 0.5f;
		}
		
		foreach(GameObject g in stones)
		{
			g.SetActive(false);
		}
		
		foreach(GameObject g in gases)
		{
			g.SetActive(true);
		}
		
		foreach(GameObject g in rings)
		{
			g.SetActive(false);
		}
		
		rings[0].SetActive(true);
		
		index = 1;
		
		canRun = false;
		
		foreach(GameObject g in Arrows)
		{
			// Each arrow's parent is expected to carry a BoxCollider; it is enabled again before
			// the arrow is hidden.
			g.transform.parent.GetComponent<BoxCollider>().enabled = true;
			g.SetActive(false);
		}

		cup.canDrag = false;
		cup.dragcup = false;
		// A static field, shared by all ControllerCup instances, so it is zeroed here as part of
		// the round reset.
		ControllerCup.dogShitIndex = 0;
		if(cup)
		cup.transform.localPosition = PreCupPos;
	}
	
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		
		MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
		if(move)
		{
			move.SetFix(fix);
		}
	}
}
