/*
 * Drives a four-season dressing scene in which taps on season colliders swap the active player
 * model, move season props between the "Hide" and "AR" layers, toggle the snow, rain and fire
 * effects, and retint or replace the ground material. A counter starts at 1 and grows by one on
 * each season tap. At 5 a closing clip plays, and once that clip ends and four seconds pass the UI
 * screen is told the round is over. With a "Plane" sibling present, an intro movie plays first and
 * narration waits for it, and ResetAll restores all of this state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DressCloth : ARLogicBase
{	
	
	/// <summary>
	/// Read by fixed index, so at least seven clips are needed: 6 plays on channel 1 next to the
	/// intro clip 0, 2 to 4 follow season taps, 1 closes the round and 5 plays after it.
	/// </summary>
	public AudioClip[] clips;
	
	public GameObject[] Players;
	public GameObject[] Seasons;

	public GameObject Snow;
	public GameObject Rain;
	public GameObject fire;

	public MeshRenderer Plane;
	public Material[] planeMat;

	/// <summary>
	/// Read in fixed groups of four per season (0–3, 4–7, 8–11, 12–15), so at least 16 colliders
	/// are expected; ResetAll re-enables exactly the first 16.
	/// </summary>
	public SphereCollider[] Button;

	/// <summary>
	/// Progress counter: 1 at start, +1 per season tap, 5 triggers the closing clip, 6 waits for it
	/// to end, 7 means finished until ResetAll.
	/// </summary>
	private int index = 1;
	private GetMovieData MovieData = new GetMovieData();

	PlayMovie plane;
	GameObject screen;
	Transform PlanePosition;

	/// <summary>
	/// Scene objects are found by name; screen can be null when no UI screen clone exists, so every
	/// later use of it is guarded.
	/// </summary>
	void Awake()
	{
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager>();
		screen = GameObject.Find("UIScreen(Clone)");
		PlanePosition = transform.parent.Find("PlanePosition");
	}

	// Use this for initialization
	void Start () {
		index = 1;
		foreach(SphereCollider s in Button)
		{
			s.gameObject.SetActive(true);
		}
		
		foreach(GameObject g  in Players)
		{
			g.SetActive(false);
		}
		
		Players[0].SetActive(true);
		
		foreach(GameObject g in Seasons)
		{	
			SetAllLayer(g.transform,"Hide");
		}
		
		Snow.SetActive(false);
		Rain.SetActive(false);
		fire.SetActive(false);
		
		// The color is set on the material asset itself, so a tint left by the summer branch would
		// otherwise carry over into the next round.
		planeMat[0].color = new Color(1f,1f,1f,1f);
		Plane.material = planeMat[0];
		
		// A sibling named Plane means the movie plays first, and the narration waits for
		// plane.isFinish in Update.
		if(transform.parent.Find("Plane"))
		{
			hasMovie = true;
			plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

			MovieData.GetData(GetMovieData.Jsoncontent, "BS0211MK2017NMNY.mp4","zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay();
		}
		else
		{
			script.PlayAudioClip(clips[6],1,true);
			print("没有视频");
			script.PlayAudioClip(clips[0],0,false);
		}
	}

	private float timer = 0f;

	// Update is called once per frame
	void Update ()
	{
		// While tracked, the movie plane is pinned to a fixed local offset; once tracking is lost
		// it copies the PlanePosition marker instead.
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

		// Clearing isFinish makes this hand-off run once per movie end, hiding the seasons and
		// starting the channel 1 clip and the intro narration.
		if(hasMovie && plane.isFinish)
		{
			plane.isFinish = false;
			foreach(GameObject g in Seasons)
			{	
				SetAllLayer(g.transform,"Hide");
			}
			script.PlayAudioClip(clips[6],1,true);
			script.PlayAudioClip(clips[0],0,false);
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;
			// Each season branch first clears every player, season layer and weather effect, then
			// enables only its own, so the season shown before is fully replaced.
			if(Physics.Raycast(ray,out hit))
			{
				if(hit.collider.name == "spring")
				{
					index++;
					script.PlayAudioClip(clips[2],0,false);
					
					foreach(GameObject g in Players)
					{
						g.SetActive(false);
					}
					
					Players[0].SetActive(true);
					
					foreach(GameObject g in Seasons)
					{	
						SetAllLayer(g.transform,"Hide");
					}
					
					Snow.SetActive(false);
					fire.SetActive(false);
					Rain.SetActive(true);
					
					SetAllLayer(Seasons[0].transform,"AR");
					
					planeMat[0].color = new Color(1f,1f,1f,1f);
					Plane.material = planeMat[0];
					
					// Hides this season's group of four colliders; the counter reaches 5 only
					// after four season taps have been counted.
					for(int i = 0; i < 4; i ++)
					{
						Button[i].gameObject.SetActive(false);
					}
				}
				
				if(hit.collider.name == "summer")
				{
					index++;
					script.PlayAudioClip(clips[3],0,false);
					
					foreach(GameObject g in Players)
					{
						g.SetActive(false);
					}
					
					Players[1].SetActive(true);
					
					foreach(GameObject g in Seasons)
					{	
						SetAllLayer(g.transform,"Hide");
					}
					
					Snow.SetActive(false);
					Rain.SetActive(false);
					fire.SetActive(true);
					
					SetAllLayer(Seasons[1].transform,"AR");
					SetAllLayer(Seasons[2].transform,"AR");
					
					// Green tint: 145/255 ≈ 0.57, 248/255 ≈ 0.97, 113/255 ≈ 0.44.
					planeMat[0].color = new Color(145f/255f,248f/255f,113f/255f,1f);
					Plane.material = planeMat[0];
					
					for(int i = 4; i < 8; i ++)
					{
						Button[i].gameObject.SetActive(false);
					}
					
				}
				
				if(hit.collider.name == "autumn")
				{
					index++;
					script.PlayAudioClip(clips[4],0,false);
					
					foreach(GameObject g in Players)
					{
						g.SetActive(false);
					}
					
					Players[2].SetActive(true);
					
					foreach(GameObject g in Seasons)
					{	
						SetAllLayer(g.transform,"Hide");
					}
					
					Snow.SetActive(false);
					fire.SetActive(false);
					Rain.SetActive(false);
					
					SetAllLayer(Seasons[3].transform,"AR");
					
					// Autumn and winter swap in another material rather than tinting planeMat[0].
					Plane.material = planeMat[1];
					
					for(int i = 8; i < 12; i ++)
					{
						Button[i].gameObject.SetActive(false);
					}
				}
				
				if(hit.collider.name == "winter")
				{
					index++;
					script.PlayAudioClip(clips[4],0,false);
					
					foreach(GameObject g in Players)
					{
						g.SetActive(false);
					}
					
					Players[3].SetActive(true);
					
					foreach(GameObject g in Seasons)
					{	
						SetAllLayer(g.transform,"Hide");
					}
					
					Snow.SetActive(true);
					fire.SetActive(false);
					Rain.SetActive(false);
					
					SetAllLayer(Seasons[4].transform,"AR");
					SetAllLayer(Seasons[5].transform,"AR");
					
					Plane.material = planeMat[2];
					
					for(int i = 12; i < 16; i ++)
					{
						Button[i].gameObject.SetActive(false);
					}
				}
			}
		}
		
		// Runs once, because moving to 6 keeps the closing clip from restarting on the next frame.
		if(index == 5)
		{
			script.PlayAudioClip(clips[1],0,false);
			index = 6;
		}
		
		if(index == 6)
		{
			timer += Time.deltaTime;
			// Both must hold: channel 0 is silent and more than 4 s have built up since index
			// became 6; at 60 fps that is about 240 frames.
			if(!script.IsPlaying(0) && timer > 4f)
			{
				timer = 0;
				if(screen)
				{
					screen.SendMessage("ReGame",true);
				}
				script.PlayAudioClip(clips[5],0,false);
				script.Stop(1);
				// 7 matches no branch, so the scene stays idle until ResetAll sets index back to
				// 1.
				index = 7;
			}
		}
	}
	
	/// <summary>
	/// Recurses depth-first, setting every descendant's layer before the node's own, so a whole
	/// prop subtree switches together.
	/// </summary>
	public void SetAllLayer(Transform trans,string layer)
	{
		for(int i = 0; i < trans.childCount; i ++)
		{
			SetAllLayer(trans.GetChild(i),layer);
		}
		
		trans.gameObject.layer = LayerMask.NameToLayer(layer);
	}
	
	/// <summary>
	/// Tells the screen a new round is live, replays the movie or the narration, then puts the
	/// counter, timer, colliders, material, players, season layers and weather back to their Start
	/// values.
	/// </summary>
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
			script.PlayAudioClip(clips[6],1,true);
			script.PlayAudioClip(clips[0],0,false);
		}
		
		index = 1;
		timer = 0f;
		
		for(int i = 0; i < 16; i ++)
		{
			Button[i].gameObject.SetActive(true);
		}
		
		planeMat[0].color = new Color(1f,1f,1f,1f);
		Plane.material = planeMat[0];
		
		foreach(GameObject g  in Players)
		{
			g.SetActive(false);
		}
		
		Players[0].SetActive(true);
		
		foreach(GameObject g in Seasons)
		{	
			SetAllLayer(g.transform,"Hide");
		}
		
		Snow.SetActive(false);
		Rain.SetActive(false);
		fire.SetActive(false);
	}
	
	/// <summary>
	/// Besides the base behaviour, passes the fix flag on to a MoveModelToCamera on the parent when
	/// one is present.
	/// </summary>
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
