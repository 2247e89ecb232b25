/*
 * Runs a tap-to-play AR scene in which four animal models each trigger a segment of one shared
 * video on a plane, and the round ends after four segments have finished. Start caches the
 * animators, points the video player at an absolute file under persistentDataPath, creates a
 * prompt source and a looping background source, and starts WaitTime, which unlocks the animals
 * after five seconds. Update handles the clicks; the Click* methods look up a start position and
 * duration and open the video. Update then seeks, plays and times the clip, while the *PlayEnd
 * handlers and ExitPlay close it and count it. ResetAll and PlayAgain return every flag, hint and
 * counter to its starting state.
 */
using UnityEngine;
using System.Collections;

public class CampAR : ARLogicBase
{
    /// <summary>
    /// Global click gate. A click clears it while a clip plays, and the end paths set it again;
    /// IsPlayAgain clears it for good once the round is over.
    /// </summary>
    private bool isPlaying = true;
    /// <summary>
    /// Per-animal locks, where true blocks a click on that animal. They start true and WaitTime
    /// clears them five seconds in, so nothing responds at first. A click sets its lock back to
    /// true, so each animal plays at most once per round.
    /// </summary>
    private bool zhu = true;
    private bool miao = true;
    private bool shapi = true;
    private bool tu = true;
    //可触发的动物
    public GameObject zhuxiaopang;
    public GameObject shaxiaopi;
    public GameObject tumeimei;
    public GameObject miaoxiaomei;
    public GameObject CommonPlane;



    public GameObject zhishiZhu;
    public GameObject zhishiShaPi;
    public GameObject zhishiTu;
    public GameObject zhishiMiao;

    /// <summary>
    /// clickClip is the prompt that WaitTime plays two seconds after a start; againplay is played
    /// once a round of four clips has finished.
    /// </summary>
    public AudioClip clickClip;
    public AudioClip bgClip;
    public AudioClip againplay;

    /// <summary>
    /// audCamp carries the one-shot prompts, and audBg carries the looping background music. audBg
    /// drops to 0.1 while a clip plays and returns to 0.5 on every end path.
    /// </summary>
    AudioSource audCamp;
    AudioSource audBg;

    Animator aniZhu;
    Animator aniShapi;
    Animator aniTu;
    Animator aniMiao;

    EasyAR.VideoPlayerBaseBehaviour CommonVideo;

    /// <summary>
    /// Counts the clips that have finished in the current round; IsPlayAgain ends the round when
    /// this reaches 4.
    /// </summary>
    int time = 0;
    void Start()
    {
        aniZhu = zhuxiaopang.GetComponent<Animator>();
        aniShapi = shaxiaopi.GetComponent<Animator>();
        aniTu = tumeimei.GetComponent<Animator>();
        aniMiao = miaoxiaomei.GetComponent<Animator>();

        CommonVideo = CommonPlane.GetComponent<EasyAR.VideoPlayerBaseBehaviour>();
        // All four animals use this one file; each plays only its own segment, chosen by the
        // position and duration that MovieData.GetData returns.
        CommonVideo.Path = Application.persistentDataPath + "/AR/BS0112MK2016BIKL.mp4";
        CommonVideo.Storage = EasyAR.StorageType.Absolute;
        CommonPlane.SetActive(false);

        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        // sources[0] becomes the prompt channel and sources[1] the background channel.
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        audCamp = sources[0];
        audBg = sources[1];

        audBg.clip = bgClip;
        audBg.loop = true;
        audBg.Play();
        audBg.volume = 0.5f;

        // Started by name; ResetAll's StopAllCoroutines cancels it if a reset comes before the
        // animals unlock.
        StartCoroutine("WaitTime");
    }

