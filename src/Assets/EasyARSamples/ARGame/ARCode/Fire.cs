/*
 * Runs a fire-fighting scene as an index state machine: a tap on the building starts the fire and
 * drives the truck in, a tap on the truck arms it, and a tap on the button sprays water and
 * shrinks the fire and smoke particles. After 6.5 s the fire is put out fully, and once channel 0
 * narration ends the UI screen is told the round is over. Particle sizes change through
 * size-over-lifetime modules cached in Awake, which ResetAll restores along with the truck
 * position and the rings.
 */
using UnityEngine;

public class Fire : ARLogicBase
{
	public AudioClip[] clips;

	public GameObject[] rings;

	public GameObject fire;
	public GameObject Water;

	Animator carAnim;
	Animator shapiAnim;

	private bool carCanMove = false;

	Vector3 preCarPos;

	/// <summary>
	/// Module handles cached once; setting their size later changes the particle systems directly.
	/// </summary>
	ParticleSystem.SizeOverLifetimeModule firesize;

	ParticleSystem.SizeOverLifetimeModule smokeSize;

	private int index = 1;
	private float waitTimer = 0f;
	
	private GetMovieData MovieData = new GetMovieData();

	PlayMovie plane;

	GameObject screen;

	Transform PlanePosition;


	void Awake()
	{
		script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		carAnim = transform.Find("color mesh/ar10_xiaofangche").GetComponent<Animator>();
		shapiAnim = transform.Find("mesh/ar10_shapi").GetComponent<Animator>();
		firesize = fire.GetComponent<ParticleSystem>().sizeOverLifetime;
		smokeSize = fire.transform.Find("Smoke PS").GetComponent<ParticleSystem>().sizeOverLifetime;
		screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find("PlanePosition");
	}

	// Use this for initialization
	void Start ()
	{
		fire.SetActive(false);
		Water.SetActive(false);
		// The truck's start position, which ResetAll needs because the drive in Update moves it.
		preCarPos = carAnim.transform.localPosition;

		if(transform.parent.Find("Plane"))
		{
			hasMovie = true;
			plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
			
			MovieData.GetData(GetMovieData.Jsoncontent, "BS0209MK2017JKGL.mp4","zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay();
		}
		else
		{
			script.PlayAudioClip(clips[5],1,true);
			shapiAnim.Play("idle");
			carAnim.Play("idle");
		}
		
		foreach(GameObject g in rings)
		{
			g.SetActive(false);
		}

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
			plane.isFinish = false;
			script.PlayAudioClip(clips[5],1,true);
		}

		
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray,out hit))
			{
				// Each tap branch also checks index, so taps out of order are ignored.
				if(hit.collider.name == "loufang" && index == 1)
				{
					rings[0].SetActive(false);
					fire.SetActive(true);
					carCanMove = true;
					script.PlayAudioClip(clips[0],0,false);
					shapiAnim.Play("talk");
					index = 2;
				}
				
				// Moving to index 3 also ends the truck drive, whose block runs only at index 2.
				if(hit.collider.name == "che" && index == 2)
				{
					carAnim.SetBool("isPutOut",true);
					carCanMove = true;
					rings[1].SetActive(false);
					rings[2].SetActive(true);
					script.PlayAudioClip(clips[1],0,false);
					index = 3;
				}
				
				if(hit.collider.name == "anniu" && index == 3)
				{
					carAnim.SetBool("isPutOut",false);
					
					rings[2].SetActive(false);
					
					carAnim.Play("miehuo");
					
					Water.SetActive(true);
					
					// Two-constant curve: fire particles now reach at most 0.5 instead of 1, smoke
					// at most 0.4.
					firesize.size = new ParticleSystem.MinMaxCurve(0f,0.5f);
					
					smokeSize.size = new ParticleSystem.MinMaxCurve(0f,0.4f);
					
					script.PlayAudioClip(clips[2],0,false);
					
					index = 4;
				}
			}
		}
		
		if(carCanMove && index == 2)
		{
			// Moves 1 world unit per second against the root's right axis until local x drops
			// below 1.7; from x 3.2 that takes about 1.5 s.
			carAnim.transform.position -= transform.right * Time.deltaTime;
			
			carAnim.Play("move");
			
			if(carAnim.transform.localPosition.x < 1.7f)
			{
				carCanMove = false;
				carAnim.Play("idle");
				
				rings[1].SetActive(true);
			}
		}
		
		// Counts 6.5 s after the water starts before the fire size drops to 0 and the smoke to
		// 0.2.
		if(index == 4)
		{
			waitTimer += Time.deltaTime;

			if(waitTimer > 6.5f)
			{
				firesize.size = new ParticleSystem.MinMaxCurve(0f,0f);
				smokeSize.size = new ParticleSystem.MinMaxCurve(0f,0.2f);
				shapiAnim.Play("applause");
				waitTimer = 0f;
				index = 5;
			}
		}

		if(index == 5)
		{
			if(!script.IsPlaying(0))
			{
				// 0 matches no branch, so this ending runs once until ResetAll sets index back to
				// 1.
				index = 0;
				script.PlayAudioClip(clips[4],0,false);
				script.Stop(1);
				if(screen)
				{
					screen.SendMessage("ReGame",true);
				}
			}
		}
	}
	
	public override void ResetAll()
	{
		if(screen)
		{
			screen.SendMessage("ReGame",false);
		}
		if(hasMovie)
		{
			plane.gameObject.SetActive(true);
			plane.SetAllLayer(transform.parent.GetChild(0),"Hide");
			plane.StartPlay();
		}
		else
		{
			script.PlayAudioClip(clips[5],1,true);
			shapiAnim.Play("idle");
			carAnim.Play("idle");
		}
		
		index = 1;
		waitTimer = 0f;
		carCanMove = false;
		carAnim.SetBool("isPutOut",false);
		
		foreach(GameObject g in rings)
		{
			g.SetActive(false);
		}
		
		rings[0].SetActive(true);
		
		carAnim.transform.localPosition = preCarPos;
		
		// Back to full size (0 to 1), undoing both shrink steps.
		firesize.size = new ParticleSystem.MinMaxCurve(0f,1f);

		smokeSize.size = new ParticleSystem.MinMaxCurve(0f,1f);
		
		fire.SetActive(false);
		Water.SetActive(false);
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
