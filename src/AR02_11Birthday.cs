/*
 * Runs an AR lesson in the same shape: a rise tween, a question, then a recording window of up to
 * 60 seconds, with reminders at 30 and 54 seconds. After the follow-up narration, a tap on Box001
 * starts a timed chain that runs the MaiKeHou model across the scene, returns it to its saved pose
 * with clock shown, then hides it and shows baYinHe before EndGame. The index, canClick and
 * isSpeaking fields carry the stage, isRun lets Update move the model during the run, and ResetAll
 * restores everything and replays.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 生 日
/// </summary>
public class AR02_11Birthday : ARLogicBase
{
    public GameObject Ring;
    /// <summary>
    /// The code uses entries 0, 1 and 3 through 9, so the array needs at least ten clips.
    /// </summary>
    public AudioClip[] clips;

    public GameObject huaTong;

    /// <summary>
    /// fengChe, huaBi and cloud are children of the object that carries MaiKeHou, so hiding
    /// MaiKeHou hides them too.
    /// </summary>
    GameObject fengChe;
    GameObject huaBi;
    GameObject cloud;
    GameObject baYinHe;
    GameObject clock;
    Animator MaiKeHou;

    Transform FixedPostion;
    Vector3 PreFixedPos;
    /// <summary>
    /// Saved in Awake, then written back by ShowAnimation2 and by ResetAll.
    /// </summary>
    Vector3 maiKeHouPos;
    bool canClick = false;  //是否可以点击
    bool isSpeaking = false;  //是否说话

    int index = 0;    //上课语音播放顺序

    /// <summary>
    /// True for the 3 seconds between the start of the run animation and ShowAnimation2's first
    /// step.
    /// </summary>
    bool isRun = false;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        script.PlayAudioClip(clips[8], 1, true);

        fengChe = transform.Find("fk02_11/fk02_11_01").gameObject;
        huaBi = transform.Find("fk02_11/huabi_01").gameObject;
        cloud = transform.Find("fk02_11/clound_02").gameObject;
        MaiKeHou = transform.Find("fk02_11").GetComponent<Animator>();
        maiKeHouPos = MaiKeHou.transform.localPosition;
        baYinHe = transform.Find("fk02_11_bayinhe").gameObject;
        clock = transform.Find("fk02_11_zhongbiao").gameObject;
        FixedPostion = transform.parent.parent.Find("FixdedPosition");

        PreFixedPos = FixedPostion.localPosition;
    }

    void Start()
    {
        canClick = false;
        Ring.SetActive(false);
        huaTong.SetActive(false);
        fengChe.SetActive(false);
        baYinHe.SetActive(false);
        clock.SetActive(false);

        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        MaiKeHou.Play("talk01");
        Invoke("Question", 3.33f);
    }

    void Question()
    {
        cloud.SetActive(false);
        huaBi.SetActive(false);
        cloud.SetActive(false);

        script.PlayAudioClip(clips[0], 0);
        Invoke("StartRecord", 11);
    }

    void StartRecord()
    {
        huaTong.SetActive(true);
        canClick = true;
        MaiKeHou.Play("dihuatong");
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ProgressBar", true);
        }
        Invoke("NoVoice", 30);
        // EndRecord's CancelInvoke drops any of these timers that have not yet fired.
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0);
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("Skill2", true);
        }
    }

    void EndRecord()
    {
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("Skill2", false);
            UI.SendMessage("ProgressBar", false);
        }
        MaiKeHou.Play("talk02");
        huaTong.SetActive(false);
        canClick = false;
        // Update waits for clips[1] to finish on voice index 0 before it shows Ring and enables
        // taps.
        isSpeaking = true;
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        CancelInvoke();
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0);
    }

    void Update()
    {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // At index 0, during recording, a tap sends Skill2 and moves to 1. At index 2,
                // reached after the EndRecord narration, a tap starts ShowAnimation1 and moves to
                // 3.
                if (hit.transform.name == "Box001" && canClick)
                {
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    if (index == 0)
                    {
                        GameObject UI = GameObject.Find("UIScreen(Clone)");
                        if (UI)
                        {
                            UI.SendMessage("Skill2", true);
                        }

                        index = 1;
                    }
                }
            }
        }

        if (isRun)
        {
            // The model moves half a unit per second along the root's right direction; over the
            // 3-second run that comes to about 1.5 units.
            MaiKeHou.transform.localPosition += transform.right * Time.deltaTime * 0.5f;
        }
    }

    /// <summary>
    /// From the tap to EndGame takes 1 + 3 + 3 + 3 + 1 + 5 = 16 seconds. The model is placed at a
    /// set local position and turned 90 degrees about y before it runs.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0);
        yield return new WaitForSeconds(3);
        fengChe.SetActive(true);
        MaiKeHou.transform.localPosition = new Vector3(-0.86f, 0, 0.92f);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0, 90, 0);
        MaiKeHou.Play("run");
        isRun = true;
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3);
        MaiKeHou.Play("talk02");
        isRun = false;
        fengChe.SetActive(false);
        script.PlayAudioClip(clips[4], 0);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Restores the position saved in Awake and zero rotation, so the model stands where it
        // began.
        MaiKeHou.transform.localPosition = maiKeHouPos;
        MaiKeHou.Play("look");
        clock.SetActive(true);
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[5], 0);
        clock.SetActive(false);
        // Hides the model along with its child props before baYinHe appears.
        MaiKeHou.gameObject.SetActive(false);
        MaiKeHou.StopPlayback();
        baYinHe.SetActive(true);
        Invoke("EndGame", 5);
    }

    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0);
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ReGame", true);
        }
    }

    public override void Skill()
    {
        EndRecord();
    }

    /// <summary>
    /// Clears queued steps and isRun, then re-activates the model at its saved position with a -180
    /// degree y rotation. It also re-shows cloud and huaBi, which Question hid, and replays from
    /// talk01.
    /// </summary>
    public override void ResetAll()
    {
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        isRun = false;
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ReGame", false);
        }

        baYinHe.SetActive(false);
        clock.SetActive(false);
        huaTong.SetActive(false);
        fengChe.SetActive(false);
        MaiKeHou.transform.localPosition = maiKeHouPos;
        MaiKeHou.gameObject.SetActive(true);
        MaiKeHou.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);

        cloud.SetActive(true);
        huaBi.SetActive(true);
        Ring.SetActive(false);
        canClick = false;
        index = 0;

        FixedPostion.localPosition = PreFixedPos;

        MaiKeHou.Play("talk01");
        Invoke("Question", 3.33f);
    }

    /// <summary>
    /// After the base behaviour runs, forwards the flag to a MoveModelToCamera on the parent, if
    /// there is one.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);

        MoveModelToCamera moveScript = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveScript)
        {
            moveScript.SetFix(fix);
        }
    }
}
