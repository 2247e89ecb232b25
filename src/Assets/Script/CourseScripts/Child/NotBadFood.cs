/*
 * Runs a tap-and-drag AR scene. An optional intro movie plays first. A tap on the desk grows the
 * xijunAnim objects and a tap on the fish shows freshLight. Dragging freshLight past local x 0.5
 * shrinks the xijunAnim objects away and swaps colorFoods for newfoods. index holds the step, and
 * Update moves it on after taps and whenever audio slot 0 falls silent. ControllerCup's canDrag,
 * dragcup and isFinish flags pass drag permission and completion between this script and the
 * light.
 */
using UnityEngine;
using EasyAR;
using DG.Tweening;

public class NotBadFood : ARLogicBase
{
    public AudioClip[] clips;

    public GameObject[] rings;
    public GameObject[] colorFoods;
    public Animator[] xijunAnim;
    public GameObject[] newfoods;

    /// <summary>
    /// Start positions of the xijunAnim objects; ResetAll restores them after the exit tween has
    /// shifted them.
    /// </summary>
    private Vector3[] xijunPrePos;
    private ControllerCup freshLight;
    private Vector3 preLightPos;
    /// <summary>
    /// Steps: 1 waits for a desk tap, 2 plays its clip, 3 waits for a fish tap, 4 plays its clip, 5
    /// waits for the drag, 6 and 7 run the ending.
    /// </summary>
    private int index = 1;

    private Animator sheepAnim;
    private PlayMovie plane;
    private GameObject screen;

    private GetMovieData MovieData = new GetMovieData();
    private Transform PlanePosition;

    private void Awake()
    {
        freshLight = transform.Find("mesh/freshLight").GetComponent<ControllerCup>();
        sheepAnim = transform.Find("mesh/ar02_juanjuanyang_02").GetComponent<Animator>();
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }


    void Start()
    {

        foreach (var item in colorFoods)
        {
            item.SetActive(true);
        }
        foreach (var item in newfoods)
        {
            item.SetActive(false);
        }

        // The objects start at scale 0 and grow to 0.5 on the desk tap.
        xijunPrePos = new Vector3[xijunAnim.Length];

        for (int i = 0; i < xijunAnim.Length; i++)
        {
            xijunAnim[i].transform.localScale = new Vector3(0, 0, 0);
            xijunPrePos[i] = xijunAnim[i].transform.localPosition;
        }

        preLightPos = freshLight.transform.localPosition;
        freshLight.gameObject.SetActive(false);
        index = 1;

        foreach (var item in rings)
        {
            item.SetActive(false);
        }

        rings[0].SetActive(true);

        // A sibling named Plane means the intro movie plays first; without one, the slot 1 clip
        // starts straight away.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

            MovieData.GetData(GetMovieData.Jsoncontent, "BS0211MK2017NMNY.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
        }

    }

    void Update()
    {
        // The plane is re-pinned every frame: at a fixed local offset while isLose is false, or
        // copying PlanePosition while isLose is set.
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

        // Clearing the flag makes the slot 1 clip start once per movie end.
        if (hasMovie && plane.isFinish == true)
        {
            plane.isFinish = false;
            script.PlayAudioClip(clips[4], 1, true);
        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "desk" && index == 1)
                {
                    rings[0].SetActive(false);
                    sheepAnim.Play("naotou");
                    foreach (var item in xijunAnim)
                    {
                        item.transform.DOScale(0.5f, 1f);
                    }
                    script.PlayAudioClip(clips[0], 0, false);
                    index = 2;
                }

                if (hit.collider.name == "fish" && index == 3)
                {
                    freshLight.gameObject.SetActive(true);
                    script.PlayAudioClip(clips[1], 0, false);
                    rings[1].SetActive(false);
                    index = 4;
                }


                // Brightens the light and lets ControllerCup drag it; the check below watches the
                // light's local x to detect the end of the drag.
                if (hit.collider.name == "freshLight" && index == 5)
                {
                    freshLight.gameObject.GetComponentInChildren<Light>().intensity = 8;
                    freshLight.canDrag = true;
                    freshLight.dragcup = true;
                }


            }
        }

        // Steps 2 and 4 wait for the tap's clip to end in slot 0 before the next ring is shown.
        if (index == 2 && !script.IsPlaying(0))
        {
            rings[1].SetActive(true);
            index = 3;
        }

        if (index == 4 && !script.IsPlaying(0))
        {
            rings[2].SetActive(true);
            index = 5;
        }

        // The drag counts as done once local x passes 0.5, and only at step 5.
        if (freshLight && freshLight.transform.localPosition.x > 0.5f && index == 5)
        {
            rings[2].SetActive(false);

            foreach (var item in xijunAnim)
            {
                item.transform.DOScale(0, 1f);
                // Each object drifts sideways by a random -0.1 to 0.1 while it shrinks; one at x
                // 0.2 ends somewhere between 0.1 and 0.3.
                item.transform.DOLocalMoveX(item.transform.localPosition.x + Random.Range(-0.1f, 0.1f), 1);
            }

            // Setting isFinish lets the block below run in this same frame.
            freshLight.isFinish = true;
            freshLight.canDrag = false;
            freshLight.dragcup = false;
            index = 6;

        }

        // Runs whenever isFinish is set, whatever the step; clearing it and snapping the light
        // back keep it to one run per finish.
        if (freshLight && freshLight.isFinish)
        {
            foreach (var item in newfoods)
            {
                item.SetActive(true);
            }
            foreach (var item in colorFoods)
            {
                item.SetActive(false);
            }

            script.PlayAudioClip(clips[2], 0, false);

            freshLight.isFinish = false;
            freshLight.transform.localPosition = preLightPos;
            index = 7;
        }

        // After the closing clip, index goes back to 1, so a desk tap is accepted again.
        if (index == 7 && !script.IsPlaying(0))
        {
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
            script.PlayAudioClip(clips[3], 0, false);
            script.Stop(1);
            index = 1;
        }
    }



    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        if (hasMovie)
        {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
        }
        index = 1;
        foreach (var item in rings)
        {
            item.SetActive(false);

        }
        rings[0].SetActive(true);
        // The light goes back to its start position with brightness 1, hidden until the next fish
        // tap.
        freshLight.transform.localPosition = preLightPos;
        freshLight.gameObject.GetComponentInChildren<Light>().intensity = 1;
        freshLight.gameObject.SetActive(false);
        // The xijunAnim objects get back the scale and positions Start gave them.
        for (int i = 0; i < xijunAnim.Length; i++)
        {
            xijunAnim[i].transform.localScale = new Vector3(0, 0, 0);
            xijunAnim[i].transform.localPosition = xijunPrePos[i];
        }

        foreach (var item in newfoods)
        {
            item.SetActive(false);
        }
        foreach (var item in colorFoods)
        {
            item.SetActive(true);
        }

    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // If the parent has a MoveModelToCamera, it gets the same fix flag as the base class.
        MoveModelToCamera script = transform.parent.GetComponent<MoveModelToCamera>();

        if (script)
        {
            script.SetFix(fix);
        }
    }
}
