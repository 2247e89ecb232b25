/*
 * Runs a timed AR story scene with a microphone recording window. A character rises in, plays an
 * entrance, asks a question and then holds a recording window of up to 60 seconds with a
 * microphone prop and a UI progress bar. EndRecord, reached from its 60-second timer or through
 * Skill, plays a reply. Update then waits for audio on 0 to stop, shows Ring and moves the stage
 * index to 2. A tap on the named collider runs three chained coroutines that swap the character
 * for a picture, then a second model, then a kite scene, before EndGame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class AR02_09TheBabyIsLost : ARLogicBase {
    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Stage marker: 0 at start, 1 after a tap during recording, 2 once the reply clip has
    /// finished, and 3 after the ending sequence starts.
    /// </summary>
    private int index = 0;
    public GameObject Ring;
    /// <summary>
    /// Read at indexes 0, 1, 2 and 4 through 9, so the array needs at least ten entries.
    /// </summary>
    public AudioClip[] clips;
    public GameObject huaTong;

    Animation TuMeiMei;
    /// <summary>
    /// A child of the character model. It is hidden while the microphone is out and during idle,
    /// and shown while the character talks.
    /// </summary>
    GameObject footBall;
    GameObject tianXinMao;
    GameObject fangFengZheng;
    GameObject weiJin1;
    GameObject weiJin2;
    GameObject fengZheng;
    GameObject pic;
    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(clips[9], 1, true);
        TuMeiMei = transform.Find("fk13_tumeimei").GetComponent<Animation>();
        footBall = TuMeiMei.transform.Find("Hedra01").gameObject;
        tianXinMao = transform.Find("fk02_09_tianxinmao").gameObject;
        fangFengZheng = transform.Find("fk02_09_tumeimei").gameObject;
        // These three children of fangFengZheng are toggled in ShowAnimation3 to stage the kite
        // scene.
        weiJin1 = fangFengZheng.transform.Find("fk02_09_weijin01").gameObject;
        weiJin2 = fangFengZheng.transform.Find("fk02_09_weijin02").gameObject;
        fengZheng = fangFengZheng.transform.Find("fk02_09_fengzheng").gameObject;
        pic = transform.Find("pic").gameObject;
        // Found under the grandparent. The saved value is written back in ResetAll.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }
    void Start() {
        huaTong.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        tianXinMao.SetActive(false);
        fangFengZheng.SetActive(false);
        pic.SetActive(false);

        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack); 

        TuMeiMei.Play("chuchang");
        // Question runs 2.7 s after Start, and StartRecord runs 13 s after that, so recording
        // opens 15.7 s in.
        Invoke("Question", 2.7f);
    }

    void Question() {
        TuMeiMei.Play("talk");
        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 13);
    }

    void Update() {
        if (isSpeaking) {
            if (!script.IsPlaying(0)) {
                Ring.SetActive(true);
                // When the reply ends, the idle animation replaces the queued talk and the ball is
                // hidden again.
                TuMeiMei.Play("fk13_tumeimei_idel01");
                footBall.SetActive(false);
                isSpeaking = false;
                canClick = true;
                index = 2;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.transform.name == "tumeimei_01" && canClick) {
                    // Index 2 is tested before 0, and moving to 3 cannot match the second test.
                    // canClick stays true here, so index 3 alone stops a repeat start.
                    if (index == 2) {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    if (index == 0) {
                        GameObject ui = GameObject.Find("UIScreen(Clone)");
                        if (ui) {
                            ui.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                }
            }
        }
    }

    void StartRecord() {
        canClick = true;
        footBall.SetActive(false);
        huaTong.SetActive(true);
        TuMeiMei.Play("fk13_tumeimei_dihuatong01");
        TuMeiMei.PlayQueued("fk13_tumeimei_dihuatong02");

        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ProgressBar", true);
        }

        // The timers count from this call: the no-voice prompt at 30 s, the countdown clip at 54 s
        // and EndRecord at 60 s.
        Invoke("NoVoice",30);
        Invoke("EndRecord", 60);

        Invoke("TimeDown", 54);
    }

    public void NoVoice() {
        script.PlayAudioClip(clips[2], 0, false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if(ui) {
            ui.SendMessage("Skill2", true);
        }
    }

    void TimeDown() {
        script.PlayAudioClip(clips[8], 0, false);
    }

    /// <summary>
    /// Unlike the other scenes' Skill, this leaves index alone; Update sets it to 2 only after clip
    /// 1 stops. CancelInvoke drops whichever recording timers are still pending.
    /// </summary>
    void EndRecord() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        canClick = false;
        TuMeiMei.Play("fk13_tumeimei_dihuatong03");
        TuMeiMei.PlayQueued("talk");
        footBall.SetActive(true);
        isSpeaking = true;
        script.PlayAudioClip(clips[1], 0, false);
        CancelInvoke();
    }


    /// <summary>
    /// Timeline from the tap: clip 4 at 1 s, picture at 4 s, second model at 8 s, kite scene at 12
    /// s, kite swap at 14 s and EndGame at 17 s.
    /// </summary>
    IEnumerator ShowAnimation1() {
        yield return new WaitForSeconds(1);

        script.PlayAudioClip(clips[4], 0, false);
        TuMeiMei.Play("talk");
        footBall.SetActive(true);
        yield return new WaitForSeconds(3);
        TuMeiMei.gameObject.SetActive(false);
        pic.SetActive(true);
        yield return new WaitForSeconds(1);

        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2() {
        yield return new WaitForSeconds(3);
        script.PlayAudioClip(clips[5], 0, false);
        pic.SetActive(false);
        tianXinMao.SetActive(true);
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3() {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[6], 0, false);
        tianXinMao.SetActive(false);
        fangFengZheng.SetActive(true);
        // The kite scene starts with only weiJin1 visible. Two seconds later, weiJin2 and
        // fengZheng replace it.
        weiJin1.SetActive(true);
        weiJin2.SetActive(false);
        fengZheng.SetActive(false);
        yield return new WaitForSeconds(2);
        weiJin2.SetActive(true);
        fengZheng.SetActive(true);
        weiJin1.SetActive(false);
        Invoke("EndGame", 3f);
    }

    void EndGame() {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[7], 0, false);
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
    /// Clears the UI game-over state and brings the character and ball back. It hides the kite
    /// scene and Ring, zeroes the stage, restores the fixed position and replays the entrance with
    /// Question 2.7 s later.
    /// </summary>
    public override void ResetAll() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", false);
        }
        TuMeiMei.gameObject.SetActive(true);
        footBall.SetActive(true);
        fangFengZheng.SetActive(false);
        Ring.SetActive(false);
        canClick = false;
        index = 0;
        FixedPostion.localPosition = PreFixedPos;
        TuMeiMei.Play("chuchang");
        Invoke("Question", 2.7f);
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
