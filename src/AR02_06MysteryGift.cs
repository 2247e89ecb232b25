/*
 * Runs an AR lesson in the same shape: an opening clip, a narrated question, then a recording
 * window of up to 60 seconds, with reminders at 30 and 54 seconds. Ending that window, by timer or
 * through Skill, plays a follow-up clip, after which Update shows Rings[0] and a tap on the
 * character starts ShowAnimation1. After that, each of three taps on wangYuanJing swaps it for pic
 * showing the next entry of mats, and a coroutine brings it back with Rings[1] before the next tap
 * counts. The index field sequences the whole flow, and ResetAll restores it and replays.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 神秘的礼物
/// </summary>
public class AR02_06MysteryGift : ARLogicBase
{
    public GameObject[] Rings;
    /// <summary>
    /// The code uses entries 0, 1, 3, 4, 5 and 7 through 10, so the array needs at least eleven
    /// clips.
    /// </summary>
    public AudioClip[] clips;

    Animation JuanJuanYang;
    /// <summary>
    /// Although this field is public, Awake replaces it with the character's children. Children 1,
    /// 5, 11, 12 and 13 are used, so the character needs at least fourteen children.
    /// </summary>
    public GameObject[] objs;

    /// <summary>
    /// Entries 0, 1 and 2 are shown on pic for the first, second and third tap on wangYuanJing.
    /// </summary>
    public Material[] mats;

    public Transform huatong;

    Transform FixedPostion;
    Vector3 PreFixedPos;

    GameObject wangYuanJing;
    GameObject pic;

    /// <summary>
    /// Even values wait for a tap: 0 and 2 on the character, and 4, 6 and 8 on wangYuanJing. Odd
    /// values ignore taps until a coroutine moves index on, and 9 is the final value.
    /// </summary>
    int index = 0;    //上课语音播放顺序
    bool canClick = false;  //是否可以点击
    bool isSpeaking = false;  //是否说话

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[7], 1, true);

        JuanJuanYang = transform.Find("fk07_01").GetComponent<Animation>();
        objs = new GameObject[JuanJuanYang.transform.childCount];
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = JuanJuanYang.transform.GetChild(i).gameObject;
            // Every child starts hidden; Start then shows the five children the scene uses.
            objs[i].SetActive(false);
        }
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        wangYuanJing = transform.Find("fk02_06_wangyuanjing").gameObject;
        pic = transform.Find("pic").gameObject;
        PreFixedPos = FixedPostion.localPosition;
    }

    void Start()
    {
        canClick = false;
        Rings[0].SetActive(false);
        Rings[1].SetActive(false);

        pic.SetActive(false);

        // Question later hides child 5, and StartRecord hides child 11.
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);

        huatong.gameObject.SetActive(false);

        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        JuanJuanYang.Play("kaichang");
        Invoke("Question", 2.2f);
    }

    void Question()
    {
        JuanJuanYang.Play("fk07_talk");
        objs[5].SetActive(false);
        script.PlayAudioClip(clips[0], 0);
        Invoke("StartRecord", 14);
    }

    void Update()
    {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Rings[0].SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        // Taps are dropped while canClick is false, which covers the time before recording starts
        // and the narration that follows EndRecord.
        if (canClick)
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.name == "juanjuanyang_01" && canClick)
                    {
                        if (index == 2)
                        {
                            Rings[0].SetActive(false);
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

                    // Each branch moves index to an odd value, so none of the later tests in this
                    // block matches on the same tap.
                    if (hit.transform.name == "fk02_06_wangyuanjing")
                    {
                        if (index == 4)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[0];
                            StartCoroutine("ShowAnimation2");
                            index = 5;
                        }
                        if (index == 6)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[1];
                            StartCoroutine("ShowAnimation3");
                            index = 7;
                        }
                        if (index == 8)
                        {
                            Rings[1].SetActive(false);
                            wangYuanJing.SetActive(false);
                            pic.SetActive(true);
                            pic.GetComponent<Renderer>().material = mats[2];
                            // Index 9 ends the tap sequence, and EndGame runs 2 seconds later.
                            index = 9;
                            Invoke("EndGame", 2);
                        }
                    }
                }
            }
    }

    void StartRecord()
    {
        canClick = true;

        huatong.gameObject.SetActive(true);
        objs[11].SetActive(false);
        JuanJuanYang.Play("fk07_dihuatong");
        JuanJuanYang.PlayQueued("fk07_xunhuan");
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ProgressBar", true);
        }
        // The reminder fires at 30 seconds, the countdown clip at 54 and the forced end at 60;
        // EndRecord cancels any of these that are still pending.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[10], 0);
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
        // Once clips[1] finishes on voice index 0, Update shows Rings[0] and re-enables taps.
        isSpeaking = true;
        JuanJuanYang.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        CancelInvoke();
    }

    /// <summary>
    /// Moves FixedPostion to a set local position, which ResetAll later undoes with PreFixedPos.
    /// Four seconds after the tap, Rings[1] appears and index 4 allows the first tap on
    /// wangYuanJing.
    /// </summary>
    IEnumerator ShowAnimation1()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0);
        FixedPostion.localPosition = new Vector3(1.488f, 0.66f, -1.1f);
        yield return new WaitForSeconds(3);
        Rings[1].SetActive(true);
        index = 4;
    }

    /// <summary>
    /// The first picture stays up for 4 seconds; wangYuanJing then returns, and 3 seconds later
    /// index 6 allows the second tap.
    /// </summary>
    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(4);
        script.PlayAudioClip(clips[4], 0);
        wangYuanJing.SetActive(true);
        pic.SetActive(false);
        yield return new WaitForSeconds(3);
        Rings[1].SetActive(true);
        index = 6;
    }

    /// <summary>
    /// Same pattern as ShowAnimation2, but with 5-second waits, ending at index 8 for the third
    /// tap.
    /// </summary>
    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(5);
        script.PlayAudioClip(clips[5], 0);
        wangYuanJing.SetActive(true);
        pic.SetActive(false);
        yield return new WaitForSeconds(5);
        Rings[1].SetActive(true);
        index = 8;
    }

    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[9], 0);
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Repeats EndRecord's steps inline, so a change to either one must be made to both.
    /// </summary>
    public override void Skill()
    {
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("Skill2", false);
            UI.SendMessage("ProgressBar", false);
        }

        canClick = false;
        isSpeaking = true;
        JuanJuanYang.Play("fk07_talk");
        huatong.gameObject.SetActive(false);
        script.PlayAudioClip(clips[1], 0);
        index = 2;
        CancelInvoke();
    }

    /// <summary>
    /// Stops all queued steps, restores the five used children, the rings, the pic and wangYuanJing
    /// states and FixedPostion, then replays the opening clip and calls Question after 2.2 seconds.
    /// </summary>
    public override void ResetAll()
    {
        StopAllCoroutines();
        CancelInvoke();
        isSpeaking = false;
        GameObject UI = GameObject.Find("UIScreen(Clone)");
        if (UI)
        {
            UI.SendMessage("ReGame", false);
        }

        Rings[0].SetActive(false);
        Rings[1].SetActive(false);
        index = 0;
        canClick = false;
        huatong.gameObject.SetActive(false);
        pic.SetActive(false);
        wangYuanJing.SetActive(true);
        objs[1].SetActive(true);
        objs[5].SetActive(true);
        objs[11].SetActive(true);
        objs[12].SetActive(true);
        objs[13].SetActive(true);
        FixedPostion.localPosition = PreFixedPos;
        JuanJuanYang.Play("kaichang");
        Invoke("Question", 2.2f);
    }

    /// <summary>
    /// Forwards the flag to a MoveModelToCamera on the parent, if there is one, after the base
    /// behaviour runs.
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
