/*
 * Runs an elevator scene as an index state machine in which a tap on the "door" collider is acted
 * on only at index 1, 2 or 4, and a timer or the end of narration moves the index on in between.
 * Taps raise or shake the floor transforms with DOTween, switch which light flickers, play
 * character animations and narration, and the last tap lowers the floors and brings out a spring.
 * When the last narration ends, the UI screen gets ReGame true. An optional movie on a "Plane"
 * sibling plays first, and ResetAll kills running tweens and restores the starting layout.
 */
using UnityEngine;
using DG.Tweening;

public class ElevatorSecurity : ARLogicBase
{
	public AudioClip[] clips;
	
	public GameObject rings;
	public GameObject[] lights;
	private GameObject flickerLight;
	public Animator[] anim;
	public GameObject spring;
	public Transform[] floors;

	private bool flicker = false;
	private bool canWait = false;
	/// <summary>
	/// Builds up per frame while flickering and wraps at 0.5 s, which gives roughly 0.3 s lit and
	/// 0.2 s dark per cycle.
	/// </summary>
	public float flickerTimer = 0f;
	private float moveTimer = 0f;
	
	/// <summary>
	/// 1 waits for the first tap, 2 for the second, 3 for its narration, 4 for the third tap, 5 for
	/// the last narration, 6 is done.
	/// </summary>
	private int index = 1;
	private Vector3 PrePos;
	private GetMovieData MovieData = new GetMovieData();

	PlayMovie plane;
	GameObject screen;
	Transform PlanePosition;

	void Awake()
	{
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find("PlanePosition");
	}

	// Use this for initialization
	void Start ()
	{
		if(transform.parent.Find("Plane"))
		{
			hasMovie = true;
			plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

			// The movie name comes from the parent's name with "(Clone)" removed, so a parent
			// "X(Clone)" looks up "X.mp4".
			MovieData.GetData(GetMovieData.Jsoncontent, transform.parent.name.Replace("(Clone)","")+".mp4","zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay();
		}
		else
		{
			script.PlayAudioClip(clips[3],1,true);

			foreach(Animator a in anim)
			{
				a.Play("idle");
			}
		}
		
		foreach(GameObject g in lights)
		{
			g.SetActive(false);
		}

		spring.SetActive(false);
		// Saved so that ResetAll can put the scene root back where it started.
		PrePos = transform.localPosition;

		rings.SetActive(true);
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
			plane.isFinish = false;
			script.PlayAudioClip(clips[3],1,true);
		}

		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if(Physics.Raycast(ray,out hit))
			{
				if(hit.collider.name == "door")
				{
					if(index == 1)
					{
						// Floors rise to local y 0.8 over 2 s; canWait then keeps index at 1 for
						// the same 2 s before the rings return and index becomes 2.
						foreach(Transform t in floors)
						{
							t.DOLocalMoveY(0.8f,2f);
						}

						foreach(GameObject light in lights)
						{
							light.SetActive(false);
						}

						// Every light is switched off before a new one is picked, so a light left
						// lit by the previous flicker does not stay on.
						flickerLight = lights[2];

						
						flicker = true;
						canWait = true;

						rings.SetActive(false);
					}
					else if(index == 2)
					{
						rings.SetActive(false);

						foreach(GameObject light in lights)
						{
							light.SetActive(false);
						}
						
						flickerLight = lights[1];
						
						foreach(Animator a in anim)
						{
							a.Play("talk");
						}

						foreach(Transform t in floors)
						{
							t.DOShakePosition(1f,new Vector3(0f,0.2f,0f),10);
						}

						script.PlayAudioClip(clips[0],0,false);

						index = 3;
					}
					else if(index == 4)
					{
						floors[0].DOLocalMoveY(0.2f,2.7f);
						// Only the second floor's tween carries the callback, so the spring
						// appears once, after 2.7 s, squashes to 0.08 on Z and settles back to
						// 0.1.
						floors[1].DOLocalMoveY(0.2f,2.7f).OnComplete(
						delegate()
						{
							spring.SetActive(true);

							spring.transform.DOScaleZ(0.08f,0.5f).OnComplete
							(
							delegate()
							{
								spring.transform.DOScaleZ(0.1f,0.6f);
							}
							);

							foreach(Transform t in floors)
							{
								t.DOShakePosition(1f,new Vector3(0f,0.05f,0f),10);
							}
						});

						rings.SetActive(false);

						foreach(Animator a in anim)
						{
							a.Play("hug");
						}
						
						foreach(GameObject light in lights)
						{
							light.SetActive(false);
						}
						
						flickerLight = lights[0];

						script.PlayAudioClip(clips[1],0,false);

						index = 5;
					}
				}
			}
		}
		
		// The light is switched on each frame and off again once the timer passes 0.3 s; at 0.5 s
		// the timer wraps, so each cycle lasts half a second.
		if(flicker)
		{
			flickerLight.SetActive(true);

			flickerTimer += Time.deltaTime;

			if(flickerTimer > 0.3f)
			{
				flickerLight.SetActive(false);
			}
			
			if(flickerTimer > 0.5f)
			{
				flickerTimer = 0f;
			}
		}

		if(canWait)
		{
			moveTimer += Time.deltaTime;
			
			if(moveTimer > 2f)
			{
				rings.SetActive(true);
				moveTimer = 0;
				index = 2;
				canWait = false;
			}
		}
		
		// Waits for the second tap's narration on channel 0 to end before offering the third tap.
		if(index == 3 && script.IsPlaying(0) == false)
		{
			rings.SetActive(true);
			index = 4;
		}
		
		// Moving to 6, which matches no branch, makes this ending run once.
		if(index == 5 && script.IsPlaying(0) == false)
		{
			index = 6;
			
			script.PlayAudioClip(clips[2],0,false);
			
			if(screen)
			{
				screen.SendMessage("ReGame",true);
			}
			flicker = false;
		}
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
	
	/// <summary>
	/// DOKill stops the floor and spring tweens, including a pending OnComplete from the third tap,
	/// before positions and scale are reset.
	/// </summary>
	public override void ResetAll()
	{
		if(screen)
		{
			screen.SendMessage("ReGame",false);
		}
		if(hasMovie)
		{
		plane.SetAllLayer(transform.parent.GetChild(0),"Hide");
		plane.isFinish = false;
		plane.StartPlay();
		}
		else
		{
		script.PlayAudioClip(clips[3],1,true);
		}
		
		index = 1;
		flicker = false;
		canWait = false;
		flickerTimer = 0f;
		moveTimer = 0f;
		
		foreach(GameObject light in lights)
		{
			light.SetActive(false);
		}
		
		foreach(Transform t in floors)
		{
			t.DOKill();
		}
		spring.transform.DOKill();
		spring.transform.DOScaleZ(0.2f,0.5f);
		spring.SetActive(false);
		rings.SetActive(true);
		transform.localPosition = PrePos;
	}
}
