/*
 * Drives a timed AR scene on this model: a rise-in intro, a spoken question followed by a
 * 12-second timer, a 60-second recording window, then a tap-triggered chain of three animation
 * sequences and a replay prompt. Invoke timers and coroutines carry control from step to step. The
 * integer state makes Update loop fk01_talk01 in state 1, and a tap starts the chain only in state
 * 3. The screen object "UIScreen(Clone)" gets SendMessage calls for Skill2, ProgressBar and ReGame
 * when it exists. The last sequence rotates the model with DOTween, so ResetAll kills tweens on
 * both the model and xiguapi, along with all timers and coroutines, before it schedules Question
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FoodAR : ARLogicBase {
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    /// <summary>
    /// Local position of FixdedPosition from Awake; StartRecord moves that object to (0, 0.7, -1),
    /// and EndRecord and ResetAll put it back from this value.
    /// </summary>
    Vector3 CameraPos;
    public GameObject Toy_1;
    public GameObject Toy_2;
    public GameObject Toy_3;
    public GameObject Star;
    public GameObject Smoke;
    public GameObject xiguapi;
    public GameObject huatong;
    public GameObject FixdedPosition;
    bool canClick = false;
    /// <summary>
    /// Scene step: 0 intro, 1 question talking, 2 recording, 3 waiting for the tap; Update and
    /// NoVoice branch on it.
    /// </summary>
    int state = 0;
    /// <summary>
    /// Set only in ReceiveVoice; while it is false, NoVoice in state 2 plays the no-voice prompt.
    /// </summary>
    bool IsRecive = false;
    /// <summary>
    /// Raised by EndRecord so that Update counts 5 seconds before it shows Click and enables the
    /// tap.
    /// </summary>
    bool SpeakIsOver = false;
    float timer = 0;
    private void Awake() {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1,true);
        Toy_1.SetActive(false);
        Toy_2.SetActive(true);
        Toy_3.SetActive(false);
        IsRecive = false;
        xiguapi.SetActive(false);
        CameraPos = FixdedPosition.transform.localPosition;
        Star.SetActive(false);
        Click.SetActive(false);
        // Start runs after Awake and sets state back to 0 before any Update reads it.
        state = 3;
    }
    // Use this for initialization
    void Start() {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // The model starts flattened 0.1 below rest, and the two 1-second OutBack tweens raise it
        // to y 0 and full height.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        huatong.SetActive(false);
        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0);
        // Question starts 3 seconds after the intro clip.
        Invoke("Question", 3);
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        // Passes the fix flag on to a MoveModelToCamera on the parent, if the parent has one.
        MoveModelToCamera mmtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mmtc) {
            mmtc.SetFix(fix);
        }
    }
    void Update() {
        // Frame time adds up only after EndRecord; once it passes 5 seconds the tap opens and the
        // counter and flag are cleared, so this fires once for each EndRecord.
        if (SpeakIsOver) {
            timer += Time.deltaTime;
            if (timer > 5) {
                Click.SetActive(true);
                timer = 0;
                SpeakIsOver = false;
                canClick = true;
            }
        }
        switch (state) {
            case 1:
                // Keeps fk01_talk01 looping through state 1 by posing it at 1 second with
                // AnimationReset whenever it stops, then playing it again.
                if (!GetComponent<Animation>().IsPlaying("fk01_talk01")) {
                    AnimationReset("fk01_talk01", 1f);
                    GetComponent<Animation>().Play("fk01_talk01");
                }
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
        }
        if (canClick)
            if (Input.GetMouseButtonDown(0) || ((Input.touchCount > 0) && (Input.GetTouch(0).phase == TouchPhase.Ended))) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit raycastHit;
                if (Physics.Raycast(ray, out raycastHit)) {
                    if (raycastHit.transform.name == "zhuxiaopang_01") {
                        // Only state 3 starts the chain, and canClick is dropped first so a second
                        // tap cannot start it again.
                        if (state == 3) {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                    // NoVoice runs after the name check for any collider hit, so a hit in state 2
                    // with no received voice replays the no-voice prompt.
                    NoVoice();
                }
            }
    }
    /// <summary>
    /// Called by the 30-second timer from StartRecord or by a hit; it acts only in state 2 before a
    /// voice has been received.
    /// </summary>
    void NoVoice() {
        if (state == 2 && !IsRecive) {
            script.PlayAudioClip(playVoice[1], 0);
            GameObject objscreen = GameObject.Find("UIScreen(Clone)");
            if (objscreen) {
                objscreen.SendMessage("Skill2", true);
            }
        }
    }
    /// <summary>
    /// Marks a voice as received, so later NoVoice calls stay silent.
    /// </summary>
    void ReceiveVoice() {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0);
        GetComponent<Animation>().Play("fa04_talk01");
    }
    public override void OnGameShow() {
    }
    /// <summary>
    /// Reached by the 60-second timer or through Skill: it sets state 3, closes the UI prompt and
    /// progress bar, restores FixdedPosition and starts the 5-second wait before the tap.
    /// </summary>
    void EndRecord() {
        state = 3;
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("Skill2", false);
            objscreen.SendMessage("ProgressBar", false);
        }

        huatong.SetActive(false);
        if (IsRecive) {
            ReceiveVoice();
        }
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk01_talk01");
        script.PlayAudioClip(playVoice[3], 0);
        SpeakIsOver = true;
        canClick = false;
    }
    void Question() {
        Toy_2.SetActive(false);
        Star.SetActive(true);
        xiguapi.SetActive(true);
        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        // Runs when the 1-second xiguapi scale tween finishes; CancelInvoke first clears pending
        // timers, so StartRecord is the only one left.
        xiguapi.transform.DOScaleY(1, 1).SetEase(Ease.OutBack).OnComplete(() => {
            CancelInvoke();
            state = 1;
            GetComponent<Animation>().Play("fk01_talk01");
            script.PlayAudioClip(playVoice[0], 0);
            Invoke("StartRecord", 12);
        });
    }
    /// <summary>
    /// Opens recording and schedules its timeline from now: NoVoice at 30 s, TimeDown's clip at 54
    /// s, EndRecord at 60 s.
    /// </summary>
    void StartRecord() {
        state = 2;
        canClick = true;
        huatong.SetActive(true);
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        GetComponent<Animation>().Play("fk01_give");
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("ProgressBar", true);
        }

        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }
    void TimeDown() {
        script.PlayAudioClip(playVoice[15], 0);
    }
    /// <summary>
    /// Step timings: this step takes 1 + 3 + 3 + 4 = 11 s, ShowAnimation2 takes 1 + 3 + 4 + 4 = 12
    /// s, and ShowAnimation3 takes 11 s plus a 5-second EndGame delay, about 39 s after the tap.
    /// </summary>
    IEnumerator ShowAnimation1() {
        Click.SetActive(false);
        yield return new WaitForSeconds(1f);
        huatong.SetActive(false);
        Toy_1.SetActive(true);
        script.PlayAudioClip(playVoice[5], 0);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3f);
        GetComponent<Animation>().Play("fk01_eat02");
        script.PlayAudioClip(playVoice[13], 0);
        yield return new WaitForSeconds(3f);
        Toy_1.SetActive(false);
        script.PlayAudioClip(playVoice[8], 0);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(4f);
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2() {
        yield return new WaitForSeconds(1f);
        Toy_2.SetActive(true);
        script.PlayAudioClip(playVoice[6], 0);
        // Star is switched off and back on in the same frame so that its disable and enable run
        // again for this step.
        Star.SetActive(false);
        Star.SetActive(true);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3f);
        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0);
        yield return new WaitForSeconds(4f);
        Toy_2.SetActive(false);
        Star.SetActive(false);
        Star.SetActive(true);
        script.PlayAudioClip(playVoice[10], 0);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(4f);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3() {
        yield return new WaitForSeconds(1f);
        Toy_3.SetActive(true);
        script.PlayAudioClip(playVoice[7], 0);
        GetComponent<Animation>().Play("fk01_talk02");
        yield return new WaitForSeconds(3f);
        // Turns the model to y 235 over 2 seconds; fk01_kiss starts only when that tween
        // completes, 1 second before this 3-second wait ends.
        transform.DORotate(new Vector3(0f, 235f, 0), 2f).OnComplete(() => {
            GetComponent<Animation>().Play("fk01_kiss");
        });
        yield return new WaitForSeconds(3f);
        Smoke.SetActive(false);
        Smoke.SetActive(true);
        Toy_3.SetActive(false);
        // Turns the model back to y 180; the talk animation and clip 11 start when this 2-second
        // tween finishes, inside the following 4-second wait.
        transform.DORotate(new Vector3(0f, 180, 0), 2f).OnComplete(() => {
            GetComponent<Animation>().Play("fk01_talk02");
            script.PlayAudioClip(playVoice[11], 0);
        });
        yield return new WaitForSeconds(4f);
        // EndGame runs 5 seconds after the last wait, which makes ShowAnimation3 the final step of
        // the chain.
        Invoke("EndGame", 5f);
    }
    /// <summary>
    /// Samples the named clip at the given time so that the model holds that pose; the state is
    /// enabled only for the Sample call.
    /// </summary>
    void AnimationReset(string name, float time) {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
    /// <summary>
    /// Clears all timers and coroutines, plays clip 9 and sends ReGame true to the screen object.
    /// </summary>
    void EndGame() {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(playVoice[9], 0);
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("ReGame", true);
        }
    }

    public override void Skill() {
        // After EndRecord, CancelInvoke drops the NoVoice, TimeDown and EndRecord timers from
        // StartRecord, so recording is not ended a second time.
        EndRecord();
        CancelInvoke();
    }


    public
     override void ResetAll() {
        StopAllCoroutines();
        CancelInvoke();
        // DOKill on the model stops the intro and rotation tweens along with their OnComplete
        // callbacks; killing the xiguapi tweens keeps an old Question callback from setting state
        // 1 after the reset.
        transform.DOKill();
        xiguapi.transform.DOKill();
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("ReGame", false);
        }
        Toy_1.SetActive(false);
        Toy_2.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Click.SetActive(false);
        xiguapi.SetActive(false);
        state = 0;
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        huatong.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("fk01_eat01");
        script.PlayAudioClip(playVoice[12], 0);
        // Question is scheduled 5 seconds out here, where Start uses 3 seconds.
        Invoke("Question", 5);
        IsRecive = false;
    }
}
