/*
 * Plays a timed AR story. Start records each character's local pose, adds three AudioSources and
 * starts a chain of coroutines and DOTween tweens: the two old men turn and walk off, and the old
 * woman walks, turns and trips. Her trip shows the rings and starts a looping alert. While the
 * rings are visible, a tap on her collider drives the car in. RescuePerson then hides her and the
 * car, and WaitPlay sends ReGame(true) to "UIScreen(Clone)". ResetAll cancels every coroutine and
 * tween, restores the recorded poses and replays the sequence from the start.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class HealthAR1 : ARLogicBase {
	public GameObject oldman_05_01;
	public GameObject oldman_05_02;
	public GameObject oldwoman_05_01;
	public GameObject car_05_01;
	public GameObject rings;

	public AudioClip auiClip1;
	public AudioClip auiClip2;
	public AudioClip auiClip3;
	public AudioClip auiClip4;
	public AudioClip auiClip5;
	public AudioClip auiClip6;
	public AudioClip bgClip;
	public AudioClip againClip;
	[HideInInspector]
	public AudioSource audHealth;
	[HideInInspector]
	public AudioSource audHealth1;
	[HideInInspector]
	public AudioSource audHealth2;
	/// <summary>
	/// Used for: audHealth for narration, audHealth1 for the looping background, audHealth2 for the
	/// alert loop and the replay prompt.
	/// </summary>
	Animator aniOldman1,aniOldman2,aniOldwoman,aniCar;
	private Vector3 oldman1Position,oldman2Position,oldwomanPosition,carPosition;
	
	private Vector3 oldman1Roation,oldman2Roation,oldwomanRoation,carRoation;
	void Start () {
		GameObject uiManager = GameObject.Find ("UIManager");
		// Must run before any tween moves the characters, because ResetPosition restores exactly
		// these values.
		RecordTranform ();
		Init ();
	}
	//记录初始状态
	void RecordTranform() {
		oldman1Position = oldman_05_01.transform.localPosition;
		oldman1Roation = oldman_05_01.transform.localEulerAngles;
		
		oldman2Position = oldman_05_02.transform.localPosition;
		oldman2Roation = oldman_05_02.transform.localEulerAngles;
		
		oldwomanPosition = oldwoman_05_01.transform.localPosition;
		oldwomanRoation = oldwoman_05_01.transform.localEulerAngles;
		
		carPosition = car_05_01.transform.localPosition;
		carRoation = car_05_01.transform.localEulerAngles;
	}
	void Init () {
		aniOldman1 = oldman_05_01.GetComponent<Animator> ();
		aniOldman2 = oldman_05_02.GetComponent<Animator> ();
		aniCar = car_05_01.GetComponent<Animator> ();
		aniCar.Play ("run_01");
		aniOldwoman = oldwoman_05_01.GetComponent<Animator> ();
		this.gameObject.AddComponent<AudioSource> ();
		this.gameObject.AddComponent<AudioSource> ();
		this.gameObject.AddComponent<AudioSource> ();
		// Indices 0–2 are the first three AudioSources on the object; if it already carried one,
		// that earlier source becomes audHealth.
		AudioSource[] audSources = base.gameObject.GetComponents<AudioSource> ();
		audHealth = audSources [0];
		audHealth1 = audSources [1];
		audHealth2 = audSources [2];
		audHealth1.clip = bgClip;
		audHealth1.loop = true;
		audHealth1.volume = 0.6f;
		audHealth1.Play ();
		audHealth = this.gameObject.GetComponent<AudioSource> ();
		audHealth.clip = auiClip1;
		audHealth.Play ();
		// After 7 s, auiClip6 replaces auiClip1 on the same narration source.
		StartCoroutine ("WaitTalk", 7f);
		Exercise ();
	}
	IEnumerator WaitTalk(float time) {
		yield return new WaitForSeconds(time);
		audHealth.clip = auiClip6;
		audHealth.volume = 2f;
		audHealth.Play ();
	}
	void ResetPosition() {
		oldman_05_01.SetActive (true);
		oldman_05_02.SetActive (true);
		oldwoman_05_01.SetActive (true);

		oldman_05_01.transform.localPosition = oldman1Position;
		oldman_05_01.transform.localEulerAngles = oldman1Roation;
		
		oldman_05_02.transform.localPosition = oldman2Position;
		oldman_05_02.transform.localEulerAngles = oldman2Roation;
		
		oldwoman_05_01.transform.localPosition = oldwomanPosition;
		oldwoman_05_01.transform.localEulerAngles = oldwomanRoation;
		
		car_05_01.transform.localPosition = carPosition;
		car_05_01.transform.localEulerAngles = carRoation;
	}
	public override void ResetAll () {
		StopAllCoroutines ();
		// Killing without completing keeps pending OnComplete chains from firing later and moving
		// or hiding the restored objects.
		oldman_05_01.transform.DOKill ();
		oldman_05_02.transform.DOKill ();
		oldwoman_05_01.transform.DOKill ();
		car_05_01.transform.DOKill ();
		// Hiding the rings stops Update from accepting taps until the trip sequence shows them
		// again.
		rings.SetActive (false);
		audHealth2.Stop ();
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if(screen) {
			screen.SendMessage("ReGame",false);
		}
		// Reactivates only the three people; the car keeps whatever active state it has and only
		// gets its pose back.
		ResetPosition ();
		audHealth.clip = auiClip1;
		// Restores full volume, since Update drops it to 0.5 during the rescue.
		audHealth.volume = 1f;
		audHealth.Play ();
		StartCoroutine ("WaitTalk", 7f);
		Exercise ();
	}
	void Exercise() {
		// Clearing the bools returns the animators to their start state; OldManMove sets them back
		// to true 5 s later.
		aniOldman1.SetBool ("oldman1", false);
		aniOldman2.SetBool ("oldman2_1", false);
		StartCoroutine ("OldManMove");
		StartCoroutine ("OldWomanHome");
	}
	IEnumerator OldManMove () {
		yield return new WaitForSeconds (5f);
		aniOldman1.SetBool ("oldman1", true);
		Quaternion rotation1 = Quaternion.Euler (new Vector3 (0f, 170f, 0f));
		// The first man snaps to 170° at once, while the second turns to the same angle over 2 s.
		oldman_05_01.transform.localRotation = rotation1;
		StartCoroutine ("OldMan1Home");
		aniOldman2.SetBool ("oldman2_1", true);
		Quaternion rotation2 = Quaternion.Euler(new Vector3(0,170,0));
		// Timeline from Exercise: man 2 finishes turning at 7 s, waits 4 s, walks 4 s, turns 1 s
		// and walks 9 s, so he is hidden at about 25 s. Man 1 is hidden at about 22.5 s (5 + 4.5 +
		// 3 + 1 + 9).
		oldman_05_02.transform.DOLocalRotateQuaternion (rotation2, 2f).OnComplete(()=>{
			StartCoroutine("OldMan2Home");		
		});

	}
	IEnumerator OldMan1Home() {
		yield return new WaitForSeconds(4.5f);
		Quaternion end1 = Quaternion.Euler (new Vector3 (0, 270f, 0));	
		oldman_05_01.transform.DOLocalMove (new Vector3 (0.652f, 0f, -2), 3).OnComplete(()=>{
			oldman_05_01.transform.DOLocalRotateQuaternion(end1,1f).OnComplete(()=>{
				oldman_05_01.transform.DOLocalMove (new Vector3 (-7.85f, 0, -2), 9).OnComplete(()=>{
					oldman_05_01.SetActive(false);
				});
			});
		});
	}
	IEnumerator OldMan2Home() {
		yield return new WaitForSeconds(4f);
		Quaternion end2 = Quaternion.Euler (new Vector3 (0, 270f, 0));
		oldman_05_02.transform.DOLocalMove (new Vector3 (0.652f, 0f, -2), 4).OnComplete(()=>{
			oldman_05_02.transform.DOLocalRotateQuaternion(end2,1).OnComplete(()=>{
				oldman_05_02.transform.DOLocalMove(new Vector3(-7.85f,0,-2),9).OnComplete(()=>{
					oldman_05_02.SetActive(false);
				});
			});
		});
	}
	IEnumerator OldWomanHome() {
		yield return new WaitForSeconds (15f);
		Quaternion end3 = Quaternion.Euler (new Vector3 (0, 270f, 0));	
		// A zero cross-fade switches to the walk clip immediately.
		aniOldwoman.CrossFade ("walk_01", 0f);
		// She starts at 15 s, arrives at 21 s and finishes turning at 23 s, then trips.
		oldwoman_05_01.transform.DOLocalMove (new Vector3 (0.625f, 0f, -2), 6).OnComplete(()=>{
			oldwoman_05_01.transform.DOLocalRotate(new Vector3(0,270,0),2f).OnComplete(()=>{
				aniOldwoman.Play ("trip_01");
				// Passed as an int because WaitForTime takes an int.
				StartCoroutine("WaitForTime",2);
			});
		});
	}
	IEnumerator WaitForOne() {
		yield return new WaitForSeconds(1f);
		audHealth.clip = auiClip4;
		audHealth.Play ();
	}
	/// <summary>
	/// With time = 2: WaitForOne plays auiClip4 at 1 s, then auiClip2 replaces it on the same
	/// source at 2 s. At that point the alert loop starts and the rings appear, which enables
	/// tapping.
	/// </summary>
	IEnumerator WaitForTime(int time) {	
		StartCoroutine ("WaitForOne");
		yield return new WaitForSeconds (time);
		audHealth.clip = auiClip2;
		audHealth.Play();
		audHealth2.clip = auiClip5;
		audHealth2.loop = true;
		audHealth2.Play ();
		rings.SetActive (true);
	}
	IEnumerator WaitForTimes(int time) {
		yield return new WaitForSeconds (time);
		rings.SetActive (false);
	}
	IEnumerator RescuePerson() {
		yield return new WaitForSeconds (2f);
		// Runs 2 s after the car arrives, which is 7 s after the tap.
		oldwoman_05_01.SetActive (false);
		audHealth2.Stop ();
		car_05_01.transform.DOLocalMove (new Vector3 (-7.85f, 0, -3.4f), 2).OnComplete(()=>{
			car_05_01.SetActive(false);
			audHealth.loop = false;
			// The replay prompt comes 5 s after the car leaves, that is 2 s of drive plus 5 s.
			StartCoroutine("WaitPlay",5f);
		});
	}
	IEnumerator WaitPlay(float time) {
		yield return new WaitForSeconds (time);
		GameObject screen = GameObject.Find ("UIScreen(Clone)");
		if(screen) {
			screen.SendMessage("ReGame",true);
		}
		audHealth2.clip = againClip;
		audHealth2.loop = false;
		audHealth2.Play ();
	}
	public override void SetObjFix(bool fix) {
		base.SetObjFix(fix);
		// Also forwards the fix state to MoveModelToCamera on the parent.
		MoveModelToCamera script = transform.parent.GetComponent<MoveModelToCamera> ();
		if(script) {
			script.SetFix(fix);		
		}
	}
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			// Hiding the rings on the first hit keeps a second tap from restarting the car tween.
			if(rings.activeSelf) {
			Ray myRay = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit myRayHit;
				if (Physics.Raycast (myRay, out myRayHit)) {
					// Compares the name of the hit collider's GameObject, so the collider must sit
					// on an object named exactly "oldwoman_05_01".
					if(myRayHit.collider.name == "oldwoman_05_01") {
						rings.SetActive(false);
						car_05_01.SetActive(true);
						audHealth.volume = 0.5f;
						audHealth.clip = auiClip3;
						audHealth.Play();
						car_05_01.transform.DOLocalMove(new Vector3(-0.6f,0,-3.4f),5).OnComplete(()=>{
							StartCoroutine("RescuePerson");
						});
					}
				}
			}
		}
	}
}
