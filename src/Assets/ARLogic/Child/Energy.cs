/*
 * Runs an AR weather scene in which a bus drives slowly along x while the user taps four
 * sphere-collider buttons (thunder, rain, haze, rubbish) to trigger effects, sounds and icons. If
 * a sibling "Plane" exists, a video at the offsets GetMovieData returns plays first, and its
 * finish flag starts the thunder-and-rain stage; otherwise Start begins that stage at once. Update
 * raises index by one per button. When index reaches 6 with the bus past x 3.2, or the bus passes
 * x 3.5 on its own, the scene ends and the UI screen gets ReGame(true). ResetAll restores what
 * Start and the buttons changed so the scene can replay.
 */
using DG.Tweening;
using UnityEngine;

public class Energy : ARLogicBase {
	public AudioClip[] clips;
	public GameObject [] lights;
	public GameObject [] rings;
	public GameObject [] rubbish;
	public GameObject   waterPrefab;
	public GameObject   manurePrefab;
	public ParticleSystem Lighting;
	public GameObject [] threeAnim;
	public GameObject rubbishTarget;
	public GameObject [] gases= new GameObject[2];
	public SphereCollider [] buttons;

	/// <summary>
	/// Local positions of the rubbish objects, captured in Start so ResetAll can reparent them and
	/// put them back after the rubbish button tweens them to rubbishTarget.
	/// </summary>
	Vector3[] rubbishPos;
	Transform rubbishParent;
	Transform bus;
	Animator anim;
	PlayMovie plane;
	Vector3 carPrePos;
	float timer=0;
	/// <summary>
	/// Stage counter: 1 once the thunder intro starts, 2 after a 16-second wait, then one more per
	/// button hit. A value of 6 together with x ≥ 3.2 ends the run, and 0 leaves every stage branch
	/// idle.
	/// </summary>
	int index=0;
	/// <summary>
	/// While true, Update replays clips[1] whenever audio slot 0 is silent, so the rain sound fills
	/// the gaps between one-shot clips.
	/// </summary>
	bool canFillerPlay=false;
	/// <summary>
	/// Holds the spawned water object [0] and manure object [1] so ResetAll can destroy them;
	/// entries stay null until their button is hit.
	/// </summary>
	GameObject[] waterAndfeiliao=new GameObject[2];
	bool canMove=true;
	bool waterAppear=false;
	GameObject screen;
	GetMovieData MovieData=new GetMovieData ();
    Transform PlanePosition;
	void Awake()
	{
		bus=transform.Find ("color mesh/ar04_che");
		// Overwrites the first inspector slot with the scene's directional light, which Start dims
		// to 0.3 and the haze button raises to 1.
		lights [0] = GameObject.Find ("Directional light");
		anim=bus.GetComponent<Animator> ();

		screen=GameObject.Find ("UIScreen(Clone)");
		PlanePosition=transform.parent.Find ("PlanePosition");
	}

