/*
 * Runs a timed AR story in numbered steps. After a pop-in and an opening animation the character
 * asks a question and a recording window opens. After that, taps on the character, a phone and a
 * watch each start a voiced scene. index holds the step and is moved on by taps, Invoke timers and
 * coroutines, while isSpeaking and canClick gate taps while a clip plays in audio slot 0. The UI
 * screen is found by name and sent ProgressBar, Skill2 and ReGame messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AR02_01OutingStory : ARLogicBase
{
    public GameObject[] Rings;
    public AudioClip[] clips;
    private Animation Anim;
    /// <summary>
    /// Replaced in Awake by the children of the animated model, so any inspector value is
    /// discarded.
    /// </summary>
    public GameObject[] objs;
    public Transform huatong;

    private GameObject dianhua;
    private GameObject police;
    private GameObject shoubiao;
    private GameObject map;

    /// <summary>
    /// Moved to fixed spots during the waiting scenes; PreFixedPos keeps its starting local
    /// position so it can be put back.
    /// </summary>
    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    private GameObject waitMother;
    public Material[] mat;

    /// <summary>
    /// Taps on the character count only while this is true: during recording, and after the reply
    /// clip has finished.
    /// </summary>
    private bool canClick = false;
    private int index = 0;
    /// <summary>
    /// Set when the reply clip starts; Update clears it and shows ring 0 once slot 0 is silent.
    /// </summary>
    private bool isSpeaking = false;


    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // Starts on slot 1 as soon as the object wakes, before Start's opening animation.
        script.PlayAudioClip(clips[7], 1, true);

        Anim = transform.Find("fk07_01").GetComponent<Animation>();
        objs = new GameObject[Anim.transform.childCount];


        dianhua = transform.Find("fk02_01_dianhua").gameObject;
        police = dianhua.transform.Find("fk02_01_dianhua_02").gameObject;

        shoubiao = transform.Find("fk02_01_shoubiao/fk02_01_shoubiao_00").gameObject;
        map = shoubiao.transform.parent.Find("map").gameObject;

        FixedPostion = transform.parent.parent.Find("FixdedPosition");


        waitMother = transform.Find("wait").gameObject;

        // Every child starts hidden. Start and ResetAll show index 13 again, so the model needs at
        // least 14 children.
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = Anim.transform.GetChild(i).gameObject;
            objs[i].SetActive(false);
        }
        PreFixedPos = FixedPostion.localPosition;
    }

    void Start()
    {
        waitMother.SetActive(false);
        huatong.gameObject.SetActive(false);

        police.SetActive(true);
        dianhua.SetActive(false);
        shoubiao.SetActive(false);
        map.SetActive(false);

        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);

        for (int i = 0; i < Rings.Length; i++)
        {
            Rings[i].SetActive(false);
        }

        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        canClick = false;
        index = 0;
        // Pop-in: the model starts 0.1 lower and squashed to a tenth of its height, then both
        // tween back over 1 second with an overshooting ease.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1f, 0.1f, 1f);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);
        transform.DOScaleY(1f, 1f).SetEase(Ease.OutBack);

        Anim.Play("kaichang");

        // Question then schedules StartRecord, so recording opens 2.2 + 14 = 16.2 seconds after
        // Start.
        Invoke("Question", 2.2f);
    }

    void Question()
    {

        Anim.Play("fk07_talk");
        objs[5].SetActive(false);
        script.PlayAudioClip(clips[0], 0, false);

        Invoke("StartRecord", 14f);
    }


    void Update()
    {


        // Takes a mouse press or the end of the first touch, but the ray is always built from
        // Input.mousePosition.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "juanjuanyang_01" && canClick)
                {
                    // After the reply clip (index 2), a tap on the character starts the first
                    // scene sequence.
                    if (index == 2)
                    {
                        Rings[0].SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }

                    // During recording (index 0), a tap sends Skill2 true to the screen. Index 1
                    // then ignores further character taps until EndRecord or Skill sets index 2.
                    if (index == 0)
                    {
                        GameObject screen = GameObject.Find("UIScreen(Clone)");
                        if (screen)
                        {
                            screen.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }

                }

                // Phone tap; it is accepted only after ShowAnimation2 has set index 5.
                if (hit.transform.name == "fk02_01_dianhua_00" && index == 5)
                {
                    script.PlayAudioClip(clips[9], 0, false);
                    // Moves the fixed transform to the waiting spot and shows the waiting object
                    // with the second material.
                    FixedPostion.localPosition = new Vector3(-1.7f, 0.66f, -1.1f);
                    waitMother.SetActive(true);
                    waitMother.GetComponent<Renderer>().material = mat[1];
                    Rings[1].SetActive(false);
                    index = 6;
                    StartCoroutine("ShowAnimation3");

                }

                // Watch tap; it is accepted only after ShowAnimation3 has set index 7, and EndGame
                // follows 5 seconds later.
                if (hit.transform.name == "fk02_01_shoubiao_00" && index == 7)
                {
                    shoubiao.SetActive(false);
                    script.PlayAudioClip(clips[10], 0, false);
                    map.SetActive(true);
                    Rings[2].SetActive(false);
                    index = 8;
                    Invoke("EndGame", 5f);
                }
            }
        }

        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Rings[0].SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        // Index 3 lasts at most one frame. Index 4 is the idle value while ShowAnimation1 and
        // ShowAnimation2 run, so character taps are ignored then.
        if (index == 3)
        {
            index = 4;
        }
    }

    void StartRecord()
    {
        canClick = true;


        huatong.gameObject.SetActive(true);
        objs[11].SetActive(false);

        Anim.Play("fk07_dihuatong");
        Anim.PlayQueued("fk07_xunhuan");

        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ProgressBar", true);
        }

        // Timers count from the start of recording: NoVoice at 30 s, TimeDown at 54 s and
        // EndRecord at 60 s. With recording opening 16.2 s after Start, these land at 46.2, 70.2
        // and 76.2 s.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    /// <summary>
    /// Plays a prompt clip 30 seconds into recording and sends Skill2 true, the same message a tap
    /// during recording sends.
    /// </summary>
    public void NoVoice()
    {
        script.PlayAudioClip(clips[11], 0, false);

        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("Skill2", true);
        }
    }


    /// <summary>
    /// Closes recording when the 60 s timer fires; Skill runs the same steps when it is called from
    /// outside.
    /// </summary>
    void EndRecord()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("Skill2", false);
            screen.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;

        Anim.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;

        // With no argument, CancelInvoke drops every pending Invoke on this component, so NoVoice
        // and TimeDown no longer fire.
        CancelInvoke();
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0, false);
    }

    /// <summary>
    /// Timeline: clip 3 after 1 s, then the waiting object 5.5 s later. ShowAnimation2 then hides
    /// it after 5 s, shows the phone, and enables the phone tap 3 s later, about 14.5 s after the
    /// tap in all.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);
        yield return new WaitForSeconds(5.5f);

        waitMother.SetActive(true);
        waitMother.GetComponent<Renderer>().material = mat[0];
        FixedPostion.localPosition = new Vector3(-1.7f, 0.66f, -1.1f);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(5);
        waitMother.SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        script.PlayAudioClip(clips[4], 0, false);
        dianhua.SetActive(true);
        yield return new WaitForSeconds(3);
        index = 5;
        Rings[1].SetActive(true);
    }

    /// <summary>
    /// Waits 10 s, then stops slot 0, shows the watch and moves the fixed transform to the other
    /// side. The watch tap is enabled 5 s after that.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(10);
        waitMother.SetActive(false);
        script.Stop(0);

        shoubiao.SetActive(true);
        FixedPostion.localPosition = new Vector3(1.49f, 0.66f, -1.1f);
        script.PlayAudioClip(clips[5], 0, false);
        yield return new WaitForSeconds(5);
        index = 7;
        Rings[2].SetActive(true);
    }

    /// <summary>
    /// Stops pending timers and coroutines so no later step runs after the end, then plays the
    /// closing clip and sends ReGame true.
    /// </summary>
    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Same steps as EndRecord: ends recording early, hides the progress bar, starts the reply clip
    /// and cancels the 30, 54 and 60 s timers.
    /// </summary>
    public override void Skill()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("Skill2", false);
            screen.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;

        Anim.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;

        CancelInvoke();
    }


    /// <summary>
    /// Restores the layout Start sets up and restarts the Question chain. Unlike Start, it runs no
    /// pop-in tween, and Awake's slot 1 clip is not replayed.
    /// </summary>
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        for (int i = 0; i < Rings.Length; i++)
        {
            Rings[i].SetActive(false);
        }
        huatong.gameObject.SetActive(false);

        police.SetActive(true);
        dianhua.SetActive(false);
        shoubiao.SetActive(false);
        map.SetActive(false);

        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);

        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        Anim.Play("kaichang");

        Invoke("Question", 2.2f);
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
