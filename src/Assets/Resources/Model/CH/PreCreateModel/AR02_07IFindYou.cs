/*
 * Runs a timed AR story scene with a microphone recording window. The model rises in, plays "eat",
 * asks its question and then opens a recording window of up to 60 seconds, shown by a microphone
 * prop and a UI progress bar. Recording ends through Skill, which is called from outside or by the
 * 60-second EndRecord timer. Skill plays a reply, and Update waits until audio on 0 stops before
 * showing Ring and accepting a tap. A tap on the named collider at stage 2 starts three chained
 * coroutines that swap in a second model and a picture, ending in EndGame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AR02_07IFindYou : ARLogicBase {
    /// <summary>
    /// Becomes true when recording opens and again after the reply ends. It is cleared by Skill and
    /// by the final tap.
    /// </summary>
    private bool canClick = false;
    /// <summary>
    /// Set by Skill so that Update polls for the reply clip to end. It is cleared once that
    /// happens.
    /// </summary>
    private bool isSpeaking = false;
    /// <summary>
    /// Stage marker: 0 before any tap, 1 after a tap during recording, 2 once the reply is over,
    /// and 3 after the ending sequence starts. ResetAll puts it back to 0.
    /// </summary>
    private int index = 0;
    public GameObject Ring;
    /// <summary>
    /// Read at indexes 0, 1 and 3 through 9, so the array needs at least ten entries.
    /// </summary>
    public AudioClip[] clips;

    Animation DaWeiLang;
    GameObject NewModel;

    private Transform FixedPostion;
    private Vector3 PreFixedPos;

    public GameObject huaTong;

    /// <summary>
    /// Holds every direct child of the DaWeiLang model. Question hides all but the first three, and
    /// ResetAll shows them all again.
    /// </summary>
    private GameObject[] objs;
    public GameObject[] toys;

    GameObject pic;
    GameObject oldMan;

    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // This call passes 1, while every narration call passes 0, which is the value Update gives
        // to IsPlaying.
        script.PlayAudioClip(clips[8], 1, true);
        DaWeiLang = transform.Find("fk12_01").GetComponent<Animation>();
        objs = new GameObject[DaWeiLang.transform.childCount];
        for (int i = 0; i < objs.Length; i++) {
            objs[i] = DaWeiLang.transform.GetChild(i).gameObject;
        }

        NewModel = transform.Find("fk02_07").gameObject;
        oldMan = NewModel.transform.Find("fk02_07_oldman").gameObject;

        pic=transform.Find("pic").gameObject;

        Ring.SetActive(false);

        // Found under the grandparent. Its starting local position is kept so that ResetAll can
        // undo the move made in ShowAnimation1.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

    void Start() {
        huaTong.SetActive(false);
        NewModel.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        pic.SetActive(false);

        // The model starts squashed to a tenth of its height and 0.1 units down. DOTween then
        // raises and unsquashes it over one second with an OutBack overshoot.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        DaWeiLang.Play("eat");
        // Question fires 5.4 s after Start, and StartRecord fires 12.3 s after that, so recording
        // opens about 17.7 s in.
        Invoke("Question", 5.4f);
    }

    void Question() {
        for (int i = 0; i < objs.Length; i++) {
            objs[i].SetActive(false);
        }
        // This needs DaWeiLang to have at least three children.
        objs[0].SetActive(true);
        objs[1].SetActive(true);
        objs[2].SetActive(true);
        DaWeiLang.Play("talk");

        script.PlayAudioClip(clips[0], 0, false);
        Invoke("StartRecord", 12.3f);
    }

    void StartRecord() {
        huaTong.SetActive(true);
        canClick = true;
        DaWeiLang.Play("fk12_dihuatong01");
        DaWeiLang.PlayQueued("fk12_dihuatong02");

        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ProgressBar", true);
        }

        // All three timers count from this call: NoVoice at 30 s, TimeDown at 54 s and EndRecord
        // at 60 s. If recording ends early, Skill cancels whichever timers are still pending.
        Invoke("NoVoice", 30f);
        Invoke("EndRecord", 60);

        Invoke("TimeDown",54);
    }

    void Update() {
        if (isSpeaking) {
            // Once audio on 0 has stopped, the reply is over, so the Ring cue appears and taps
            // move on to stage 2.
            if (!script.IsPlaying(0)) {
                Ring.SetActive(true);
                isSpeaking = false;
                index = 2;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.transform.name == "daweilang_01" && canClick) {
                    // A tap during recording only sends Skill2 to the UI and moves to 1. Index 0
                    // is tested first, so the move to 1 cannot fall into the index 2 branch.
                    if (index == 0) {
                        GameObject ui = GameObject.Find("UIScreen(Clone)");
                        if (ui) {
                            ui.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                    if (index == 2) {
                        Ring.SetActive(false);
                        // Clearing canClick and moving to 3 keep a repeat tap from starting the
                        // chain twice.
                        canClick = false;
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                }
            }
        }
    }

    public void NoVoice() {
        script.PlayAudioClip(clips[9], 0, false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("Skill2", true);
        }
    }

    void TimeDown() {
        script.PlayAudioClip(clips[7], 0, false);
    }

    void EndRecord() {
        Skill();
    }

    /// <summary>
    /// Timeline from the tap: clip 3 at 1 s, model swap at 4 s, clip 4 and picture at 8.5 s,
    /// ShowAnimation3 at 11.5 s, clip 5 at 12.5 s and EndGame at 15.6 s.
    /// </summary>
    IEnumerator ShowAnimation1() {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0, false);

        yield return new WaitForSeconds(3);
        DaWeiLang.gameObject.SetActive(false);
        // Moves the shared fixed-position transform while the second model is shown.
        FixedPostion.localPosition = new Vector3(2.283f, 1.05f, -2.138f);
        NewModel.SetActive(true);
        NewModel.GetComponent<Animator>().SetBool("toplay",true);
        oldMan.SetActive(false);

        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2() {
        yield return new WaitForSeconds(4.5f);
        script.PlayAudioClip(clips[4], 0, false);

        // Hides every entry of toys while the picture is up. ResetAll turns them back on.
        foreach (GameObject go in toys) {
            go.SetActive(false);
        }
        pic.SetActive(true);

        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3() {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[5], 0, false);

        pic.SetActive(false);
        oldMan.SetActive(true);
        NewModel.GetComponent<Animator>().SetBool("toChanfu", true);
        NewModel.GetComponent<Animator>().SetBool("toplay", false);

        Invoke("EndGame", 3.1f);
    }

    void EndGame() {
        // Drops any pending Invoke and running coroutine before the closing clip and the ReGame
        // message.
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0, false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", true);
        }
    }

    /// <summary>
    /// Hides the UI progress and the microphone, then plays reply clip 1 with talk queued after the
    /// put-down animation. Setting isSpeaking lets Update open the tap stage when the clip stops.
    /// CancelInvoke drops the pending NoVoice, TimeDown and EndRecord timers.
    /// </summary>
    public override void Skill() {
        NewModel.GetComponent<Animator>().SetBool("toChanfu",false);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        huaTong.SetActive(false);
        isSpeaking = true;

        DaWeiLang.Play("fk12_dihuatong03");
        DaWeiLang.PlayQueued("talk");

        script.PlayAudioClip(clips[1], 0, false);

        canClick = false;
        index = 2;
        CancelInvoke();
    }

    /// <summary>
    /// Restores the opening layout without re-running Start's rise tween. It shows the toys, every
    /// DaWeiLang child and the old man, hides the second model and microphone, resets the fixed
    /// position and schedules Question 5.4 s out.
    /// </summary>
    public override void ResetAll() {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui) {
            ui.SendMessage("ReGame", false);
        }
        foreach (GameObject go in toys) {
            go.SetActive(true);
        }
        index = 0;
        DaWeiLang.gameObject.SetActive(true);
        huaTong.SetActive(false);
        NewModel.SetActive(false);
        for (int i = 0; i < objs.Length; i++) {
            objs[i].SetActive(true);
        }
        Ring.SetActive(false);
        canClick = false;
        oldMan.SetActive(true);
        FixedPostion.localPosition = PreFixedPos;
        DaWeiLang.Play("eat");
        Invoke("Question", 5.4f);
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
