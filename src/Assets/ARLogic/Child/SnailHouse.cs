/*
 * Runs an AR scene in stages tracked by index. Tapping the character's head at stage 1 shakes the
 * buildings tagged "lou" and plays a voice clip. When that clip ends, the snail's ring appears
 * (stage 3), and tapping the snail starts the walk. The buildings slide away while the character
 * moves left; past x -4 the walk stops, the UI screen gets ReGame(true) and index returns to 1. A
 * "Plane" two levels up, when present, plays a video first, and ResetAll restores positions, rings
 * and objects.
 */
using DG.Tweening;
using UnityEngine;
public class SnailHouse : ARLogicBase {
	public AudioClip[] clips;
	GameObject[] bgGrounds;
	Vector3[] louScale;
	public GameObject trees;
	Animator anim;
	public GameObject star;
	public GameObject[] rings;
	GameObject cloudy;
	int index = 1;
	bool canWalk=false;
	Vector3 prePos;
	Vector3[] housePos;
	PlayMovie plane;
	GameObject screen;
	GetMovieData MovieData=new GetMovieData ();
    Transform PlanePosition;
	void Awake()
	{
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		anim=transform.Find("color mesh/ar02_talk_01").GetComponent<Animator>();
		// Found by tag in Awake; Start caches their positions and scales so the shake and slide
		// can be undone.
		bgGrounds = GameObject.FindGameObjectsWithTag ("lou");
		cloudy=transform.Find("color mesh/yun_01").gameObject;

		screen=GameObject.Find ("UIScreen(Clone)");

		PlanePosition=transform.parent.parent.Find ("PlanePosition");
	}
	// Use this for initialization
	void Start () {
		
		if (transform.parent.parent.Find ("Plane")) {
			hasMovie = true;
			plane = transform.parent.parent.Find ("Plane").GetComponent<PlayMovie> ();
			MovieData.GetData (GetMovieData.Jsoncontent, "BS0202MK2017WXXD.mp4", "testsnailhouse", out moviePosition, out duration);

			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay ();
		} else {
			///播放背景音乐
			script.PlayAudioClip (clips[3],1,true);
		}

		housePos=new Vector3[bgGrounds.Length];
		for (int i = 0; i < bgGrounds.Length; i++) {
			housePos[i]=bgGrounds[i].transform.localPosition;
		}
		louScale=new Vector3[bgGrounds.Length];
		for (int i = 0; i < bgGrounds.Length; i++) {
			louScale[i]=bgGrounds[i].transform.localScale;
		}
		star.SetActive (false);
		prePos=anim.gameObject.transform.localPosition;
		anim.Play ("talk");
		trees.SetActive (false);
		rings [0].SetActive (true);
		rings [1].SetActive (false);
	}


	// Update is called once per frame
	void Update () {
		if (hasMovie && !isLose) {
			plane.transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
			plane.transform.localPosition=new Vector3(0.1f,0.1f,0);
		}
		else if (hasMovie && isLose) {
			plane.transform.rotation = PlanePosition.rotation;
			plane.transform.localPosition = PlanePosition.localPosition;
		}
		if (hasMovie && plane.isFinish) {
			plane.isFinish = false;
			script.PlayAudioClip (clips[3],1,true);
		}
		if (Input.GetMouseButtonDown (0)) {
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast (ray, out hitInfo)) {
				if (hitInfo.collider.name == "juanjuanyang_head01"&&index==1) {
					rings [0].SetActive (false);
					anim.Play ("idle");
					for (int i = 0; i < bgGrounds.Length; i++) {
						// Shakes each building for 1 second with strength 0.05, 10 vibrations and
						// 90 randomness, and writes the cached scale back alongside the shake.
						bgGrounds[i].transform.DOShakeScale(1,0.05f,10,90);
						bgGrounds[i].transform.localScale=louScale[i];
					}
					script.PlayAudioClip (clips [0], 0, false);
					index = 2;
				} else if (hitInfo.collider.name == "ar02_woniu_01"&&index==3) {
					anim.Play ("walk");
					canWalk = true;
					script.PlayAudioClip (clips [1], 0, false);
					star.SetActive (true);
					trees.SetActive (true);
					cloudy.SetActive (false);

					foreach (var item in bgGrounds) {
						// Each building tweens to local x 30 over 8 seconds while the character
						// walks.
						item.transform.DOLocalMoveX (30, 8);
					}
					rings [1].SetActive (false);
					index = 4;
				}
			}
		}
		// Stage 2 waits for audio slot 0 to go quiet, that is, for clips[0] to finish, before
		// showing the snail's ring.
		if (index == 2 && !script.IsPlaying (0)) {
			rings [1].SetActive (true);
			index = 3;
		}
		if (canWalk) {
			// Moves 0.5 units per second leftward; from a start x of 0, the -4 limit would take 8
			// seconds.
			anim.gameObject.transform.localPosition += new Vector3 (-1, 0, 0) * Time.deltaTime*0.5f;
			if (anim.gameObject.transform.localPosition.x < -4) {
				script.PlayAudioClip (clips [2], 0, false);
				script.Stop (1);
				canWalk = false;
				anim.Play ("idle");
				// Returning to 1 lets the head tap start the sequence again without a reset.
				index = 1;
				if(screen)
					screen.gameObject.SendMessage("ReGame",true);
			}

		}

	}
	/// <summary>
	/// 当前ARObj是否固定
	/// </summary>
	/// <param name="fix">If set to <c>true</c> fix.</param>
	public override void SetObjFix (bool fix)
	{
		base.SetObjFix (fix);
		MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera> ();
		if (move) {
			move.SetFix (fix);
		}
	}
	/// <summary>
	/// 重置ARAll
	/// </summary>
	public override void ResetAll ()
	{
		if(screen)
			screen.SendMessage("ReGame",false);
		if (hasMovie) {
			plane.StartPlay ();
			plane.SetAllLayer (transform.parent.GetChild (0).GetChild (0), "Hide");

			plane.isFinish = false;
		} else {
			script.PlayAudioClip (clips[3],1,true);
		}
		Camera.main.clearFlags = CameraClearFlags.SolidColor;
		star.SetActive (false);
		trees.SetActive (false);
		cloudy.SetActive (true);
		rings [0].SetActive (true);
		rings [1].SetActive (false);
		index = 1;
		canWalk = false;
		for (int i = 0; i < bgGrounds.Length; i++) {
			// Restores the building positions cached in Start, undoing the slide to x 30.
			bgGrounds[i].transform.localPosition=housePos[i];
		}
		anim.gameObject.transform.localPosition = prePos;
		anim.Play ("talk");
	}
	void OnComplete()
	{
		
	}
}
