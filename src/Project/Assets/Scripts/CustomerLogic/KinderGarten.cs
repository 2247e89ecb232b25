/*
 * Runs a three-tap AR scene. Each tap on the "ar14_01" collider plays the fly animation with its
 * own narration and turns the Earth object toward a fixed orientation; after the third turn the
 * closing line plays. index counts taps from 1 to 3, becomes 4 when the third turn ends, and
 * becomes 5 once the closing step has run. The intro either follows a sibling Plane movie or
 * starts at once, with clips[5] on audio channel 1 and narration on channel 0.
 */
using UnityEngine;
using DG.Tweening;
public class KinderGarten : ARLogicBase
{
    /// <summary>
    /// Indexed 0 to 5: 0 is the intro, 1 to 3 are one per tap, 4 is the closing line, and 5 is the
    /// clip sent to channel 1.
    /// </summary>
    public AudioClip[] clips;
    public GameObject ring;
    public GameObject Earth;
    public GameObject chibang;
    Animator gartenAnim;
    /// <summary>
    /// True while a turn is in progress; the current index picks the target rotation and the time
    /// limit.
    /// </summary>
    bool canRotate = false;
    int index = 1;
    GetMovieData MovieData = new GetMovieData();
    /// <summary>
    /// Seconds spent in the current turn, reset to 0 each time a turn ends.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Captured in Start so ResetAll can put the Earth back as it was before the first turn.
    /// </summary>
    Quaternion earthPreRotation;
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    void Awake()
    {
        gartenAnim = transform.Find("color mesh/ar14_youeryuan").GetComponent<Animator>();
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    // Use this for initialization
    void Start()
    {
        index = 1;
        chibang.SetActive(false);
        ring.SetActive(true);
        earthPreRotation = Earth.transform.localRotation;
        // A sibling named Plane means the intro waits for the movie to finish; otherwise the
        // narration starts here.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0214MK2017NDKL.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            script.PlayAudioClip(clips[0], 0);
        }

    }

    // Update is called once per frame
    void Update()
    {
        //开始影片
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
            // isFinish is cleared so the intro plays once per finished movie.
            plane.isFinish = false;
            script.PlayAudioClip(clips[5], 1, true);
            script.PlayAudioClip(clips[0], 0);
        }

        if (Input.GetMouseButtonDown(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.collider.name == "ar14_01")
                {
                    // Each tap branch runs the same fly sequence with its own clip. The first two
                    // schedule ActiveRing (after 4 s and 7 s) to bring the prompt back for the
                    // next tap; the third does not.
                    if (index == 1)
                    {
                        ring.SetActive(false);
                        gartenAnim.Play("fly");
                        script.PlayAudioClip(clips[1], 0);
                        canRotate = true;
                        chibang.SetActive(true);
                        Invoke("ActiveRing", 4f);

                    }
                    else if (index == 2)
                    {

                        ring.SetActive(false);
                        gartenAnim.Play("fly");
                        script.PlayAudioClip(clips[2], 0);
                        canRotate = true;
                        chibang.SetActive(true);
                        Invoke("ActiveRing", 7f);
                    }
                    else if (index == 3)
                    {
                        ring.SetActive(false);
                        gartenAnim.Play("fly");
                        script.PlayAudioClip(clips[3], 0);
                        canRotate = true;
                        chibang.SetActive(true);
                    }
                }
            }
        }
        if (canRotate)
        {
            if (index == 1)
            {
                // Slerp with Time.deltaTime as the fraction covers that share of the remaining
                // angle each frame, which eases in and never fully arrives. At 60 fps about 93% of
                // the starting gap is closed after 2.6 s, and about 97% after 3.5 s.
                Earth.transform.rotation = Quaternion.Slerp(Earth.transform.rotation, Quaternion.Euler(new Vector3(-83, 327, 33)), Time.deltaTime);
                timer += Time.deltaTime;
                // The time limit ends the turn, not reaching the target: 2.6 s here and 3.5 s for
                // each of the next two turns.
                if (timer > 2.6f)
                {
                    chibang.SetActive(false);
                    gartenAnim.Play("idle");
                    canRotate = false;
                    index = 2;
                    timer = 0f;
                }

            }
            if (index == 2)
            {
                Earth.transform.rotation = Quaternion.Slerp(Earth.transform.rotation, Quaternion.Euler(new Vector3(-16, 356, 1)), Time.deltaTime);
                timer += Time.deltaTime;
                if (timer > 3.5f)
                {
                    chibang.SetActive(false);
                    gartenAnim.Play("idle");
                    canRotate = false;
                    timer = 0f;
                    index = 3;
                }
            }
            if (index == 3)
            {
                Earth.transform.rotation = Quaternion.Slerp(Earth.transform.rotation, Quaternion.Euler(new Vector3(67, 350, -10)), Time.deltaTime);
                timer += Time.deltaTime;
                if (timer > 3.5f)
                {
                    chibang.SetActive(false);
                    gartenAnim.Play("idle");
                    canRotate = false;
                    timer = 0f;
                    index = 4;
                }
            }
        }
        // Runs once the third turn has ended and the channel-0 narration is done. The UI screen is
        // told the scene finished, the closing line plays, channel 1 stops, and index moves to 5,
        // which nothing handles.
        if (index == 4 && !script.IsPlaying(0))
        {
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
            script.PlayAudioClip(clips[4], 0);
            script.Stop(1);
            index = 5;
        }
    }
    /// <summary>
    /// Called through Invoke by name, so renaming it breaks the timed ring prompts.
    /// </summary>
    void ActiveRing()
    {
        ring.SetActive(true);
    }
    public override void ResetAll()
    {
        // Tells the UI screen the scene restarted before the intro plays again.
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
            script.PlayAudioClip(clips[5], 1, true);
            script.PlayAudioClip(clips[0], 0);
        }

        // Sets the tap count back to 1, shows the first prompt, and returns the Earth to its Start
        // rotation.
        index = 1;
        ring.SetActive(true);
        Earth.transform.localRotation = earthPreRotation;
        chibang.SetActive(false);
    }
    /// <summary>
    /// Passes the fix flag to the base class, then to a MoveModelToCamera on the parent if one
    /// exists.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }

}