	// Use this for initialization
	void Start () {

		//获取音频控制类实例
		script = GameObject.Find ("ARVoice").GetComponent<VoiceManager> ();
		lights [0].GetComponent<Light> ().intensity = 0.3f;
		for (int i = 1; i < lights.Length; i++) {
			lights [i].GetComponent<Light> ().enabled = false;
		}
		rubbishPos=new Vector3[rubbish.Length];
		for (int i = 0; i < rubbish.Length; i++) {
			rubbishPos[i]=rubbish [i].transform.localPosition;
		}
		rubbishParent=rubbish[0].transform.parent;
		canFillerPlay = false;

		// Gives each gas particle system a black colour that fades from full alpha to zero over
		// each particle's lifetime; the haze button swaps in a white version and ResetAll restores
		// black.
		foreach (var item in gases) {

			//雷电的特效颜色
			Gradient gradient = new Gradient();
			gradient.SetKeys(
				new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(Color.black, 0f) },
				new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
			);
			var col = item.GetComponent<ParticleSystem>().colorOverLifetime;
			// Color and alpha keys are used.
			col.color = new ParticleSystem.MinMaxGradient(gradient);
			
		}
		// Saved before the no-movie branch moves the bus to (-3.75, 0, -1.56).
		carPrePos=bus.localPosition;
		//车
		threeAnim [1].transform.localPosition = new Vector3 (threeAnim [1].transform.localPosition.x,2.4f,threeAnim [1].transform.localPosition.z);
		//初始隐藏阳光图标
		foreach (var item in threeAnim) {
			item.SetActive (false);
		}
		anim.Play ("move");
		// With a Plane sibling the movie plays first, and Update starts the thunder stage when
		// plane.isFinish turns true; without one, the same stage starts here.
		if (transform.parent.Find ("Plane")) {
			hasMovie = true;
			plane = transform.parent.Find ("Plane").GetComponent<PlayMovie> ();
			MovieData.GetData (GetMovieData.Jsoncontent, "BS0204MK2017SXGH.mp4", "zhuxiaopang", out moviePosition, out duration);
			plane.position = moviePosition;
			plane.duration = duration;
			plane.StartPlay ();
		} else {
			index = 1;
			canMove = true;

			//车的初始位置
			bus.localPosition = new Vector3 (-3.75f, 0, -1.56f);
			//播放打雷响
			script.PlayAudioClip (clips [0], 0, false);
			Lighting.Play ();
			canFillerPlay = true;
			script.PlayAudioClip (clips [7], 1, true);
		}
		foreach (var item in buttons) {
			item.enabled = true;
		}
		foreach (var item in rings) {
			item.SetActive (true);
		}
		RenderSettings.fog =true;
		RenderSettings.fogDensity=0.01f;

	}

	// Update is called once per frame
	void Update () {
		// While tracking holds, the movie plane is pinned to a fixed local offset with no
		// rotation; when isLose is set it is snapped to the PlanePosition transform instead.
		if (hasMovie && !isLose) {
			plane.transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
			plane.transform.localPosition=new Vector3(0.1f,0.1f,0);
		}
		else if (hasMovie && isLose) {
			plane.transform.rotation = PlanePosition.rotation;
			plane.transform.localPosition = PlanePosition.localPosition;
		}
		if (hasMovie && plane.isFinish) {
			index = 1;
			script.PlayAudioClip (clips [0], 0, false);
			Lighting.Play ();
			plane.isFinish = false;
			canFillerPlay = true;
			script.PlayAudioClip (clips [7], 1, true);
		}

		if (canFillerPlay && !script.IsPlaying (0)) {
			Debug.LogError("play 打雷下雨");
			script.PlayAudioClip (clips [1], 0, false);
		}
		if (canMove) {
			// 0.1 units per second along x: from the start x of -3.75, the 3.5 limit is reached
			// after (3.5 + 3.75) / 0.1 = 72.5 seconds without any tap.
			bus.localPosition += new Vector3 (1, 0, 0) * Time.deltaTime * 0.1f;
		}
		if (index == 1) {
			timer += Time.deltaTime;
			if (timer > 16) {
				foreach (var item in rings) {
					item.SetActive (true);
				}
				timer = 0;
				index = 2;
			}
		}
		// Casts a ray from the tapped screen point and dispatches by collider name. Each button
		// disables its own collider and hides its ring, so the ray cannot hit that button again
		// until ResetAll re-enables the colliders.
		if (Input.GetMouseButtonDown (0)) {
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast (ray, out hitInfo)) {
				if (hitInfo.collider.name=="thunderButton") {
					foreach (var item in threeAnim) {
						item.SetActive (false);
					}
					// The water icon threeAnim[1] is shown again once rain has been triggered,
					// even though every icon was just hidden.
					if (waterAppear) {
						threeAnim [1].SetActive (true);
					}
					threeAnim [0].SetActive (true);
					script.PlayAudioClip (clips [2], 0, false);
					rings [0].SetActive (false);
					Lighting.Play ();
					for (int i = 1; i < lights.Length; i++) {
						lights [i].GetComponent<Light> ().enabled = true;
					}
					buttons [0].enabled = false;
					index++;
				} else if (hitInfo.collider.name=="rainButton") {
					foreach (var item in threeAnim) {
						item.SetActive (false);
					}
					threeAnim [1].SetActive (true);
					// The icon rises from the 2.4 height set in Start to 3.29 over 3 seconds,
					// matching the water object parented to the bus.
					threeAnim [1].transform.DOLocalMoveY(3.29f,3);
					waterAppear=true;
					script.PlayAudioClip (clips [3], 0, false);
					rings [1].SetActive (false);
					waterAndfeiliao[0]=GameObject.Instantiate(waterPrefab);
					waterAndfeiliao[0].transform.parent=bus;
					waterAndfeiliao [0].transform.localPosition = new Vector3 (0, 2.32f, 0);
					waterAndfeiliao[0].transform.DOLocalMoveY(3.29f,3);
					buttons [1].enabled = false;
					index++;
				} else if (hitInfo.collider.name=="hazeButton") {
					foreach (var item in threeAnim) {
						item.SetActive (false);
					}
					if (waterAppear) {
						threeAnim [1].SetActive (true);
					}
					threeAnim [2].SetActive (true);
					script.PlayAudioClip (clips [4], 0, false);
					RenderSettings.fogDensity=0;
					RenderSettings.fog =false;
					lights [0].GetComponent<Light> ().intensity = 1f;
					rings [2].SetActive (false);


					foreach (var item in gases) {

						//雷电的特效颜色
						Gradient gradient = new Gradient();
						gradient.SetKeys(
							new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 0f) },
							new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
						);
						var col = item.GetComponent<ParticleSystem>().colorOverLifetime;
						// Color and alpha keys are used.
						col.color = new ParticleSystem.MinMaxGradient(gradient);

					}


					buttons [2].enabled = false;
					index++;
				} else if (hitInfo.collider.name=="rubbishButton") {
					threeAnim [2].SetActive (false);
					script.PlayAudioClip (clips [5], 0, false);
					foreach (var item in rubbish) {
						// Reparented so that the one-second tween to local (0,0,0) gathers every
						// rubbish piece at rubbishTarget.
						item.transform.parent=rubbishTarget.transform;	
						item.transform.DOLocalMove(new Vector3(0,0,0),1);
					}
					rings [3].SetActive (false);
					waterAndfeiliao [1] = GameObject.Instantiate (manurePrefab);
					waterAndfeiliao [1].transform.parent = transform;
					// Placed 1.5 units behind the bus's current x, under this object rather than
					// the bus, so the manure stays put as the bus drives on.
					waterAndfeiliao [1].transform.localPosition = new Vector3 (bus.transform.localPosition.x - 1.5f, 0.01f, -1.52f);
					buttons [3].enabled = false;
					index++;
				}
					
			}
		}
		// && binds tighter than ||, so this reads (index == 6 and x ≥ 3.2) or (canMove and x >
		// 3.5). For example, if all four buttons are hit after the wait, index is 2 + 4 = 6 and
		// the scene ends at x 3.2.
		if (index==6&&bus.localPosition.x>=3.2f||(canMove&&bus.localPosition.x>3.5f)) {
			script.PlayAudioClip (clips [6], 0, false);
			script.Stop (1);
			canMove = false;
			canFillerPlay = false;
			anim.Play ("idle");
			// Clamps the bus to x 3.4. Setting canMove to false and index to 0 makes both halves
			// of the test false, so this block runs once per play.
			bus.localPosition = new Vector3 (3.4f, bus.localPosition.y, bus.localPosition.z);
			if(screen)
				screen.gameObject.SendMessage("ReGame",true);
			index = 0;
		}
	}
	/// <summary>
	/// 重置ARAll
	/// </summary>
	public override void ResetAll ()
	{
		if(screen)
			screen.gameObject.SendMessage("ReGame",false);
		canFillerPlay = false;
		bus.localPosition = carPrePos;
		if (hasMovie) {
			index = 0;
			plane.gameObject.SetActive (true);
			plane.SetAllLayer (transform.parent.GetChild (0), "Hide");
			plane.isFinish = false;
			plane.StartPlay ();
		} else {
			canMove = true;

			//车的初始位置
			bus.localPosition = new Vector3 (-3.75f, 0, -1.56f);
			//播放打雷响
			script.PlayAudioClip (clips [0], 0, false);
			Lighting.Play ();
			index = 1;
			script.PlayAudioClip (clips [7], 1, true);
			canFillerPlay = true;
		}

		foreach (var item in gases) {

			//雷电的特效颜色
			Gradient gradient = new Gradient();
			gradient.SetKeys(
				new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(Color.black, 0f) },
				new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
			);
			var col = item.GetComponent<ParticleSystem>().colorOverLifetime;
			// Color and alpha keys are used.
			col.color = new ParticleSystem.MinMaxGradient(gradient);

		}

		foreach (var item in buttons) {
			item.enabled = true;
		}
		RenderSettings.fog = true;
		RenderSettings.fogDensity=0.01f;

		foreach (var item in waterAndfeiliao) {
			if (item != null)
				Destroy (item);
		}
		lights [0].GetComponent<Light> ().intensity = 0.3f;
		lights [1].GetComponent<Light> ().enabled = false;

		canMove = true;
		//车
		threeAnim [1].transform.localPosition = new Vector3 (threeAnim [1].transform.localPosition.x, 2.4f, threeAnim [1].transform.localPosition.z);
		//初始隐藏阳光图标
		foreach (var item in threeAnim) {
			item.SetActive (false);
		}

		// Puts each rubbish piece back under its original parent, at the position captured in
		// Start.
		for (int i = 0; i < rubbish.Length; i++) {
			rubbish [i].transform.parent = rubbishParent;
			rubbish [i].transform.localPosition = rubbishPos [i];
		}
		waterAppear = false;
		anim.Play ("move");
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
}

