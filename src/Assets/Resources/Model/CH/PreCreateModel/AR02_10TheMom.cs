/*
 * Runs a timed AR story scene whose model is driven by Animator bool parameters rather than named
 * clips. The model rises in, plays a start state, asks a question and opens a recording window of
 * up to 60 seconds. EndRecord, from its timer or from Skill, plays a reply and sets index to 2.
 * Update shows Ring once audio on 0 stops, and a tap on the named collider runs three chained
 * coroutines that show a flower, a picture with swapped materials and food props. The shared
 * fixed-position transform moves while the picture is up and is put back whenever the picture is
 * hidden.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_10TheMom : ARLogicBase {
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Stage marker: 0 at start, 1 after a tap during recording, 2 set directly by EndRecord, and 3
    /// after the ending sequence starts. At 2, taps still wait for canClick, which Update sets once
    /// the reply ends.
    /// </summary>
    private int index = 0;
    public GameObject Ring;
    /// <summary>
    /// Read at indexes 0, 1 and 3 through 9, so the array needs at least ten entries.
    /// </summary>
    public AudioClip[] clips;
    public GameObject huaTong;
    public GameObject flower;
    public GameObject[] foods;

    Animator TianXinMao;

    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    GameObject pic;

    /// <summary>
    /// Needs at least two entries: mat[1] is used for the first picture and mat[0] for the last.
    /// </summary>
    public Material[] mat;

    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // This call passes 1, while every narration call passes 0, which is the value Update gives
        // to IsPlaying.
        script.PlayAudioClip(clips[8], 1, true);
        TianXinMao = transform.Find("fk02_10").GetComponent<Animator>();
        Ring.SetActive(false);

        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        pic = transform.Find("pic").gameObject;
        PreFixedPos = FixedPostion.localPosition;
    }
    void Start() {
        huaTong.SetActive(false);
        flower.SetActive(false);
        pic.SetActive(false);
        for (int i = 0; i < foods.Length; i++) {
            foods[i].SetActive(false);
        }
        canClick = false;
        Ring.SetActive(false);

        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack); 

        TianXinMao.SetBool("ToStart", true);
        // Question runs 6 s after Start, and StartRecord runs 13.5 s later, so recording opens
        // 19.5 s in.
        Invoke("Question", 6f);
    }

    void Question() {
        TianXinMao.SetBool("ToStart", false);
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 13.5f);
    }

    void Update() {
        if (isSpeaking) {
            // Index is already 2 from EndRecord, so this only reveals Ring and enables taps.
            if (!script.IsPlaying(0)) {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.transform.name == "miaoxiaomei_01" && canClick) {
                    // Index 2 is tested before 0, so moving to 3 cannot fall into the second
                    // branch.
                    if (index == 2) {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    if (index == 0) {
                        GameObject ui = GameObject.Find("UIScreen(Clone)");
                        if (ui) {
                            ui.SendMessage("Skill2",true);
                        }
                        index = 1;
                    }
                }
            }
        }
    }

    void StartRecord() {
        canClick = true;
        huaTong.SetActive(true);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ProgressBar",true);
        }
        TianXinMao.SetBool("ToDiHuaTong",true);
        // The timers count from this call: the no-voice prompt at 30 s, the countdown clip at 54 s
        // and EndRecord at 60 s.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60);

        Invoke("TimeDown", 54);
    }

    void TimeDown() {
        script.PlayAudioClip(clips[7], 0, false);
    }

    public void NoVoice() {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("Skill2", true);
        }
    }

    void EndRecord() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        isSpeaking = true;
        canClick = false;
        // ToTalk stays true until EndGame clears it. CancelInvoke below drops whichever recording
        // timers are still pending.
        TianXinMao.SetBool("ToTalk", true);
        TianXinMao.SetBool("ToDiHuaTong", false);
        script.PlayAudioClip(clips[1], 0, false);
        index = 2;
        CancelInvoke();
    }


    /// <summary>
    /// Timeline from the tap: clip 3 at 1 s, flower at 5 s, picture with mat[1] at 10 s, food and
    /// clip 5 at 15 s, picture with mat[0] at 22 s and EndGame at 26 s.
    /// </summary>
    IEnumerator ShowAnimation1() {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[3], 0, false);

        yield return new WaitForSeconds(4);
        flower.SetActive(true);
        TianXinMao.SetBool("anim1", true);
        yield return new WaitForSeconds(2);
        TianXinMao.SetBool("anim1", false);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2() {
        yield return new WaitForSeconds(3);
        TianXinMao.SetBool("anim1", false);
        script.PlayAudioClip(clips[4], 0, false);
        flower.SetActive(false);
        pic.SetActive(true);
        // The same picture object is reused later with mat[0].
        pic.GetComponent<Renderer>().material = mat[1];
        // This is the position used whenever the picture is shown. ShowAnimation3 and EndGame
        // restore PreFixedPos after it.
        FixedPostion.localPosition = new Vector3(1.91f, 0.795f, -1.488f);
        yield return new WaitForSeconds(3);
       
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3() {
        yield return new WaitForSeconds(2);
        pic.SetActive(false);
        for (int i = 0; i < foods.Length; i++) {
            foods[i].SetActive(true);
        }
        // Restores the fixed position as the picture goes away, before the food props appear.
        FixedPostion.localPosition = PreFixedPos;
        TianXinMao.SetBool("anim2",true);
        script.PlayAudioClip(clips[5], 0, false);
        yield return new WaitForSeconds(7);
        TianXinMao.SetBool("anim2", false);
        pic.SetActive(true);
        pic.GetComponent<Renderer>().material = mat[0];
        FixedPostion.localPosition = new Vector3(1.91f, 0.795f, -1.488f);
        Invoke("EndGame", 4);
    }

    /// <summary>
    /// Drops pending invokes and coroutines and hides the picture. It clears ToTalk and restores
    /// the fixed position before the closing clip and the ReGame message.
    /// </summary>
    void EndGame() {
        CancelInvoke();
        StopAllCoroutines();
        pic.SetActive(false);
        TianXinMao.SetBool("ToTalk", false);
        FixedPostion.localPosition = PreFixedPos;
        script.PlayAudioClip(clips[6], 0, false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", true);
        }

    }

    public override void Skill() {
        // Ending recording from outside takes the same path as the 60-second timer.
        EndRecord();
    }
    /// <summary>
    /// Resets the stage, hides Ring, the picture, the microphone, the flower and all food props,
    /// and restores the fixed position. It then sets ToStart again and schedules Question 6 s out,
    /// as Start does.
    /// </summary>
    public override void ResetAll() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        canClick = false;
        index = 0;
        pic.SetActive(false);
        huaTong.SetActive(false);
        flower.SetActive(false);
        for (int i = 0; i < foods.Length; i++) {
            foods[i].SetActive(false);
        }
        FixedPostion.localPosition = PreFixedPos;
        TianXinMao.SetBool("ToStart", true);
        Invoke("Question", 6f);
    }
    /// <summary>
    /// Passes the fix flag to the base class and, when the parent has a MoveModelToCamera, to that
    /// as well.
    /// </summary>
    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move) {
            move.SetFix(fix);
        }
    }
}
