/*
 * Runs a tap-driven AR scene in which a character drinks, a cup is raised and poured, and a second
 * cup changes colour through three random fruits. An integer step counter decides which collider
 * name a tap may act on. Update also moves the counter forward when voice index 0 falls silent or
 * the raised cup is back at its saved spot, while DOTween completions and a delayed Invoke move it
 * for the timed steps. ResetAll restores what Start captured, so a new round begins at step 1.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Cup : ARLogicBase {
	/// <summary>
	/// Fruits not yet shown this round; each fruit tap removes one, so the list must be rebuilt
	/// before another round.
	/// </summary>
	List<GameObject> fruits;
	public AudioClip[] clips;
	public GameObject cloud;
	public GameObject desk;
	public GameObject[] normalCups;
	public GameObject[] rings;
	GameObject loveCup, gas;
	Animator anim;
	GameObject fruit;
	/// <summary>
	/// Saved height of loveCup, used by ResetAll and as one of the conditions that unlock step 2.
	/// </summary>
	Vector3 loveCupPrePos;
	/// <summary>
	/// Pose and parent of normalCups[0] captured in Start and written back by HasDropwater and
	/// ResetAll.
	/// </summary>
	Vector3 normalCupPrePos;
	Quaternion normalCupPreRotation;
	Vector3 normalCupPreScale;
	Transform normalCupParent;
	/// <summary>
	/// Colour of loveCup before any fruit tint, restored by ResetAll.
	/// </summary>
	Color color;
	/// <summary>
	/// Step counter: 1 first drink, 2 raise cup, 3 pour, 4 second drink, 5 waiting for voice, 6 to
	/// 8 fruit taps, 9 finish. At 0 no tap branch matches, so nothing responds until ResetAll sets
	/// it back to 1.
	/// </summary>
	int index = 1;
	Animator cup;
    private PlayMovie plane;
    private GetMovieData MovieData = new GetMovieData();
    GameObject screen;
	Transform PlanePosition;
	void Awake()
	{
		// Each Find path must exist under this object, otherwise Find returns null and the
		// following member access throws.
		loveCup = transform.Find("mesh/ar01_cup").gameObject;
		gas = transform.Find("color mesh/ar01_beizi/gas").gameObject;
		anim = transform.Find("color mesh/juanjuanyang_01").GetComponent<Animator>();
		cup = transform.Find("color mesh/ar01_beizi").GetComponent<Animator>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.parent.Find("PlanePosition");
    }

    void Start() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        fruits = new List<GameObject>();
        fruits.Add(transform.Find("mesh/grape").gameObject);
        fruits.Add(transform.Find("mesh/cantaloup").gameObject);

        fruits.Add(transform.Find("mesh/orange").gameObject);

        foreach (GameObject item in fruits)
        {
            item.SetActive(false);
        }
        normalCups[0].SetActive(true);
        // normalCups[1] stays active but sits on the "Hide" layer; the drink steps switch it to
        // "AR" to show it.
        SetAllLayer(normalCups[1].transform, "Hide");


        normalCupPrePos = normalCups[0].transform.localPosition;
        normalCupPreRotation = normalCups[0].transform.localRotation;
        normalCupPreScale = normalCups[0].transform.localScale;


        // HasDropwater puts this parent back before writing the saved local values, so they apply
        // relative to the same parent.
        normalCupParent = normalCups[0].transform.parent;

        loveCupPrePos = loveCup.transform.localPosition;

        // Reading .material gives this renderer its own material instance; the colour read here is
        // what ResetAll writes back.
        color = loveCup.transform.GetComponent<Renderer>().material.color;
        cloud.SetActive(false);
        gas.SetActive(true);
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
        rings[0].SetActive(true);


        // With a "Plane" object beside the parent, the movie plays first and the idle loop waits
        // for plane.isFinish in Update; without it, idle and the looping clip start at once.
        if (transform.parent.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.parent.Find("Plane").GetComponent<PlayMovie>();

            MovieData.GetData(GetMovieData.Jsoncontent, "BS0201MK2017AXSB.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            anim.Play("idle");
            script.PlayAudioClip(clips[6], 1, true);
        }
    }

	void Update ()
	{
		// While the pouring cup is below y 0.45, any x left of -0.0018 is set to -0.018. The pour
		// tween lifts it to y 0.585 first, so its later slide to x -0.033 is not affected.
		if (cup.transform.localPosition.y < 0.45f) {
			if (cup.transform.localPosition.x < -0.0018f) {
				cup.transform.localPosition = new Vector3 (-0.018f, cup.transform.localPosition.y, cup.transform.localPosition.z);
			}
		}
        // Pins the movie plane every frame: at local (0.1, 0.1, 0) with no rotation while isLose
        // is false, otherwise at PlanePosition's rotation and local position.
        if (hasMovie&&!isLose)
        {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
            plane.transform.localPosition = new Vector3(0.1f,0.1f,0);
        }
        else if (hasMovie&&isLose)
        {
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        // Clearing isFinish makes this run once per movie; the idle loop then plays on index 1,
        // the same index Stop(1) ends at the final step.
        if (hasMovie&&plane.isFinish)
        {
            anim.Play("idle");
            plane.isFinish = false;
            SetAllLayer(normalCups[1].transform, "Hide");
            script.PlayAudioClip(clips[6], 1, true);
        }

        // Before the first tap ring 0 is active, so this cannot fire early; after the tap it waits
        // for the drink voice to stop and for loveCup to be at its saved height.
        if (index == 1 && !rings[0].activeInHierarchy && !script.IsPlaying(0) && loveCup.transform.localPosition == loveCupPrePos)
        {
            index = 2;
            rings[1].SetActive(true);
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                // Each branch needs both the collider name and the current step; a tap on the
                // right object at the wrong step does nothing.
                if (hit.collider.name == "juanjuanyang"&&index==1)
                {
                    script.PlayAudioClip(clips[0], 0, false);
                    anim.Play("drink1");
                    gas.SetActive(false);
                    rings[0].SetActive(false);
                    normalCups[0].SetActive(false);
                    normalCups[1].SetActive(true);
                    SetAllLayer(normalCups[1].transform, "AR");
                }else if(hit.collider.name=="ar01_zhuozi"&&index==2)
                {
                    rings[1].SetActive(false);
                    script.PlayAudioClip(clips[1], 0, false);
                    // index stays 2 during the 2-second lift; only the completion shows ring 3 and
                    // opens step 3.
                    loveCup.transform.DOLocalMoveY(0.368f, 2).OnComplete(() =>
                    {
                        rings[3].SetActive(true);
                        index = 3;
                    });
                }
                else if (hit.collider.name == "ar01_beizi"&&index==3)
                {
                   rings[3].SetActive(false);
                    // Lift and slide, 0.2 s each, are chained; pouring starts after both, and
                    // HasDropwater opens step 4 two seconds later.
                    cup.transform.DOLocalMoveY(0.585f, 0.2f).OnComplete(delegate () {
                        cup.transform.DOLocalMoveX(-0.033f, 0.2f).OnComplete(() =>
                        {
                            Invoke("HasDropwater", 2);
                            cup.Play("daoshui");
                            hit.transform.Find("water").GetComponent<ParticleSystem>().Play();
                        }
            );
                    });
                }
                else if (hit.collider.name == "ar01_cup" && index == 4)
                {
                    rings[2].SetActive(false);
                    anim.Play("drink2");
                    normalCups[0].SetActive(false);
                    SetAllLayer(normalCups[1].transform, "AR");
                    script.PlayAudioClip(clips[2], 0, false);
                    index = 5;
                }
                else if (hit.collider.name == "ar01_cup" && (index == 6||index==7||index==8))
                {
                    cloud.SetActive(true);
                    if (index==6)
                    {
                        script.PlayAudioClip(clips[3], 0, false);
                    }
                    int randomIndex = 0;
                    // With three fruits Random.Range(0, 3) yields 0, 1 or 2. Removing the pick
                    // means no fruit repeats, and the third tap empties the list as index goes
                    // from 8 to 9.
                    if (fruit)
                    {
                        fruit.SetActive(false);
                    }
                     randomIndex = Random.Range(0, fruits.Count);
                    fruit = fruits[randomIndex];
                    fruits.RemoveAt(randomIndex);
                    fruit.SetActive(true);
                    // The tint follows the fruit's object name; an unlisted name leaves the colour
                    // unchanged.
                    switch (fruit.name)
                    {
                        case "cantaloup":
                            loveCup.GetComponent<Renderer>().material.color = Color.green;
                            break;
                        case "grape":
                            loveCup.GetComponent<Renderer>().material.color = Color.magenta;
                            break;
                        case "orange":
                            loveCup.GetComponent<Renderer>().material.color = new Color(1, 0.36078432f, 0.003921569f);
                            break;

                    }
                    index++;
                }
            }
        } 

        // Animator.Play applies on the next animator update, so the check below still sees drink2
        // in this frame and the gas stays hidden after the second drink.
        if ((anim.GetCurrentAnimatorStateInfo(0).IsName("drink1") ||anim.GetCurrentAnimatorStateInfo(0).IsName("drink2"))&& !script.IsPlaying(0))
        {
            anim.Play("idle");
            normalCups[0].SetActive(true);
            SetAllLayer(normalCups[1].transform, "Hide");
            gas.SetActive(true);
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("drink2"))
            {
                gas.SetActive(false);
            }         
        }
        if (index == 5 && !script.IsPlaying(0))
        {
            rings[2].SetActive(true);
            index = 6;
        }
        // After the third fruit, index 0 matches no branch, so the scene holds until ResetAll; the
        // UI screen, if present, is told a replay is possible.
        if (index==9)
        {
            index = 0;
            rings[2].SetActive(false);
            script.Stop(1);
            script.PlayAudioClip(clips[5], 0, false);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
        }
    }
    /// <summary>
    /// Runs by Invoke two seconds after pouring starts; restores normalCups[0], shows ring 2 and
    /// opens step 4.
    /// </summary>
    void HasDropwater()
    {
        rings[2].SetActive(true);

        normalCups[0].transform.parent = normalCupParent;
        normalCups[0].transform.localPosition = normalCupPrePos;
        normalCups[0].transform.localRotation = normalCupPreRotation;
        normalCups[0].transform.localScale = normalCupPreScale;
        index = 4;
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera item = transform.parent.GetComponent<MoveModelToCamera>();

        if (item)
        {
            item.SetFix(fix);
        }

    } 
    public override void ResetAll()
    { 
        // Cancelling the pending Invoke and killing the tweens without completing them keeps a
        // late callback from changing index after it is set back to 1.
        CancelInvoke();
        loveCup.transform.DOKill();
        cup.transform.DOKill();
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie)
        {
            // Cleared so Update does not treat the restarted movie as already finished.
            plane.isFinish = false;
            plane.SetAllLayer(transform.parent.GetChild(0).GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            anim.Play("idle");
            script.PlayAudioClip(clips[6], 1, true);
        }
        fruits.Clear();
        fruits.Add(transform.Find("mesh/grape").gameObject);
        fruits.Add(transform.Find("mesh/cantaloup").gameObject);

        fruits.Add(transform.Find("mesh/orange").gameObject);

        foreach (GameObject item in fruits)
        {
            item.SetActive(false);
        }
        foreach (var item in rings)
        {
            item.SetActive(false);
        }
        rings[0].SetActive(true);

        print("重新开始");
        normalCups[0].SetActive(true);
        SetAllLayer(normalCups[1].transform, "Hide");

        normalCups[0].transform.localPosition = normalCupPrePos;
        normalCups[0].transform.localRotation = normalCupPreRotation;
        normalCups[0].transform.localScale = normalCupPreScale;

        loveCup.transform.localPosition = loveCupPrePos;
        gas.SetActive(true);
        cloud.SetActive(false);
        loveCup.transform.GetComponent<Renderer>().material.color = color;
        index = 1;
    }
}
