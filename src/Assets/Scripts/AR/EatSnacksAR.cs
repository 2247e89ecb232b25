/*
 * Runs a tap-driven feeding sequence. A first tap on snacks_09_07 unlocks six more snacks. Each
 * later tap lifts that snack, tweens it to a fixed local point and hides it, while the zhuxiaopang
 * Animator and two audio sources play a numbered eating step. After the sixth, that snack is
 * brought back, yanlei is shown and the UI screen is sent ReGame true. Start records the starting
 * transforms and creates the audio sources, Update raycasts each mouse press and routes by
 * collider name, and the counter times selects the step PlayAni plays. ResetAll stops coroutines
 * and tweens and restores the starting state.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EatSnacksAR : ARLogicBase {
	public GameObject bed;
	public GameObject room;
	public GameObject zhuxiaopang;
	public GameObject snacks1;
	public GameObject snacks2;
	public GameObject snacks3;
	public GameObject snacks4;
	public GameObject snacks5;
	public GameObject snacks6;
	public GameObject snacks7;
	public GameObject yanlei;
	/// <summary>
	/// Starting local positions captured once by RecordPosition and written back by PlayAgain;
	/// snacks5 is the only snack whose rotation is also kept and restored.
	/// </summary>
	private Vector3 snacks1Position;
	private Vector3 snacks2Position;
	private Vector3 snacks3Position;
	private Vector3 snacks4Position;
	private Vector3 snacks5Position;
	private Vector3 snacks6Position;
	private Vector3 snacks7Position;
	private Vector3 snack5Roation;
	private Vector3 tuPosition;

	private Animator aniZhu;

	public AudioClip eatClip1;
	public AudioClip eatClip2;
	public AudioClip eatClip3;
	public AudioClip eatClip4;
	public AudioClip againClip;
	public AudioClip goodClip;

	/// <summary>
	/// audEat carries eatClip1 to eatClip4; audEat1 carries goodClip and againClip and is the one
	/// ResetAll stops.
	/// </summary>
	private AudioSource audEat;
	private AudioSource audEat1;

	/// <summary>
	/// The snack most recently sent flying; it starts as snacks7 so the first tap has something to
	/// hide. Tween callbacks and Hidden read this field when they run, not when they start, so a
	/// second tap within a second redirects them to the newer snack.
	/// </summary>
	private GameObject tem;

	// Use this for initialization
	void Start()
	{
		yanlei.SetActive(false);
		RecordPosition();
		// Update enables and disables snacks7's Collider every frame, so it needs this one.
		snacks7.AddComponent<BoxCollider>();
		
		aniZhu = zhuxiaopang.GetComponent<Animator>();
		var ui = GameObject.Find("UIManager");
		aniZhu.Play("idle_smile_01");

		// GetComponents returns every AudioSource on the object, so indexes 0 and 1 are the two
		// added here only if the object had none before.
		gameObject.AddComponent<AudioSource>();
		gameObject.AddComponent<AudioSource>();
		AudioSource[] audList = GetComponents<AudioSource>();
		audEat = audList[0];
		audEat1 = audList[1];
		// Init starts eatClip1 on audEat, which Update treats as the lock on snacks7.
		Init();
		tem = snacks7.gameObject;
	}

	private void RecordPosition()
	{
		snacks1Position = snacks1.transform.localPosition;
		snacks2Position = snacks2.transform.localPosition;
		snacks3Position = snacks3.transform.localPosition;
		snacks4Position = snacks4.transform.localPosition;
		snacks5Position = snacks5.transform.localPosition;
		snacks6Position = snacks6.transform.localPosition;
		snacks7Position = snacks7.transform.localPosition;
		snack5Roation = snacks5.transform.localEulerAngles;
	}

	/// <summary>
	/// Locks snacks1 to snacks6 (collider off, first child hidden) until SecondInit; runs from
	/// Start and from ResetAll.
	/// </summary>
	void Init()
	{
		snacks1.GetComponent<Collider>().enabled = false;
		snacks2.GetComponent<Collider>().enabled = false;
		snacks3.GetComponent<Collider>().enabled = false;
		snacks4.GetComponent<Collider>().enabled = false;
		snacks5.GetComponent<Collider>().enabled = false;
		snacks6.GetComponent<Collider>().enabled = false;

		snacks1.transform.GetChild(0).gameObject.SetActive(false);
		snacks2.transform.GetChild(0).gameObject.SetActive(false);
		snacks3.transform.GetChild(0).gameObject.SetActive(false);
		snacks4.transform.GetChild(0).gameObject.SetActive(false);
		snacks5.transform.GetChild(0).gameObject.SetActive(false);
		snacks6.transform.GetChild(0).gameObject.SetActive(false);

		audEat.clip = eatClip1;
		audEat.Play();
	}

	/// <summary>
	/// Unlocks the six snacks; reached only from the snacks_09_07 tap.
	/// </summary>
	void SecondInit()
	{
		snacks1.GetComponent<Collider>().enabled = true;
		snacks2.GetComponent<Collider>().enabled = true;
		snacks3.GetComponent<Collider>().enabled = true;
		snacks4.GetComponent<Collider>().enabled = true;
		snacks5.GetComponent<Collider>().enabled = true;
		snacks6.GetComponent<Collider>().enabled = true;

		snacks1.transform.GetChild(0).gameObject.SetActive(true);
		snacks2.transform.GetChild(0).gameObject.SetActive(true);
		snacks3.transform.GetChild(0).gameObject.SetActive(true);
		snacks4.transform.GetChild(0).gameObject.SetActive(true);
		snacks5.transform.GetChild(0).gameObject.SetActive(true);
		snacks6.transform.GetChild(0).gameObject.SetActive(true);
	}

	/// <summary>
	/// Coroutines and tweens stop first so that no pending Hidden, TwoSecond or OnComplete callback
	/// moves or hides a snack after PlayAgain restores it; Init then relocks the snacks and replays
	/// eatClip1.
	/// </summary>
	public override void ResetAll()
	{
		StopAllCoroutines();
		foreach (GameObject snack in new GameObject[] { snacks1, snacks2, snacks3, snacks4, snacks5, snacks6, snacks7 })
		{
			snack.transform.DOKill();
		}
		audEat1.Stop();
		var screen = GameObject.Find("UIScreen(Clone)");
		if (screen)
		{
			// False here; WaitPlay sends true when the sequence ends.
			screen.SendMessage("ReGame", false);
		}
		PlayAgain();
		tem = snacks7.gameObject;
		times = 0;
		Init();
	}

	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		// transform.parent must exist; the MoveModelToCamera on it is optional.
		var mk = transform.parent.GetComponent<MoveModelToCamera>();
		if (mk)
		{
			mk.SetFix(fix);
		}
	}

	/// <summary>
	/// Reactivates all seven objects, including those hidden by Hidden or by the snacks_09_07 tap.
	/// </summary>
	void PlayAgain()
	{
		snacks1.SetActive(true);
		snacks2.SetActive(true);
		snacks3.SetActive(true);
		snacks4.SetActive(true);
		snacks5.SetActive(true);
		snacks6.SetActive(true);
		snacks7.SetActive(true);

		snacks1.transform.localPosition = snacks1Position;
		snacks2.transform.localPosition = snacks2Position;
		snacks3.transform.localPosition = snacks3Position;
		snacks4.transform.localPosition = snacks4Position;
		snacks5.transform.localPosition = snacks5Position;
		snacks5.transform.localEulerAngles = snack5Roation;
		snacks6.transform.localPosition = snacks6Position;
		snacks7.transform.localPosition = snacks7Position;

		yanlei.SetActive(false);
	}

	/// <summary>
	/// Taps handled so far: 0 until snacks_09_07 makes it 1. Every other tap calls PlayAni before
	/// incrementing, so the first of those sees 1 and the sixth sees 6; later taps reach 7 or more
	/// and match no case.
	/// </summary>
	int times = 0;
	/// <summary>
	/// The last tapped object, which TwoSecond brings back.
	/// </summary>
	GameObject lastfood = null;

	void PlayAni()
	{
		Debug.Log(times);
		// Example: tap snacks_09_07 (times 0 to 1), then one snack. PlayAni sees 1, plays
		// eating_02, eatClip4 follows after 1 s, and times becomes 2.
		if(times == 1)
		{
			
			aniZhu.SetBool("01",true);
			aniZhu.Play("eating_02");
			StartCoroutine("WaitTimes",1f);

		}
		if(times == 2)
		{
			aniZhu.Play("eating_03");
			StartCoroutine("WaitTimes",1f);

		}
		if(times == 3)
		{
			aniZhu.Play("eating_04");
			audEat1.clip = goodClip;
			audEat1.Play();
			StartCoroutine("WaitTimes",1f);

		}
		if(times == 4)
		{
			aniZhu.Play("eating_05");
			StartCoroutine("WaitTimes",1f);

		}
		if(times == 5)
		{
			aniZhu.Play("eating_06");
			StartCoroutine(WaitFortime());
			

		}
		if(times == 6)
		{
			// Final step: no eating animation; WaitSecond runs the closing sequence.
			StartCoroutine("WaitSecond");
		}
	}

	IEnumerator WaitTimes(float time)
	{
		yield return new WaitForSeconds(time);
		audEat.clip = eatClip4;
		audEat.Play();
	}

	IEnumerator WaitFortime()
	{
		yield return new WaitForSeconds(0.5f);
		audEat.clip = eatClip2;
		audEat.Play();
	}

	/// <summary>
	/// Timeline from the sixth tap: Hidden hides that snack at 1 s and idle_spit_01 starts at 1 s.
	/// TwoSecond reactivates and moves it from 1.8 s for 2 s, and WaitPlay fires at 11 s.
	/// </summary>
	IEnumerator WaitSecond()
	{
		yield return new WaitForSeconds(1f);
		aniZhu.Play("idle_spit_01");
		StartCoroutine("TwoSecond");
		StartCoroutine("WaitPlay",10f);
	}

	IEnumerator WaitPlay(float time)
	{
		yield return new WaitForSeconds(time);
		var screen = GameObject.Find("UIScreen(Clone)");
		if (screen)
		{
			screen.SendMessage("ReGame", true);
		}

		audEat1.clip = againClip;
		audEat1.Play();
	}

	IEnumerator TwoSecond()
	{
		yield return new WaitForSeconds(0.8f);
		// lastfood was hidden by Hidden by now, so it is reactivated before it moves.
		if(lastfood != null)
		{
			lastfood.SetActive(true);
			lastfood.transform.DOLocalMove(new Vector3(0.009f,0.7f,-0.2523f),2f).OnComplete(() => {
					audEat.clip = eatClip3;
					audEat.Play();
					yanlei.SetActive(true);
					lastfood.SetActive(true);
			});
		}
		
	}

	/// <summary>
	/// Hides whatever tem holds once the second has passed.
	/// </summary>
	IEnumerator Hidden()
	{
		yield return new WaitForSeconds(1f);
		tem.SetActive(false);
	}

	void Update()
	{
		// While eatClip1 plays, snacks7 cannot be hit; once audEat finishes or changes clip, it is
		// re-enabled each frame.
		if(audEat.clip == eatClip1 && audEat.isPlaying)
		{
			snacks7.transform.GetChild(0).gameObject.SetActive(false);
			snacks7.GetComponent<Collider>().enabled = false;
		}
		else
		{
			snacks7.transform.GetChild(0).gameObject.SetActive(true);
			snacks7.GetComponent<Collider>().enabled = true;
		}
		
		// Raycasts from the main camera and matches branches on the hit GameObject's name, so
		// renaming objects breaks the flow.
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				if(hit.collider.name == "snacks_09_01")
				{
					lastfood = hit.collider.gameObject;
					// Only this branch checks activeSelf first; tem may already be inactive here.
					if(tem.activeSelf)
					{
						tem.SetActive(false);
					}
					
					tem = hit.collider.gameObject;
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;
					// Two-stage tween: rise to a local Y, then move to a fixed local point; the
					// callback reads tem at completion.
					tem.transform.DOLocalMoveY(0.6f,0.5f).OnComplete(() => {

						tem.transform.DOLocalMove(new Vector3(0f,0.7f,0.05f),1f);
					});

					PlayAni();
					StartCoroutine("Hidden");
					times ++;
				}

				if(hit.collider.name == "snacks_09_02")
				{
					lastfood = hit.collider.gameObject;
					tem.SetActive(false);
					tem = hit.collider.gameObject;
					
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;
					tem.transform.DOLocalMoveY(0.7f,0.5f).OnComplete(() => {

						tem.transform.DOLocalMove(new Vector3(0f,0.655f,0.083f),0.5f);
					});

					PlayAni();
					times ++;
					StartCoroutine("Hidden");
				}

				if(hit.collider.name == "snacks_09_03")
				{
					lastfood = hit.collider.gameObject;
					tem.SetActive(false);
					tem = hit.collider.gameObject;
					
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;
					tem.transform.DOLocalMoveY(0.75f,0.5f).OnComplete(() => {

						tem.transform.DOLocalMove(new Vector3(-0.04f,0.75f,-0.018f),0.5f);
					});

					PlayAni();
					StartCoroutine("Hidden");
					times ++;
				}

				if(hit.collider.name == "snacks_09_04")
				{
					lastfood = hit.collider.gameObject;
					tem.SetActive(false);
					tem = hit.collider.gameObject;
					
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;

					tem.transform.DOLocalMoveY(0.65f,0.5f).OnComplete(() => {

						tem.transform.DOLocalMove(new Vector3(0.079f,0.65f,0.063f),0.5f);
					});

					PlayAni();
					StartCoroutine("Hidden");
					times ++;
				}

				if(hit.collider.name == "snacks_09_05")
				{
					lastfood = hit.collider.gameObject;
					tem.SetActive(false);
					tem = hit.collider.gameObject;
					
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;
					tem.transform.DOLocalMoveY(1f,0.5f).OnComplete(() => {
						tem.transform.DOLocalMove(new Vector3(0f,0.84f,-0.109f),0.5f);
					});

					// The rotation runs over 0.1 s alongside the movement; PlayAgain restores
					// snacks5's rotation.
					Quaternion qua = Quaternion.Euler(new Vector3(270f,180f,0f));
					tem.transform.DORotateQuaternion(qua,0.1f);
					PlayAni();
					times ++;
					StartCoroutine("Hidden");
				}

				if(hit.collider.name == "snacks_09_06")
				{
					lastfood = hit.collider.gameObject;
					tem.SetActive(false);
					tem = hit.collider.gameObject;
					
					hit.collider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
					hit.collider.gameObject.GetComponent<Collider>().enabled = false;
					tem.transform.DOLocalMoveY(0.65f,0.5f).OnComplete(() => {
						
						tem.transform.DOLocalMove(new Vector3(0.087f,0.65f,0.02f),0.1f);
					});

					PlayAni();
					StartCoroutine("Hidden");
					times ++;
				}

				if(hit.collider.name == "snacks_09_07")
				{
					// Checks snacks7's child, which Update hides while eatClip1 plays, so this
					// start tap is ignored until that clip ends.
					if(snacks7.transform.GetChild(0).gameObject.activeSelf)
					{
						SecondInit();
						audEat.clip = eatClip4;
						audEat.Play();
						audEat1.clip = goodClip;
						audEat1.Play();
						// The hit object is deactivated at once rather than through Hidden, and
						// times goes from 0 to 1.
						hit.collider.gameObject.SetActive(false);
						lastfood = hit.collider.gameObject;
						
						aniZhu.Play("eating_01");
						times ++;
					}
					
				}
			}
		}
	}
}
