/*
 * Runs a road-crossing AR scene. cars[0] and cars[1] drive in opposite directions along the
 * scene's right vector and wrap back once cars[0] passes x = 16. Tapping lightBox swaps the lit
 * lights, moves the fences and sends cars[2] forward, and tapping the floor starts four characters
 * walking across. Per-frame flags drive all movement; the tap handler, the video-finished check
 * and position thresholds on cars[0] and anims[0] switch those flags, the hints and step changes.
 * Start stores the cars', characters' and roads' positions so that ResetAll can put them back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SafeToCrossTheRode : ARLogicBase
{
    /* 0 马路音效
    * 1 汽车音效
    * 2 人物最终音效
    * 3 背景音效
    * 4 旁白
    */
    public AudioClip[] clips;
    /// <summary>
    /// Hint rings; each ring's parent needs a BoxCollider, which is enabled and disabled together
    /// with the ring so that a hidden hint can't be hit. rings[4] is the floor hint.
    /// </summary>
    public GameObject[] rings;
    /// <summary>
    /// At least 16 entries are indexed. The start set is 1, 5, 9, 12, 3, 6, 10, 14 and the set
    /// after the light tap is 2, 7, 11, 15, 4, 8, 13, 0.
    /// </summary>
    public GameObject[] lights;
    public GameObject[] cars;
    /// <summary>
    /// Four characters: anims[0] and anims[1] move along +forward, anims[2] and anims[3] along
    /// -forward, and anims[0]'s local z gates every crossing phase.
    /// </summary>
    public Animator[] anims;
    public GameObject[] Fences;
    public GameObject[] Roads;//道路和草地运动

    /// <summary>
    /// Holds Roads[0] and Roads[1] only, so Roads must have exactly two entries.
    /// </summary>
    Vector3[] preRoadPos = new Vector3[2];//原来道路的位置。播完视频后复位

    bool roadCanMove = false;//道路控制运动
    bool carCanMoveleft = false;
    bool carCannMoveforward = false;
    bool PeoPleCanMove = false;
    /// <summary>
    /// Step state: 1 waits for the lightBox tap, 2 waits for the floor tap.
    /// </summary>
    int index = 1;

    GetMovieData MovieData = new GetMovieData();//播放视频
    /// <summary>
    /// Holds cars then characters: code indexes cars[0..2] and anims[0..3], so the seven slots are
    /// filled exactly.
    /// </summary>
    Vector3[] prePos = new Vector3[7];//小木鼠动画初始化位置数组

    //播视频脚本
    private PlayMovie plane;//播放小视频动画材质
    GameObject screen;

    Transform PlanePosition;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        screen = GameObject.Find("UIScreen(Clone)");

        PlanePosition = transform.parent.Find("PlanePosition");
    }

    void Start()
    {
        for (int i = 0; i < cars.Length; i++)
        {
            prePos[i] = cars[i].transform.position;
        }

        // The characters are stored after the cars; with 3 cars, anims[0] goes to prePos[3] and
        // anims[3] to prePos[6].
        for (int i = cars.Length; i < cars.Length + anims.Length; i++)
        {
            print(i + "     " + (i - cars.Length));
            prePos[i] = anims[i - cars.Length].transform.position;
        }

        for (int i = 0; i < Roads.Length; i++)
        {
            preRoadPos[i] = Roads[i].transform.position;
        }



        // A "Plane" child under the parent selects the video path; without it, the cars start
        // right away with clips[3] on slot 1.
        if (transform.parent.Find("Plane"))
        {
            hasMovie = true;
            plane = transform.parent.Find("Plane").GetComponent<PlayMovie>();
          
            
            // Video data is looked up by a fixed file name rather than by the parent's name.
            MovieData.GetData(GetMovieData.Jsoncontent, "BS0213MK2017VKPO.mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();  

        }
        else
        {
            script.PlayAudioClip(clips[3], 1, true);
            carCanMoveleft = true;
            carCannMoveforward = false;
        }
        // Every hint starts hidden and untappable.
        foreach (GameObject g in rings)
        {
            g.SetActive(false);
            g.transform.parent.GetComponent<BoxCollider>().enabled = false;
        }
        foreach (GameObject g in lights)
        {
            g.SetActive(false);
        }

        lights[1].SetActive(true);
        lights[5].SetActive(true);
        lights[9].SetActive(true);
        lights[12].SetActive(true);

        lights[3].SetActive(true);
        lights[6].SetActive(true);
        lights[10].SetActive(true);
        lights[14].SetActive(true);

        // Raises Fences[1] to local y 0.3 over 1 s; the light tap and ResetAll move the two fences
        // between 0.3 and -0.41.
        Fences[1].transform.DOLocalMoveY(0.3f, 1);
        foreach (Animator a in anims)
        {
            a.Play("idle");
        }
    }

    void Update()
    {
        if (hasMovie)
        {
            if (!isLose)
            {
                plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
            }
            else
            {
                plane.transform.rotation = PlanePosition.rotation;
                plane.transform.localPosition = PlanePosition.localPosition;
            }
        }

        //视频结束后回调
        if (hasMovie && plane.isFinish)
        {
            script.PlayAudioClip(clips[1], 0, false);
            carCanMoveleft = true;
            carCannMoveforward = false;
            PeoPleCanMove = false;

            script.PlayAudioClip(clips[3],1,true);
            plane.isFinish = false;
        }

        if (carCanMoveleft)
        {
            cars[0].GetComponent<Animator>().Play("move");
            cars[1].GetComponent<Animator>().Play("move");


            // Adds the scene's world right vector to localPosition, so the two cars move in
            // opposite directions at 0.9 units per second.
            cars[0].transform.localPosition += transform.right * Time.deltaTime * 0.9f;
            cars[1].transform.localPosition -= transform.right * Time.deltaTime * 0.9f;

            // Keeps the car sound going by replaying clips[1] whenever slot 0 is idle.
            if (!script.IsPlaying(0))
                script.PlayAudioClip(clips[1], 0, true);

        }
        if (carCannMoveforward)
        {
            cars[2].GetComponent<Animator>().Play("move");
            cars[2].transform.localPosition += transform.forward * Time.deltaTime * 0.9f;

        }

        if (PeoPleCanMove)
        {
            //动画上移
            for (int i = 2; i < 4; i++)
            {
                anims[i].transform.position -= transform.forward * Time.deltaTime * 0.3f;
            }
            for (int i = 0; i < 2; i++)
            {
                anims[i].transform.position += transform.forward * Time.deltaTime * 0.3f;
            }
        }

        if (roadCanMove)
        {
            //动画上移
            Roads[0].transform.position += transform.forward * Time.deltaTime * 0.3f;
            Roads[1].transform.position -= transform.forward * Time.deltaTime * 0.3f;
        }


        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Only accepted at step 1, and only while the hints are shown (see the cars[0]
                // range checks below). It hides all rings except rings[4], switches the light set,
                // swaps the fences and sends cars[2] forward.
                if (hit.collider.name == "lightBox"&&index==1)
                {
                    foreach (GameObject g in rings)
                    {
                        g.SetActive(false);
                        g.transform.parent.GetComponent<BoxCollider>().enabled = false;
                    }
                    rings[4].SetActive(true);
                    rings[4].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    carCannMoveforward = true;

                    foreach (GameObject g in lights)
                    {
                        g.SetActive(false);
                    }

                    lights[2].SetActive(true);
                    lights[7].SetActive(true);
                    lights[11].SetActive(true);
                    lights[15].SetActive(true);

                    lights[4].SetActive(true);
                    lights[8].SetActive(true);
                    lights[13].SetActive(true);
                    lights[0].SetActive(true);

                    Fences[0].transform.DOLocalMoveY(0.3f, 1);
                    Fences[1].transform.DOLocalMoveY(-0.41f, 1);

                    script.PlayAudioClip(clips[1], 0, false);
                    index = 2;
                }

                else if(hit.collider.name =="floor"&&index==2)
                {
                    rings[4].SetActive(false);

                    script.PlayAudioClip(clips[0], 0, false);
                    foreach (Animator a in anims)
                    {
                        a.Play("walk");
                    }
                    PeoPleCanMove = true;
                }

            }
        }


        // In the middle zone, -1.9 < z < 2, the animators play idle and the roads slide;
        // PeoPleCanMove stays true, so the characters keep translating. At 0.3 units per second
        // the 3.9-unit zone takes about 13 s.
        if (PeoPleCanMove && anims[0].gameObject.transform.localPosition.z > -1.9f && anims[0].gameObject.transform.localPosition.z < 2)//截停
        {
            foreach (Animator a in anims)
            {
                a.Play("idle");
            }
            roadCanMove = true;
        }

        // Between z 2 and 2.8 the walk resumes and the roads stop.
        if (anims[0].gameObject.transform.localPosition.z > 2 && anims[0].gameObject.transform.localPosition.z < 2.8f)//截停后向前走
        {
            PeoPleCanMove = true;
            foreach (Animator a in anims)
            {
                a.Play("walk");
            }
            roadCanMove = false;

        }
        // Finish: every animation idles, all movement flags clear, anims[0] is set to z = 2.81,
        // and the UI screen gets ReGame true.
        if (PeoPleCanMove && anims[0].gameObject.transform.localPosition.z >= 2.8f)
        {
            script.PlayAudioClip(clips[2], 0, false); 
            script.Stop(1);

            foreach (Animator a in anims)
            {
                a.Play("idle");
            }
            PeoPleCanMove = false;
            carCannMoveforward = false;
            carCanMoveleft = false;
            cars[0].GetComponent<Animator>().Play("idle");
            cars[1].GetComponent<Animator>().Play("idle");
            cars[2].GetComponent<Animator>().Play("idle");
            anims[0].gameObject.transform.localPosition = new Vector3(anims[0].gameObject.transform.localPosition.x, anims[0].gameObject.transform.localPosition.y, 2.81f);
            if (screen)
            {
                screen.SendMessage("ReGame", true);
            }
        }

        // At step 1, all hints except rings[4] are shown while cars[0] is outside 0.26..13.7.
        if (index == 1 &&carCanMoveleft&& (cars[0].transform.localPosition.x > 13.7f || cars[0].transform.localPosition.x < 0.26f))
        {
            foreach (GameObject g in rings)
            {
                g.SetActive(true);
                g.transform.parent.GetComponent<BoxCollider>().enabled = true;
            }
            rings[4].SetActive(false);
            rings[4].transform.parent.GetComponent<BoxCollider>().enabled = false;
        }

        // This runs after the show block, so in the overlap between 0.09 and 0.26 the hints end up
        // hidden: at x = 0.2 they are shown and then hidden in the same frame.
        if(cars[0].transform.localPosition.x< 13.7f && cars[0].transform.localPosition.x > 0.09f&&index == 1)
        {
            foreach (GameObject g in rings)
            {
                g.SetActive(false);
                g.transform.parent.GetComponent<BoxCollider>().enabled = false;
            }
        }

        // Past 13.7, the left-right loop is switched back on even at step 2, so cars[0] keeps
        // going until it wraps.
        if(cars[0].transform.localPosition.x > 13.7f)
        {
            carCanMoveleft = true;

        }

        // After the light tap, the left-right cars stop as soon as cars[0] is inside 0.26..13.7.
        if(cars[0].transform.localPosition.x > 0.26f&& index == 2&&cars[0].transform.localPosition.x < 13.7f)
        {
            carCanMoveleft = false;
            cars[0].GetComponent<Animator>().Play("idle");
            cars[1].GetComponent<Animator>().Play("idle");
        }

        // Beyond x = 16 both cars jump back to their Start positions.
        if(carCanMoveleft && cars[0].transform.localPosition.x > 16)
        {
            cars[0].transform.position = prePos[0];
            cars[1].transform.position = prePos[1];
        }
    }

    /// <summary>
    /// Sends ReGame false, restarts either the video or the car loop, and then restores the start
    /// lights, fences, hints, roads and every stored position.
    /// </summary>
    public override void ResetAll()
    {
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }

        if (hasMovie)
        {
            carCanMoveleft = false;
            carCannMoveforward = false;
            PeoPleCanMove = false;
            plane.gameObject.SetActive(true);
            // Applies the "Hide" layer under the parent's first child before the video replays.
            plane.SetAllLayer(transform.parent.GetChild(0), "Hide");
            plane.StartPlay();
            plane.videoPlay.Open();
            plane.videoPlay.Play();
        }
        else
        {
            carCanMoveleft = true;
            carCannMoveforward = false;
            PeoPleCanMove = false;

            script.PlayAudioClip(clips[3],1,true);
        }
        index = 1;
        roadCanMove = false;
        foreach (GameObject g in rings)
        {
            g.SetActive(false);
            g.transform.parent.GetComponent<BoxCollider>().enabled = false;
        }
        foreach (GameObject g in lights)
        {
            g.SetActive(false);
        }

        
        for (int i = 0; i < Roads.Length; i++)
        {
            Roads[i].transform.position = preRoadPos[i];
        }


        lights[1].SetActive(true);
        lights[5].SetActive(true);
        lights[9].SetActive(true);
        lights[12].SetActive(true);

        lights[3].SetActive(true);
        lights[6].SetActive(true);
        lights[10].SetActive(true);
        lights[14].SetActive(true);

        Fences[0].transform.DOLocalMoveY(-0.41f, 1);
        Fences[1].transform.DOLocalMoveY(0.3f, 1);

        foreach (Animator a in anims)
        {
            a.Play("idle");
        }

        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].transform.position = prePos[i];
        }

        for (int i = cars.Length; i < cars.Length + anims.Length; i++)
        {
            anims[i - cars.Length].transform.position = prePos[i];
        }


    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }

    /// <summary>
    /// Stops every clip the VoiceManager is playing when this object is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        script.StopAll();
        print("**************音乐暂停");
    }
}
