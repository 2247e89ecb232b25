/*
 * Runs a tap-driven lesson whose step is held in index: tap ar03_yu01, wait for the voice, tap
 * miaoxiaomei_01 to lower the dish and allow dragging. When the dish holds 7 children, tap the
 * dish; the foods then turn into the cake, and when the voice ends the closing clip plays and
 * ReGame(true) is sent. A "Plane" sibling makes it play a movie through PlayMovie; otherwise clip
 * 4 loops on voice channel 1. Start records the initial poses and ResetAll restores them.
 */
using UnityEngine;
using DG.Tweening;


public class NotPiddle : ARLogicBase {

    /// <summary>
    /// clips 0–3 are narration on channel 0 and clip 4 loops on channel 1; rings needs at least
    /// three entries.
    /// </summary>
    public AudioClip[] clips;
    public GameObject[] rings;

    //土豆泥
    GameObject dish;

    //移动物品
    ControllerCup[] foods;



    Animator anim;

    Vector3[] preFoodsPos;
    Transform preFoodsParent;
    Vector3 preDishPos;

    PlayMovie plane;
    GameObject screen;

    public GameObject cake; 

    Transform PlanePosition;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        dish = transform.Find("teshupanzi").gameObject;

        // Collects only ControllerCup components that are active at Awake.
        foods = GetComponentsInChildren<ControllerCup>();


        anim = transform.parent.GetComponentInChildren<Animator>();
        screen = GameObject.Find("UIScreen(Clone)");

        PlanePosition = transform.parent.Find("PlanePosition");
    }
    /// <summary>
    /// Step state: 1, 2, 3, 4 and 5 as described, and 0 once the lesson is done.
    /// </summary>
    int index = 1;
    bool canChange = false;
    float timer = 0;
    GetMovieData MovieData = new GetMovieData();
    // Use this for initialization
    void Start()
    {
		if (transform.parent.Find ("Plane")) {    
			hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // GetData returns the start position and duration through out parameters, and both are
            // copied to the plane before StartPlay.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0203MK2017ASSR.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
		}
		else {
			script.PlayAudioClip (clips[4], 1, true);
		}
        cake.SetActive(false);
        preDishPos = dish.transform.localPosition;
        // Recorded so that ResetAll can put every food back under this parent, which matters
        // because step 3 counts the dish's children.
        preFoodsParent = foods[0].transform.parent;
        // Parks the dish at y = 2.5; step 3 tweens it to 0.3 over 1 s.
        dish.transform.localPosition = new Vector3(preDishPos.x, 2.5f, preDishPos.z);

        preFoodsPos = new Vector3[foods.Length];
        for (int i = 0; i < foods.Length; i++)
        {
            preFoodsPos[i] = foods[i].transform.localPosition;
            foods[i].canDrag = false;
            foods[i].isFinish = false;
        }

        foreach (GameObject obj in rings)
        {
            obj.SetActive(false);
        }
        rings[0].SetActive(true);
        anim.Play("idle");


        index = 1;
    }

    // Update is called once per frame
    void Update()
    {
        // While not fixed, the plane keeps a constant local offset; while fixed, it copies
        // PlanePosition.
        if (hasMovie && !isLose)
        {
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0);
        }
        else if (hasMovie && isLose)
        {
            plane.transform.rotation = PlanePosition.rotation;
            plane.transform.localPosition = PlanePosition.localPosition;
        }
        if (hasMovie && plane.isFinish)
        {
            // Clearing the flag makes this fire once per playback, switching to the looping clip
            // 4.
            plane.isFinish = false;
            script.PlayAudioClip(clips[4], 1, true);
        }  

        if (Input.GetMouseButtonDown(0))
        {
            Ray myRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit myRayHit;
            if (Physics.Raycast(myRay, out myRayHit))
            {

                if (myRayHit.collider.name == "ar03_yu01" && index == 1)
                {
                    rings[0].SetActive(false);
                    anim.Play("talk");
                    script.PlayAudioClip(clips[0], 0);
                    index = 2;
                }
                // index stays 3 here; the step advances only when the dish child count check below
                // passes.
                if (myRayHit.collider.name == "miaoxiaomei_01" && index == 3)
                {
                    rings[1].SetActive(false);
                    script.PlayAudioClip(clips[1], 0);
                    //恢复盘子位置，食物可移
                    dish.transform.DOLocalMoveY(0.3f, 1);
                    foreach (ControllerCup food in foods)
                    {
                        food.canDrag = true;
                    }

                }
                if (myRayHit.collider.name == "teshupanzi" && index == 4)
                {
                    rings[2].SetActive(false);
                    script.PlayAudioClip(clips[2], 0);
                    canChange = true;
                    anim.Play("talk");

                    index = 5;
                }

            }
        }
        // The swap happens 2.5 s after the dish tap: every food is hidden and the cake is shown.
        if (canChange)
        {
            timer += Time.deltaTime;
            if (timer > 2.5f)
            {
                print("------------bian");
                foreach (ControllerCup food in foods)
                {
                    food.gameObject.SetActive(false);
                }
                cake.SetActive(true);
                canChange = false;
                timer = 0;
            }
        }

        // Polled every frame, so the next ring appears as soon as channel 0 goes silent.
        if (index == 2 && !script.IsPlaying(0))
        {
            rings[1].SetActive(true);
            index = 3;
        }

        if (index == 3)
        {
            // Exactly 7 children on the dish transform, counting everything under it.
            if (dish.transform.childCount == 7)
            {
                rings[2].SetActive(true);
                index = 4;
            }
        }

        if (index == 5 && !script.IsPlaying(0))
        {
            script.PlayAudioClip(clips[3], 0);
            script.Stop(1);
            if (screen)
            {
                screen.SendMessage("ReGame", true);

            }
            // No branch matches index 0, so the lesson stays finished until ResetAll sets it back
            // to 1.
            index = 0;
        }

    }

    //重置
    public override void ResetAll()
    {

        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
		if(hasMovie) {
			plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.isFinish = false;
			plane.StartPlay();
		}
		else {
			script.PlayAudioClip(clips[4],1,true);
		}

        
        // Undoes the dragging and the cake swap: foods are reactivated, reparented, repositioned
        // and locked again.
        for (int i = 0; i < foods.Length; i++)
        {
            foods[i].gameObject.SetActive(true);
            foods[i].transform.parent = preFoodsParent;
            foods[i].transform.localPosition = preFoodsPos[i];
            foods[i].canDrag = false;
            foods[i].isFinish = false;
        }
        foreach (GameObject obj in rings)
        {
            obj.SetActive(false);
        }
        rings[0].SetActive(true);

        cake.SetActive(false);
        index = 1;
        canChange = false;
        timer = 0;

        // Kills a dish tween that may still be running, so it cannot override the reset height
        // below.
        dish.transform.DOKill();
        dish.transform.localPosition = new Vector3(preDishPos.x, 2.5f, preDishPos.z);

        anim.Play("idle");
    }

	public override void SetObjFix(bool fix) {
		base.SetObjFix (fix);
		// Also forwards the fix state to MoveModelToCamera on the parent.
		MoveModelToCamera script = transform.parent.GetComponent<MoveModelToCamera> ();
		if(script) {
			script.SetFix(fix);		
		}
	}
}
