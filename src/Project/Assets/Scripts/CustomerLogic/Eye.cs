/*
 * Runs a tap-guided AR scene: an optional intro movie on a sibling Plane, then narration, then a
 * tap on the "machine" collider that sends the animated model through five chained walking legs,
 * then a tap on "juanjuanyang_01" that closes the scene. index holds the stage: 1 waiting for the
 * movie, 2 narration, 3 first ring shown, 4 walking, 5 second ring shown, 6 closing line, 0 done.
 * Each walking leg's flag hands off to the next. Narration plays on audio channel 0, and its end
 * is polled with IsPlaying(0). ResetAll restores poses captured in Start, so it relies on Start
 * having run.
 */
using UnityEngine;
using DG.Tweening;
public class Eye : ARLogicBase
{
    /// <summary>
    /// Indexed 0 to 4: 0 is the opening narration, 1 plays after the machine tap, 2 after the
    /// second tap, 3 is the closing line, and 4 is the clip sent to channel 1, which is stopped
    /// when the scene ends.
    /// </summary>
    public AudioClip[] clips;
    /// <summary>
    /// Two tap prompts: rings[0] marks the machine in stage 3 and rings[1] marks the model in stage
    /// 5.
    /// </summary>
    public GameObject[] rings;
    /// <summary>
    /// These lights are shown red while the model walks in and switched to green once it reaches
    /// the inner stop.
    /// </summary>
    public MeshRenderer[] lightMat;
    public GameObject glasses;
    bool turnRight = false;
    /// <summary>
    /// Local pose of the animated model, captured in Start; ResetAll puts it back so the walking
    /// legs start from the same place.
    /// </summary>
    Vector3 preSheepPos;
    Quaternion preSheepRotate;
    Animator sheepAnim;
    bool canMoveIn = false;
    bool canMoveOut = false;
    bool MoveToCenter1 = false;
    bool MoveToCenter2 = false;
    int index = 1;
    /// <summary>
    /// One-shot trigger: the final tap sets it, and it is cleared right after the move tween starts
    /// so the tween is not restarted every frame.
    /// </summary>
    bool ChangeModel;
    GetMovieData MovieData = new GetMovieData();
    Vector3 TransformPos;
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    void Awake()
    {
        sheepAnim = transform.Find("mesh/juanjuanyang_02").GetComponent<Animator>();
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }

