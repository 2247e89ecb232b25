/*
 * Drives a timed AR lesson. The model rises into place, an intro clip plays, then a narrated
 * question opens a recording window of up to 60 seconds, with reminder clips at 30 and 54 seconds.
 * When recording ends, either by timer or through Skill, a follow-up clip plays. Update waits for
 * voice index 0 to fall silent, then shows Ring and accepts a tap on the character, which starts a
 * chain of coroutines that swaps props and shows four figures in turn before EndGame tells the UI
 * the round is over. The index, canClick and isSpeaking fields carry the stage between Update, the
 * invoked methods and the coroutines, and ResetAll restores them all to replay the scene.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 玩转月亮
/// </summary>
public class AR02_05Moon : ARLogicBase
{
    public GameObject Ring;
    /// <summary>
    /// Read by position: the code uses entries 0, 1, 2 and 4 through 9, so the array needs at least
    /// ten clips.
    /// </summary>
    public AudioClip[] clips;

    Animation DaWeiLang;
    Animator drink;
    Animator paXing;
    Animator studyWalk;
    Animator walk;
    GameObject tree;
    GameObject leaf;
    /// <summary>
    /// Start fills this with the local positions of drink, paXing, studyWalk and walk, in that
    /// order, so ResetAll can undo the drift that Update applies during the closing sequence.
    /// </summary>
    Vector3[] babysPosition;

    Transform FixedPostion;
    Vector3 PreFixedPos;

    GameObject pic;
    public GameObject huaTong;

    /// <summary>
    /// Holds every direct child of the DaWeiLang object, so Question can show only the first three
    /// and ResetAll can turn them all back on.
    /// </summary>
    GameObject[] objs;
    Color treeColor;

    bool canClick = false;  //是否可以点击
    bool isSpeaking = false;  //是否说话

    /// <summary>
    /// Stage of the tap flow. At 0, during recording, a tap sends Skill2 and moves to 1. At 2, set
    /// by EndRecord, a tap starts the closing sequence and moves to 3.
    /// </summary>
    int index = 0;

    /// <summary>
    /// Set from the crawling step of ShowAnimation3 until EndGame or ResetAll clears it; while it
    /// is true, Update moves the active figures every frame.
    /// </summary>
    bool isPlayingAnim = false;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        // Uses voice index 1, which is separate from index 0, the index that carries the narration
        // clips and that Update polls with IsPlaying(0).
        script.PlayAudioClip(clips[9], 1, true);

        Ring.SetActive(false);

        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        pic = transform.Find("pic").gameObject;

        DaWeiLang = transform.Find("fk12_01").GetComponent<Animation>();
        drink = transform.Find("fk02_05_bady01").GetComponent<Animator>();
        paXing = transform.Find("fk02_05_bady01_paxin").GetComponent<Animator>();
        studyWalk = transform.Find("fk02_05_bady02").GetComponent<Animator>();
        walk = transform.Find("fk02_05_boy01").GetComponent<Animator>();
        tree = transform.Find("Tree_01").gameObject;
        leaf = transform.Find("leaf_05_01").gameObject;

        objs = new GameObject[DaWeiLang.transform.childCount];
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = DaWeiLang.transform.GetChild(i).gameObject;
        }

        PreFixedPos = FixedPostion.localPosition;
    }

    void Start()
    {
        babysPosition = new Vector3[4];
        babysPosition[0] = drink.transform.localPosition;
        babysPosition[1] = paXing.transform.localPosition;
        babysPosition[2] = studyWalk.transform.localPosition;
        babysPosition[3] = walk.transform.localPosition;

        canClick = false;
        Ring.SetActive(false);
        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(false);
        tree.SetActive(false);
        leaf.SetActive(false);
        pic.SetActive(false);
        huaTong.SetActive(false);

        // Saved so ResetAll can undo the colour tweens that ShowAnimation2 applies to the tree's
        // second material.
        treeColor = tree.GetComponent<Renderer>().materials[1].color;

        // The model starts 0.1 below its rest height and squashed to a tenth of its height, then
        // both values tween back over one second with an overshooting OutBack ease.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        DaWeiLang.Play("eat");

        // ResetAll uses the same 5.4 second delay after the "eat" clip starts.
        Invoke("Question", 5.4f);
    }

    void Question()
    {
        // Hides every child, then re-shows only the first three, so the character needs at least
        // three children.
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(false);
        }

        objs[0].SetActive(true);
        objs[1].SetActive(true);
        objs[2].SetActive(true);

        DaWeiLang.Play("talk");

        script.PlayAudioClip(clips[1], 0);
        Invoke("StartRecord", 12.3f);
    }

    void Update()
    {
        // After EndRecord, the code waits for the narration on voice index 0 to finish before it
        // shows Ring and enables taps.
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
                if (hit.transform.name == "daweilang_01" && canClick)
                {
                    // Index 2 is tested before index 0, and each branch moves index away from the
                    // value the other branch tests, so a single tap advances at most one stage.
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

        // The crawling and toddling figures move one unit per second against the root's forward
        // direction, and the walking figure moves two units per second; inactive figures stay put.
        if (isPlayingAnim)
        {
            if (paXing.gameObject.activeInHierarchy)
            {
                paXing.transform.position -= transform.forward * Time.deltaTime;
            }
            if (studyWalk.gameObject.activeInHierarchy)
            {
                studyWalk.transform.position -= transform.forward * Time.deltaTime;
            }
            if (walk.gameObject.activeInHierarchy)
            {
                walk.transform.position -= transform.forward * Time.deltaTime * 2;
            }
        }
    }

    void StartRecord()
    {
        canClick = true;

        huaTong.SetActive(true);
        DaWeiLang.Play("fk12_dihuatong01");
        DaWeiLang.PlayQueued("fk12_dihuatong02");
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ProgressBar", true);
        }
        // If EndRecord runs early through Skill, its CancelInvoke drops whichever of these three
        // timers have not fired yet.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[0], 0);
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("Skill2", true);
        }
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[8], 0);
    }

    void EndRecord()
    {
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("Skill2", false);
            UI.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;
        DaWeiLang.Play("fk12_dihuatong03");
        DaWeiLang.PlayQueued("talk");
        huaTong.SetActive(false);
        script.PlayAudioClip(clips[2], 0);
        index = 2;
        // CancelInvoke stops every pending Invoke on this component, including this same EndRecord
        // timer, so it cannot fire a second time.
        CancelInvoke();
    }

    /// <summary>
    /// First link of the closing chain, in which each coroutine starts the next: from the tap to
    /// EndGame takes 1 + 6 + 3 + 3 + 4.5 + 2 = 19.5 seconds.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[4], 0);
        pic.SetActive(true);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(6);
        script.PlayAudioClip(clips[5], 0);
        pic.SetActive(false);
        tree.SetActive(true);

        // Two one-second colour tweens start 1.5 seconds apart; ResetAll kills them and restores
        // treeColor.
        tree.GetComponent<Renderer>().materials[1].DOColor(new Color(14f / 255, 143f / 255, 41f / 255, 1), 1);
        yield return new WaitForSeconds(1.5f);
        tree.GetComponent<Renderer>().materials[1].DOColor(new Color(1, 8f / 255, 75f / 255, 1), 1);
        yield return new WaitForSeconds(1.5f);

        leaf.SetActive(true);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(3);

        script.PlayAudioClip(clips[6], 0);
        leaf.SetActive(false);
        tree.SetActive(false);
        // Hiding the character also hides its child props; then the four figures appear one after
        // another, 1.5 seconds apart.
        DaWeiLang.gameObject.SetActive(false);

        drink.gameObject.SetActive(true);
        drink.Play("drink");
        yield return new WaitForSeconds(1.5f);

        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(true);
        isPlayingAnim = true;
        paXing.Play("paxing");
        yield return new WaitForSeconds(1.5f);

        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(true);
        studyWalk.Play("Study Walk");
        yield return new WaitForSeconds(1.5f);

        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(true);
        walk.Play("walk");
        Invoke("EndGame", 2);
    }

    void EndGame()
    {
        isPlayingAnim = false;
        // Stopping playback and disabling the Animator freezes the walker in place; ResetAll turns
        // the Animator back on.
        walk.StopPlayback();
        walk.enabled = false;

        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0);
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
    /// Stops coroutines and pending invokes first, so that no queued step from the previous round
    /// can run, then replays from the "eat" clip without the rise tween that Start plays.
    /// </summary>
    public override void ResetAll()
    {
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        isPlayingAnim = false;
        // Killing the material's tweens before treeColor is written back keeps a running tween
        // from overwriting the restored colour.
        tree.GetComponent<Renderer>().materials[1].DOKill();
        DaWeiLang.gameObject.SetActive(true);
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ReGame", false);
        }

        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(true);
        }

        drink.transform.localPosition = babysPosition[0];
        paXing.transform.localPosition = babysPosition[1];
        studyWalk.transform.localPosition = babysPosition[2];
        walk.transform.localPosition = babysPosition[3];

        drink.gameObject.SetActive(false);
        paXing.gameObject.SetActive(false);
        studyWalk.gameObject.SetActive(false);
        walk.gameObject.SetActive(false);
        walk.enabled = true;
        tree.SetActive(false);
        leaf.SetActive(false);
        index = 0;
        tree.GetComponent<Renderer>().materials[1].color = treeColor;
        Ring.SetActive(false);
        canClick = false;
        huaTong.SetActive(false);
        pic.SetActive(false);
        FixedPostion.localPosition = PreFixedPos;
        DaWeiLang.Play("eat");
        Invoke("Question", 5.4f);
    }

    /// <summary>
    /// After the base behaviour runs, the same flag goes to a MoveModelToCamera on the parent, if
    /// the parent has one.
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