    //加固定的方法
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // transform.parent must exist, or this throws; the MoveModelToCamera call is skipped when
        // the parent has no such component.
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }

    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(2f);
        audCamp.clip = clickClip;
        audCamp.Play();
        yield return new WaitForSeconds(3f);
        // Reached five seconds after a start (2 s + 3 s). Only from here can a click on an animal
        // pass the lock check in Update.
        zhu = false;
        miao = false;
        shapi = false;
        tu = false;
    }


    void PlayMovieAtPos()
    {
        // The player is only opened here; Update keeps retrying Seek while isOpen is set, and
        // plays the clip once the seek succeeds.
        CommonPlane.SetActive(true);
        CommonVideo.Open();
        isOpen = true;
        // Resets the elapsed-time counter that Update compares against duration, so a new clip is
        // timed from zero.
        timer = 0f;
    }

    void ClickZhu()
    {
        // Hides this animal's hint marker the first time it is tapped; PlayAgain shows every
        // marker again.
        if (zhishiZhu.activeSelf)
        {
            zhishiZhu.SetActive(false);
        }
        isPlaying = false;
        aniZhu.Play("talk_01");
        // The out parameters receive this animal's start offset and length within the shared
        // video, looked up from the loaded JSON by the animal's key.
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "zhuxiaopang", out moviePosition, out duration);
        PlayMovieAtPos();
        Debug.Log("ClickZhu猪");
    }
    void ClickPi()
    {
        if (zhishiShaPi.activeSelf)
        {
            zhishiShaPi.SetActive(false);
        }
        isPlaying = false;
        aniShapi.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "shapi", out moviePosition, out duration);
        PlayMovieAtPos();
        Debug.Log("ClickPi沙皮");
    }
    void ClickTu()
    {
        if (zhishiTu.activeSelf)
        {
            zhishiTu.SetActive(false);
        }
        isPlaying = false;
        aniTu.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "tumeimei", out moviePosition, out duration);
        PlayMovieAtPos();
        Debug.Log("ClickTu兔");
    }
    void ClickMiao()
    {
        if (zhishiMiao.activeSelf)
        {
            zhishiMiao.SetActive(false);
        }
        isPlaying = false;
        aniMiao.Play("talk_01");
        MovieData.GetData(GetMovieData.Jsoncontent, "BS0112MK2016BIKL.mp4", "miaoxiaomei", out moviePosition, out duration);
        PlayMovieAtPos();
        Debug.Log("ClickMiao猫");
    }

    /// <summary>
    /// Runs four seconds after the fourth clip ends: it tells the UI screen to offer a replay and
    /// plays the againplay prompt.
    /// </summary>
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
        audCamp.clip = againplay;
        audCamp.Play();
    }
    public override void ResetAll()
    {
        // The replay offer is withdrawn first, so a reset during the four-second wait leaves no
        // replay UI behind.
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        // Cancels any pending WaitTime or WaitPlay before PlayAgain starts a fresh WaitTime.
        StopAllCoroutines();
        CommonVideo.Stop();
        CommonVideo.Close();
        CommonPlane.SetActive(false);
        // Clearing this stops Update from timing out a clip that was interrupted by the reset.
        isPlayingAtPos = false;
        audBg.volume = 0.5f;
        PlayAgain();
    }

    void PlayAgain()
    {
        time = 0;
        isPlaying = true;
        StartCoroutine("WaitTime");
        // The markers and locks go back to their start values. The locks stay true until the new
        // WaitTime clears them five seconds later.
        zhishiZhu.SetActive(true);
        zhishiShaPi.SetActive(true);
        zhishiTu.SetActive(true);
        zhishiMiao.SetActive(true);
        zhu = true;
        miao = true;
        shapi = true;
        tu = true;
    }

    /// <summary>
    /// Called before each subscription, so at most one of the four ready handlers is attached at a
    /// time. Removing a handler that is not attached has no effect.
    /// </summary>
    void ClearEvent()
    {
        CommonVideo.VideoReadyEvent -= MiaoPlayReady;
        CommonVideo.VideoReadyEvent -= ShapiPlayReady;
        CommonVideo.VideoReadyEvent -= TuPlayReady;
        CommonVideo.VideoReadyEvent -= ZhuPlayReady;
    }
    /// <summary>
    /// time reaches 4 only after four ended clips, for example one per animal. The round then locks
    /// all clicks and schedules WaitPlay for four seconds later.
    /// </summary>
    void IsPlayAgain(int time)
    {
        if (time == 4)
        {
            isPlaying = false;
            StartCoroutine(WaitPlay(4f));
        }
    }
    /// <summary>
    /// Shared by the player's end path and by ExitPlay, which passes null for both arguments. It
    /// restores the volume, closes the player, sets the animator bool back, and counts one finished
    /// clip.
    /// </summary>
    void MiaoPlayEnd(object sender, System.EventArgs e)
    {
        audBg.volume = 0.5f;
        CommonPlane.SetActive(false);
        isPlaying = true;
        CommonVideo.Stop();
        CommonVideo.Close();
        aniMiao.SetBool("Miao", true);
        time++;
        IsPlayAgain(time);
        Debug.Log("MiaoPlayEnd猫");
    }
    void ZhuPlayEnd(object sender, System.EventArgs e)
    {
        audBg.volume = 0.5f;
        CommonVideo.Stop();
        CommonVideo.Close();
        isPlaying = true;
        aniZhu.SetBool("Zhu", true);
        CommonPlane.SetActive(false);
        time++;
        IsPlayAgain(time);
        Debug.Log("ZhuPlayEnd猪");
    }
    void ShapiPlayEnd(object sender, System.EventArgs e)
    {
        audBg.volume = 0.5f;
        CommonVideo.Stop();
        CommonVideo.Close();
        isPlaying = true;
        aniShapi.SetBool("Shapi", true);
        CommonPlane.SetActive(false);
        time++;
        IsPlayAgain(time);

        Debug.Log("ShapiPlayEnd沙皮");
    }
    void TuPlayEnd(object sender, System.EventArgs e)
    {
        audBg.volume = 0.5f;
        CommonPlane.SetActive(false);
        CommonVideo.Stop();
        CommonVideo.Close();
        isPlaying = true;
        aniTu.SetBool("Tu", true);
        time++;
        IsPlayAgain(time);
        Debug.Log("TuPlayEnd兔");
    }

    /// <summary>
    /// Ready handlers re-assert the lock of the animal whose clip is loading, so that animal cannot
    /// be restarted while its clip is open.
    /// </summary>
    void ZhuPlayReady(object sender, System.EventArgs e)
    {
        zhu = true;
    }

    void ShapiPlayReady(object sender, System.EventArgs e)
    {
        shapi = true;
    }

    void MiaoPlayReady(object sender, System.EventArgs e)
    {
        miao = true;
    }
    void TuPlayReady(object sender, System.EventArgs e)
    {
        tu = true;
    }


    /// <summary>
    /// Update calls this with the name of every collider a click hits; only the four exit names
    /// act. Each one ends its animal's clip through the matching end handler, which increments
    /// time. It then clears isPlayingAtPos, so Update's timer does not count the same clip a second
    /// time.
    /// </summary>
    public void ExitPlay(string name)
    {
        if (name == "MiaoExit")
        {

            CommonPlane.SetActive(false);
            isPlaying = true;
            CommonVideo.Stop();
            aniMiao.SetBool("Miao", true);
            MiaoPlayEnd(null, null);
            isPlayingAtPos = false;
            Debug.Log("MiaoExit猫");
        }
        else if (name == "TuExit")
        {

            CommonPlane.SetActive(false);
            CommonVideo.Stop();
            isPlaying = true;
            aniTu.SetBool("Tu", true);
            TuPlayEnd(null, null);
            isPlayingAtPos = false;
            Debug.Log("TuExit兔");
        }
        else if (name == "ShaPiExit")
        {

            CommonVideo.Stop();
            isPlaying = true;
            aniShapi.SetBool("Shapi", true);
            CommonPlane.SetActive(false);

            ShapiPlayEnd(null, null);
            isPlayingAtPos = false;
            Debug.Log("ShaPiExit沙皮");
        }
        else if (name == "ZhuExit")
        {
            CommonVideo.Stop();
            isPlaying = true;
            aniZhu.SetBool("Zhu", true);
            CommonPlane.SetActive(false);
            ZhuPlayEnd(null, null);
            isPlayingAtPos = false;
            Debug.Log("ZhuExit猪");
        }
    }

    /// <summary>
    /// isOpen marks a clip waiting for a successful seek, and isPlayingAtPos marks a clip being
    /// timed. timer holds the seconds elapsed since the seek.
    /// </summary>
    bool isOpen = false;
    GetMovieData MovieData = new GetMovieData();
    bool isPlayingAtPos = false;
    float timer = 0;
    /// <summary>
    /// Each frame runs three steps in order: finish a pending seek, time the playing segment, then
    /// handle a click.
    /// </summary>
    void Update()
    {
        if (isOpen)
        {
            // Seek can fail until the video is ready, so it is retried every frame; Play starts
            // only after the position has been reached.
            if (CommonVideo.Seek(moviePosition))
            {
                print("SEEkche\r\n                    nggong");
                CommonVideo.Play();
                isPlayingAtPos = true;
                isOpen = false;
            }
        }
        if (isPlayingAtPos)
        {
            timer += Time.deltaTime;
            // Time.deltaTime is in seconds, so duration is compared in milliseconds. For example,
            // with duration 4000 the clip ends on the first frame after four seconds of playback.
            if (timer * 1000 > duration)
            {
                print("视频播放完----------");
                timer = 0;

                audBg.volume = 0.5f;
                CommonVideo.Stop();
                CommonVideo.Close();
                isPlaying = true;
                // The playing animal is not stored, so all four animator bools are set back to
                // true.
                aniTu.SetBool("Tu", true);
                aniMiao.SetBool("Miao", true);
                aniShapi.SetBool("Shapi", true);
                aniZhu.SetBool("Zhu", true);
                time++;
                IsPlayAgain(time);
                CommonPlane.SetActive(false);
                isPlayingAtPos = false;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Exit buttons are checked before animal names; a hit on anything else passes
                // through ExitPlay without effect.
                ExitPlay(hit.collider.name);
                if (hit.collider.name == "zhuxiaopang_01")
                {
                    Debug.Log("zhuxiaopang_01" + zhu);
                    // Needs both the global gate and this animal's lock to be open. On success the
                    // lock is set again, so the animal plays at most once per round.
                    if (isPlaying && !zhu)
                    {
                        ClearEvent();
                        audBg.volume = 0.1f;
                        aniZhu.SetBool("Zhu", false);
                        // The video plane is re-parented to the tapped animal and placed one unit
                        // above its origin, so the clip shows over that model.
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1, 0);
                        // ClearEvent has just removed the other animals' ready handlers, so only
                        // this animal's handler receives the ready event.
                        CommonVideo.VideoReadyEvent += ZhuPlayReady;
                        ClickZhu();
                        zhu = true;
                    }
                }
                else if (hit.collider.name == "shaxiaopi_01")
                {
                    Debug.Log("shaxiaopi01" + shapi);
                    if (isPlaying && !shapi)
                    {
                        ClearEvent();
                        aniShapi.SetBool("Shapi", false);
                        audBg.volume = 0.1f;
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1, 0);
                        CommonVideo.VideoReadyEvent += ShapiPlayReady;
                        ClickPi();
                        shapi = true;
                    }
                }
                else if (hit.collider.name == "tumeimei_01")
                {
                    Debug.Log("tumeimei_01" + tu);
                    if (isPlaying && !tu)
                    {
                        ClearEvent();
                        aniTu.SetBool("Tu", false);
                        audBg.volume = 0.1f;
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1, 0);
                        CommonVideo.VideoReadyEvent += TuPlayReady;
                        ClickTu();
                        tu = true;
                    }
                }
                else if (hit.collider.name == "miaoxiaomei_01")
                {
                    Debug.Log("miaoxiaomei_01" + miao);
                    if (isPlaying && !miao)
                    {
                        ClearEvent();
                        aniMiao.SetBool("Miao", false);
                        audBg.volume = 0.1f;
                        CommonPlane.transform.parent = hit.transform;
                        CommonPlane.transform.localPosition = new Vector3(0, 1, 0);
                        CommonVideo.VideoReadyEvent += MiaoPlayReady;
                        ClickMiao();
                        miao = true;

                    }
                }
            }
        }
    }
}