    void Start()
    {
        turnRight = false;
        canMoveIn = false;
        canMoveOut = false;
        ChangeModel = false;
        // Captured before any tween moves the whole object, so ResetAll can undo the final
        // DOLocalMove.
        TransformPos = transform.localPosition;
        preSheepPos = sheepAnim.transform.localPosition;
        preSheepRotate = sheepAnim.transform.localRotation;
        index = 1;
        rings[1].SetActive(false);
        rings[0].SetActive(false);
        foreach (MeshRenderer m in lightMat)
        {
            m.gameObject.SetActive(false);
        }
        // A sibling named Plane means the scene opens with a movie and index stays 1 until
        // PlayMovie reports isFinish. Without one, the narration starts at once and index jumps to
        // 2.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            // Fills the inherited moviePosition and duration from the JSON content for this clip
            // before playback starts.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0215MK2017NJYU.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            sheepAnim.Play("talk");
            script.PlayAudioClip(clips[4], 1, true);
            script.PlayAudioClip(clips[0], 0);
            index = 2;
        }
    }

    void Update()
    {
        //开始影片
        if (hasMovie && !isLose)
        {
            // While tracking holds, the movie plane is pinned under its parent at a fixed local
            // offset; when isLose is set it follows the PlanePosition marker instead. Both
            // branches run every frame and override any other movement of the plane.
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
            // isFinish is consumed here so the intro runs once per movie end. The steps that
            // follow match Start's no-movie branch.
            plane.isFinish = false;
            sheepAnim.Play("talk");
            script.PlayAudioClip(clips[4], 1, true);
            script.PlayAudioClip(clips[0], 0);
            index = 2;
        }
        //开始动画
        if (index == 2 && !script.IsPlaying(0))
        {
            // Stage 2 to 3: the first ring appears only after the channel-0 narration has ended,
            // and that ring gates the machine tap.
            rings[0].SetActive(true);
            index = 3;
        }
        if (Input.GetMouseButtonDown(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                // Taps count only in the matching stage, so hitting the machine outside stage 3,
                // or the model outside stage 5, does nothing.
                if (hitInfo.collider.name == "machine" && index == 3)
                {
                    rings[0].SetActive(false);
                    foreach (MeshRenderer m in lightMat)
                    {
                        m.gameObject.SetActive(true);
                        m.material.color = Color.red;
                    }
                    sheepAnim.transform.rotation *= Quaternion.Euler(0, 90, 0);
                    turnRight = true;
                    script.PlayAudioClip(clips[1], 0);
                    index = 4;
                }
                if (hitInfo.collider.name == "juanjuanyang_01" && index == 5)
                {
                    rings[1].SetActive(false);
                    index = 6;
                    ChangeModel = true;
                    sheepAnim.Play("laugh");
                    script.PlayAudioClip(clips[2], 0);
                }
            }
        }
        if (ChangeModel)
        {
            // Starts a two-second DOTween move of the whole object to a fixed local point;
            // ResetAll kills it with DOKill before restoring TransformPos.
            transform.DOLocalMove(new Vector3(0, 0.427f, -0.761f), 2f);
            ChangeModel = false;
        }
        if (turnRight)
        {
            sheepAnim.Play("walk");
            // Each leg moves in world space along this object's axes, in units per second, but
            // each end test reads the model's local position. This leg walks forward at 1 unit/s
            // until local z passes 0.1.
            sheepAnim.transform.position += transform.forward * Time.deltaTime;
            if (sheepAnim.transform.localPosition.z > 0.1f)
            {
                // Snapping z to 0 discards the last frame's overshoot so the next leg starts from
                // a fixed coordinate.
                sheepAnim.transform.localPosition = new Vector3(sheepAnim.transform.localPosition.x, sheepAnim.transform.localPosition.y, 0f);
                sheepAnim.transform.rotation *= Quaternion.Euler(0, -90, 0);
                canMoveIn = true;
                turnRight = false;
            }
        }
        if (canMoveIn)
        {
            // The model climbs while moving in: 0.18 up for every 0.6 across, about 0.3 units of
            // rise per unit travelled, until local x drops below 0.3.
            sheepAnim.transform.position -= transform.right * Time.deltaTime * 0.6f;
            sheepAnim.transform.position += transform.up * Time.deltaTime * 0.18f;
            if (sheepAnim.transform.localPosition.x < 0.3f)
            {
                // x is set to 0.31, just past the 0.3 threshold, and the flag is cleared in the
                // same step so the check is not met again.
                sheepAnim.transform.localPosition = new Vector3(0.31f, sheepAnim.transform.localPosition.y, sheepAnim.transform.localPosition.z);
                canMoveIn = false;
                foreach (MeshRenderer m in lightMat)
                {
                    m.material.color = Color.green;
                }
                // A half turn sends the next leg back out, and the glasses are hidden at this
                // point.
                sheepAnim.transform.rotation *= Quaternion.Euler(0, 180, 0);
                canMoveOut = true;
                glasses.SetActive(false);
            }
        }
        if (canMoveOut)
        {
            sheepAnim.Play("walk");
            // The model moves out faster, 0.8 across and 0.18 down per second. With matching local
            // and world units, the 0.31 to 2.3 stretch takes about 2.5 s and drops about 0.45.
            sheepAnim.transform.position += transform.right * Time.deltaTime * 0.8f;
            sheepAnim.transform.position -= transform.up * Time.deltaTime * 0.18f;
            if (sheepAnim.transform.localPosition.x > 2.3f)
            {
                sheepAnim.transform.rotation *= Quaternion.Euler(0, 90, 0);
                canMoveOut = false;
                MoveToCenter1 = true;
            }
        }
        if (MoveToCenter1)
        {
            sheepAnim.Play("walk");
            // Walks back along -forward until local z is below -0.8; the last leg then walks along
            // -right until x is below 0.2, where the second ring appears.
            sheepAnim.transform.position -= transform.forward * Time.deltaTime;
            if (sheepAnim.transform.localPosition.z < -0.8f)
            {
                sheepAnim.transform.rotation *= Quaternion.Euler(0, 90, 0);
                MoveToCenter1 = false;
                MoveToCenter2 = true;
            }
        }
        if (MoveToCenter2)
        {
            sheepAnim.Play("walk");
            sheepAnim.transform.position -= transform.right * Time.deltaTime;
            if (sheepAnim.transform.localPosition.x < 0.2f)
            {
                sheepAnim.transform.rotation *= Quaternion.Euler(0, -90, 0);
                MoveToCenter2 = false;
                rings[1].SetActive(true);
                index = 5;
                sheepAnim.Play("idle");
            }
        }
        // The final stage waits for the laugh line on channel 0, tells the UI screen via
        // SendMessage that the scene is done, plays clips[3] and stops channel 1. It then parks
        // index at 0, a value no branch handles, so this runs once.
        if (index == 6 && !script.IsPlaying(0))
        {
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
            script.PlayAudioClip(clips[3], 0);
            script.Stop(1);
            index = 0;
        }
    }
    public override void ResetAll()
    {
        // The final move tween is stopped first; otherwise it would keep overwriting the restored
        // localPosition.
        transform.DOKill();
        turnRight = false;
        canMoveIn = false;
        canMoveOut = false;
        MoveToCenter1 = false;
        MoveToCenter2 = false;
        // Index returns to 1 and is raised to 2 below when there is no movie. The rings are hidden
        // after that, and rings[0] comes back once the restarted narration ends.
        index = 1;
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
            sheepAnim.Play("talk");
            script.PlayAudioClip(clips[0], 0);
            index = 2;
        }
        rings[0].SetActive(false);
        rings[1].SetActive(false);
        transform.localPosition = TransformPos;
        sheepAnim.transform.localPosition = preSheepPos;
        sheepAnim.transform.localRotation = preSheepRotate;
        foreach (MeshRenderer m in lightMat)
        {
            m.gameObject.SetActive(false);
        }
        glasses.SetActive(true);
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