public class GetMovieData
{
	public static string Jsoncontent=null;
	/// <summary>
	/// Reads the static Jsoncontent, which overwrites the fileContent argument. The text is split
	/// on ';' and each part is parsed as JSON. Under key moviename, an array is searched for the
	/// entry whose "name" equals name, and that entry's "start" and "duration" are parsed as ints.
	/// Both outputs stay -1 when Jsoncontent is null or no entry matches. The break leaves only the
	/// inner loop, so a match in a later part overwrites an earlier one.
	/// </summary>
	public void GetData(string fileContent, string moviename, string name, out int start, out int duration)
	{
		start = duration = -1;
		if (Jsoncontent!= null)
		{
			fileContent = Jsoncontent;
			Debug.Log("GetData:" + fileContent);
			string[] temp = fileContent.Split(';');
			for (int i = 0; i < temp.Length; i++)
			{
				SimpleJSON.JSONNode jsonNode = SimpleJSON.JSONNode.Parse(temp[i]);
				Debug.Log(jsonNode);
				for (int j = 0; j < jsonNode[moviename].Count; j++)
				{

					string Name = jsonNode[moviename][j]["name"];
					if (Name == name)
					{
						start = int.Parse(jsonNode[moviename][j]["start"]);
						duration = int.Parse(jsonNode[moviename][j]["duration"]);
						Debug.Log("开始位置：；"+start+"持续时常："+duration);
						break;
					}
				}
			}
		}
		else
		{
			Debug.Log("JsonContent不存在");
		}
	}
}
