/*
 * Runs a tap-driven AR scene. An optional intro movie plays first. Then tapping one character and
 * after that the ar16_zhaoxiangji object moves the step counter along, moves the model, swaps
 * highlight rings and plays voice clips. Finally the photo light flashes and the UI screen gets
 * ReGame. Update drives everything from three things: the counter, the movie plane's finish flag
 * and whether audio slot 0 is still playing. ResetAll puts the scene back to its start state for a
 * replay.
 */
using UnityEngine;
using EasyAR;
using DG.Tweening;

public class TakePhoto : ARLogicBase
{
    /// <summary>
    /// Set by the second tap and cleared by Update in the same frame, so TakePhotos is scheduled
    /// once per tap.
    /// </summary>
    private bool appear = false;
    public AudioClip[] clips;
    public GameObject[] rings;
    public Animator[] anims;
    public GameObject photo;
    private Light photoLight;
    /// <summary>
    /// Update moves it on to 4 once the closing clip starts, so the end handling runs only once.
    /// </summary>
    private int index = 0;//0代表还没做任务1，1代表做完任务1，2代表开始任务2 3代表任务2完成
    private PlayMovie plane;
    private GameObject screen;
    /// <summary>
    /// Raised by the first tap and cleared later in the same Update, where the move toward the
    /// fixed viewing position starts.
    /// </summary>
    private bool ChangeModel = false;
    private GetMovieData MovieData = new GetMovieData();
    /// <summary>
    /// Local position captured in Start; the first tap's delayed tween brings the model back here.
    /// </summary>
    private Vector3 TransformPos;

    private Transform PlanePosition;
    private void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        photoLight = photo.GetComponentInChildren<Light>();
        screen = GameObject.Find("UIScreen(Clone)");
        PlanePosition = transform.parent.Find("PlanePosition");

    }

    void Start()
    {

        photo.SetActive(false);
        TransformPos = transform.localPosition;

        foreach (var item in rings)
        {
            item.SetActive(false);
        }

        rings[0].SetActive(true);

        // A sibling named Plane means the intro movie runs first; without one the scene starts
        // straight at step 1.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();

            // Reads this clip's start position and duration from the shared JSON and gives both to
            // the player before it starts.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0216MK2017FGHJ.mp4", "zhuxiaopang", out moviePosition, out duration);

            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);

            foreach (var item in anims)
            {
                item.Play("laugh");
            }
            index = 1;
        }

    }

    void Update()
    {
        // The plane is re-pinned every frame. While isLose is false it sits at a fixed local
        // offset with zero rotation; while isLose is set it copies PlanePosition's rotation and
        // local position.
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

        if (hasMovie && plane.isFinish == true)
        {
            // Clearing the flag first makes this block run once per movie end.
            plane.isFinish = false;
            script.PlayAudioClip(clips[4], 1, true);
            foreach (var item in anims)
            {
                item.Play("laugh");
            }
            index = 1;
        }


        // A tap counts only if the collider name and the current step both match, so taps out of
        // order or on other objects do nothing.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "tumeimei_01" && index == 1)
                {
                    ChangeModel = true;
                    rings[0].SetActive(false);
                    anims[0].Play("talk");
                    script.PlayAudioClip(clips[0], 0, false);
                    // The return tween waits 6 seconds, so the 2-second move started below in this
                    // same frame runs first. Ring 1 appears when the return ends, about 8 seconds
                    // after the tap.
                    transform.DOLocalMove(TransformPos, 2f).SetDelay(6).OnComplete(() =>
                    {
                        rings[1].SetActive(true);
                    }
                    );
                    index = 2;
                }

                if (hit.collider.name == "ar16_zhaoxiangji" && index == 2)
                {
                    rings[1].SetActive(false);
                    photo.SetActive(true);
                    appear = true;
                    script.Stop(0);
                    script.PlayAudioClip(clips[1], 0, false);
                    index = 3;
                }
            }
        }

        if (appear)
        {
            // The flash comes 0.8 seconds after the tap.
            Invoke("TakePhotos", 0.8f);
            appear = false;
        }


        if (ChangeModel)
        {
            transform.DOLocalMove(new Vector3(-0.0258f, 0.39f, -0.736f), 2f);
            ChangeModel = false;
        }

        // Fires once the second tap's clip has stopped in slot 0; setting index to 4 keeps it from
        // repeating.
        if (index == 3 && !script.IsPlaying(0))
        {
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
            script.PlayAudioClip(clips[3], 0, false);
            script.Stop(1);
            index = 4;
        }
        // While the scene waits for a tap, the prompt clip restarts whenever slot 0 is silent.
        if ((index == 1 || index == 2) && !script.IsPlaying(0))
        {
            script.PlayAudioClip(clips[2], 0, true);
        }
    }

    public void TakePhotos()
    {
        // t is deltaTime times 30. At 60 frames per second t is about 0.5, giving 1.5 - 2.5 * 0.5
        // = 0.25, which the check below sets to 0. Results of 1 or more are kept as they are.
        photoLight.intensity = Mathf.Lerp(1.5f, -1f, Time.deltaTime * 30);
        if (photoLight.intensity < 1)
        {
            photoLight.intensity = 0;
        }
    }

    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        // With a movie, step 0 waits for the plane's finish flag; without one, the laugh loop
        // restarts at step 1 just as in Start.
        if (hasMovie)
        {
            plane.gameObject.SetActive(true);
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
            index = 0;
        }
        else
        {
            script.PlayAudioClip(clips[4], 1, true);
            foreach (var item in anims)
            {
                item.Play("laugh");
            }
            index = 1;
        }
        foreach (var item in rings)
        {
            item.SetActive(false);
        }

        rings[0].SetActive(true);
        photo.SetActive(false);
        // Brings the light back to a visible level after the flash set it to 0.
        photoLight.intensity = 2;
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera script = transform.parent.GetComponent<MoveModelToCamera>();

        // The parent may have no MoveModelToCamera; then only the base handling runs.
        if (script)
        {
            script.SetFix(fix);
        }
    }

    public void OnDestroy()
    {
        // Stops every audio slot so no clip keeps playing after the scene is destroyed.
        script.StopAll();
        print("**************音乐暂停");
    }
}
