/*
 * Scripts an AR scene in stages: the cars drive in, a tap on "Line001" brings in the father model,
 * a tap on "zhuxiaopang_01" shrinks the first car, and the father then walks off to end the scene.
 * index moves from 1 to 6: 1 waits for the first tap, 2 is narration, 3 shows the second prompt, 4
 * is the timed car shrink, 5 is the father leaving, and 6 is finished. Some checks in Update, such
 * as car arrival and the father's exit, read positions and Animator states directly rather than
 * index. Start records every pose that ResetAll later restores.
 */
using UnityEngine;
using DG.Tweening;
public class StopCar : ARLogicBase
{
    public AudioClip[] clips;
    public GameObject[] rings;
    /// <summary>
    /// All cars move together while StartToMove is set; only cars[0] is tested for arrival and
    /// later shrunk and hidden.
    /// </summary>
    public Animator[] cars;
    public GameObject ZhuFather;
    public GameObject FatherPhoto;
    bool StartToMove = false;
    bool fatherMove;
    int index = 1;
    /// <summary>
    /// Holds two positions, so cars must have at most two entries for the loops in Start and
    /// ResetAll.
    /// </summary>
    Vector3[] carsPrePos = new Vector3[2];
    Vector3 car0PreScale;
    Vector3 zhuFatherPrePos;
    Quaternion zhuFatherPreRotation;
    Vector3 xiaopangPrePos;
    Quaternion xiaopangPreRotation;
    Animator fatherAnim;
    Animator xiaoPangAnim;
    PlayMovie plane;
    GameObject screen;
    Transform PlanePosition;
    /// <summary>
    /// Seconds spent in stage 4 before the car shrinks and the next line plays.
    /// </summary>
    float waitTimer = 0;
    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        fatherAnim = transform.Find("mesh/zhubaba_01").GetComponent<Animator>();
        xiaoPangAnim = transform.Find("mesh/ar11_zhuxiaopang01").GetComponent<Animator>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");
    }
    void Start()
    {
        for (int i = 0; i < cars.Length; i++)
        {
            carsPrePos[i] = cars[i].transform.localPosition;
        }
        car0PreScale = cars[0].transform.localScale;
        zhuFatherPrePos = ZhuFather.transform.localPosition;
        zhuFatherPreRotation = ZhuFather.transform.localRotation;
        xiaopangPrePos = xiaoPangAnim.transform.localPosition;
        xiaopangPreRotation = xiaoPangAnim.transform.localRotation;
        FatherPhoto.SetActive(true);
        ZhuFather.SetActive(false);
        foreach (GameObject r in rings)
        {
            r.SetActive(false);
        }
        // With a sibling Plane the cars wait for the movie to finish; otherwise they start driving
        // at once, with the intro narration on channel 0 and clips[5] on channel 1.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0210MK2017CGKL.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            StartToMove = true;
            xiaoPangAnim.Play("NaoTou");
            script.PlayAudioClip(clips[3], 0);
        }
        index = 1;
    }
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
            plane.isFinish = false;
            script.PlayAudioClip(clips[5], 1, true);
            script.PlayAudioClip(clips[3], 0);
            StartToMove = true;
        }
        //开始动画
        if (Input.GetMouseButtonDown(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                // The first tap hides FatherPhoto and rings[0], plays fachou on the father and
                // starts his forward walk.
                if (hitInfo.collider.name == "Line001" && index == 1)
                {
                    FatherPhoto.SetActive(false);
                    rings[0].SetActive(false);
                    fatherAnim.Play("fachou");
                    fatherMove = true;
                    xiaoPangAnim.Play("Talk");
                    script.PlayAudioClip(clips[0], 0);
                    index = 2;
                }

                // The second tap counts only after the first tap's line has ended (stage 3);
                // ToRotate turns both models 3 s later.
                if (hitInfo.collider.name == "zhuxiaopang_01" && index == 3)
                {
                    rings[1].SetActive(false);
                    xiaoPangAnim.Play("ToSmall");
                    script.PlayAudioClip(clips[1], 0);
                    Invoke("ToRotate", 3f);
                    index = 4;
                }
            }
        }
        // Shows the second prompt once the channel-0 line from the first tap has finished.
        if (index == 2 && !script.IsPlaying(0))
        {
            rings[1].SetActive(true);
            index = 3;
        }
        if (StartToMove)
        {
            foreach (Animator a in cars)
            {
                a.Play("move");
                // The cars advance along this object's right axis at 1 unit per second in world
                // space.
                a.transform.position += transform.right * Time.deltaTime;
            }
        }
        // The arrival test runs every frame whether or not StartToMove is set. Snapping cars[0]
        // back to -0.1 keeps its local x below 0, so the block fires once per arrival; it then
        // reveals ZhuFather and the first prompt.
        if (cars[0].transform.localPosition.x > 0)
        {
            cars[0].transform.localPosition = new Vector3(-0.1f, cars[0].transform.localPosition.y, cars[0].transform.localPosition.z);
            StartToMove = false;
            foreach (Animator a in cars)
            {
                a.Play("idle");
            }
            ZhuFather.SetActive(true);
            xiaoPangAnim.Play("NaoTou");
            rings[0].SetActive(true);
        }

        if (index == 4)
        {
            // After 2 s in stage 4 the first car starts a 1 s DOTween shrink to 0.1. Once the
            // channel-0 line has also ended, the car is hidden, the father plays PutIn and the
            // next clip starts.
            waitTimer += Time.deltaTime;
            if (waitTimer > 2f && cars[0].transform.localScale.z != 0.1f)
            {
                cars[0].transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 1f);
            }
            if (waitTimer > 2f && !script.IsPlaying(0))
            {
                fatherAnim.Play("PutIn");
                cars[0].gameObject.SetActive(false);
                script.PlayAudioClip(clips[2], 0);
                index = 5;
                waitTimer = 0;
            }
        }
        if (fatherMove)
        {
            // The father walks forward at 1 unit/s until his local z passes 0.8.
            fatherAnim.transform.position += transform.forward * Time.deltaTime;
            if (fatherAnim.transform.localPosition.z > 0.8f)
            {
                fatherMove = false;
            }
        }
        // No Play call in this class starts walk or Walk; these moves follow whatever state each
        // Animator reports.
        if (fatherAnim.GetCurrentAnimatorStateInfo(0).IsName("walk") && index == 5)
        {
            fatherAnim.transform.position += transform.right * Time.deltaTime;
        }
        if (xiaoPangAnim.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
        {
            xiaoPangAnim.transform.position += transform.right * Time.deltaTime;
        }
        // Ending: once the father passes local x 2.5 he is clamped to 2.49, so the check fails on
        // the next frame. The UI screen is told the scene finished, both models go idle, the
        // closing clip plays and channel 1 stops.
        if (fatherAnim.transform.localPosition.x > 2.5f)
        {
            fatherAnim.transform.localPosition = new Vector3(2.49f, fatherAnim.transform.localPosition.y, fatherAnim.transform.localPosition.z);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
            fatherAnim.Play("idle");
            xiaoPangAnim.Play("idle");
            script.PlayAudioClip(clips[4], 0);
            script.Stop(1);
            index = 6;

        }
    }

    /// <summary>
    /// Invoked by name 3 s after the second tap. The turns are relative to the current rotation:
    /// -90° about Y on the small model and +90° on the father.
    /// </summary>
    void ToRotate()
    {
        xiaoPangAnim.transform.rotation *= Quaternion.Euler(new Vector3(0, -90, 0));
        fatherAnim.transform.rotation *= Quaternion.Euler(new Vector3(0, 90, 0));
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
            script.PlayAudioClip(clips[5], 1, true);
            StartToMove = true;
            xiaoPangAnim.Play("NaoTou");
            script.PlayAudioClip(clips[3], 0);
        }
        // Reset brings cars[0] back into view, restores the positions and scale from Start, and
        // hides ZhuFather and the prompts so the arrival sequence can play again.
        index = 1;
        cars[0].gameObject.SetActive(true);
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].transform.localPosition = carsPrePos[i];
        }
        cars[0].transform.localScale = car0PreScale;
        ZhuFather.transform.localPosition = zhuFatherPrePos;
        ZhuFather.transform.localRotation = zhuFatherPreRotation;
        xiaoPangAnim.transform.localPosition = xiaopangPrePos;
        xiaoPangAnim.transform.localRotation = xiaopangPreRotation;
        FatherPhoto.SetActive(true);
        ZhuFather.SetActive(false);
        foreach (GameObject r in rings)
        {
            r.SetActive(false);
        }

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
    /// <summary>
    /// Used in Start to look up the movie's position and duration. Field initialisers run when the
    /// component is constructed, before Awake, so the object is ready by then.
    /// </summary>
    GetMovieData MovieData = new GetMovieData();

}
