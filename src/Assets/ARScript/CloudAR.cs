/*
 * Runs one timed AR scene on this model: a rise-in intro, a spoken question, a 60-second recording
 * window, then a tap-triggered chain of three scripted sequences that ends in a replay prompt.
 * Control passes between steps through Invoke timers and coroutines. The integer state picks what
 * Update loops (talk_01 in state 1, Toy_3's walk_01 in state 4) and lets a tap start the chain
 * only in state 3. The screen object "UIScreen(Clone)" is driven by SendMessage with Skill2,
 * ProgressBar and ReGame, and is skipped when it is absent. ResetAll cancels timers, coroutines
 * and xiguapi tweens before it schedules Question again, so an older timeline cannot keep changing
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CloudAR : ARLogicBase {
    public AudioClip[] playVoice = new AudioClip[20];
    public GameObject Click;
    public GameObject xiguapi;
    public GameObject Toy_1;
    public GameObject Toy_3;
    public GameObject Toy_4;
    public GameObject Star;
    public GameObject putao;
    public GameObject HuaTong;
    /// <summary>
    /// Local position of FixdedPosition, captured in Awake; StartRecord moves that object to (0,
    /// 0.7, -1), and EndRecord and ResetAll restore it from here.
    /// </summary>
    Vector3 CameraPos;
    public GameObject FixdedPosition;
    bool canClick = false;
    /// <summary>
    /// Scene step, read by Update and NoVoice: 0 intro, 1 question talking, 2 recording, 3 waiting
    /// for the tap, 4 Toy_3 walking.
    /// </summary>
    int state = 0;
    /// <summary>
    /// Set only by ReceiveVoice; while it is false, NoVoice in state 2 plays the no-voice prompt.
    /// </summary>
    bool IsRecive = false;
    /// <summary>
    /// Raised by EndRecord; Update then counts timer past 5 seconds before it shows Click and
    /// allows the tap.
    /// </summary>
    bool SpeakIsOver = false;
    float timer = 0;
    /// <summary>
    /// Awake runs before Start, so script is assigned here before Start's first PlayAudioClip call,
    /// and CameraPos is read before anything moves FixdedPosition.
    /// </summary>
    private void Awake() {
        state = 0;
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        script.PlayAudioClip(playVoice[19], 1, true);
        putao.SetActive(false);
        Toy_1.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        HuaTong.SetActive(false);
        CameraPos = FixdedPosition.transform.localPosition;
        IsRecive = false;
        Click.SetActive(false);
    }
    void Start() {
        state = 0;
        canClick = false;
        Click.SetActive(false);
        // The model starts flattened 0.1 below its rest point; both 1-second OutBack tweens bring
        // y to 0 and y-scale to 1.
        transform.localPosition = new Vector3(0, -0.1f, 0);
        transform.localScale = new Vector3(1, 0.1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        script.PlayAudioClip(playVoice[13], 0);
        GetComponent<Animation>().Play("eat_02");
        Invoke("Question", 3);
    }

    public override void SetObjFix(bool fix) {
        base.SetObjFix(fix);
        // Forwards the fix flag to a MoveModelToCamera on the parent when there is one; otherwise
        // only the base call applies.
        MoveModelToCamera mmtc = transform.parent.GetComponent<MoveModelToCamera>();
        if (mmtc) {
            mmtc.SetFix(fix);
        }
    }
    void Update() {
        // Counts frame time only after EndRecord; at 60 fps the tap opens after about 300 frames,
        // and the flag is cleared so this fires once for each EndRecord.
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
                // Keeps talk_01 looping through state 1: when it stops, AnimationReset poses it at
                // 1 second and it is played again.
                if (!GetComponent<Animation>().IsPlaying("talk_01")) {
                    AnimationReset("talk_01", 1f);
                    GetComponent<Animation>().Play("talk_01");
                }
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                if (!Toy_3.GetComponent<Animation>().IsPlaying("walk_01"))
                    Toy_3.GetComponent<Animation>().Play("walk_01");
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
                    // This runs on any collider hit, before the name check, so in state 2 with no
                    // received voice every hit repeats the no-voice prompt and the Skill2 message.
                    NoVoice();
                    if (raycastHit.transform.name == "zhuxiaopang_01") {
                        // Only state 3 starts the chain; canClick is dropped first so a second tap
                        // cannot start it twice.
                        if (state == 3) {
                            Click.SetActive(false);
                            canClick = false;
                            StartCoroutine("ShowAnimation1");
                        }
                    }
                }
            }
    }
    /// <summary>
    /// Called by the 30-second timer from StartRecord or by a tap; outside state 2, or after
    /// ReceiveVoice, it does nothing.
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
    void ReceiveVoice() {
        IsRecive = true;
        script.PlayAudioClip(playVoice[2], 0);
        GetComponent<Animation>().Play("talk_01");
    }
    /// <summary>
    /// An inactive effect is switched on; an active one is stopped and played again to restart it,
    /// which needs a ParticleSystem on se.
    /// </summary>
    void PlayParticle(GameObject se) {
        if (!se.activeSelf) {
            se.SetActive(true);
        } else {
            se.GetComponent<ParticleSystem>().Stop();
            se.GetComponent<ParticleSystem>().Play();
        }
    }
    public override void OnGameShow() {
    }
    /// <summary>
    /// Reached by the 60-second timer or by Skill: it sets state 3, hides the progress bar and
    /// Skill2 prompt, restores FixdedPosition and starts the 5-second wait before the tap opens.
    /// </summary>
    void EndRecord() {
        state = 3;
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("Skill2", false);
            objscreen.SendMessage("ProgressBar", false);
        }
        if (IsRecive) {
            ReceiveVoice();
        }
        HuaTong.SetActive(false);
        PlayParticle(Star);
        FixdedPosition.transform.localPosition = CameraPos;
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[3], 0);
        SpeakIsOver = true;
        canClick = false;
    }
    void Question() {
        Toy_1.SetActive(false);
        Star.SetActive(true);
        xiguapi.SetActive(true);
        xiguapi.transform.localPosition = new Vector3(0, -0.28f, 0);
        xiguapi.transform.localScale = new Vector3(1, 0.1f, 1);
        xiguapi.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        // Runs once the 1-second scale tween ends; CancelInvoke clears pending timers so that only
        // the 12-second StartRecord call remains.
        xiguapi.transform.DOScaleY(1, 1).SetEase(Ease.OutBack).OnComplete(() => {
            CancelInvoke();
            state = 1;
            GetComponent<Animation>().Play("talk_01");
            script.PlayAudioClip(playVoice[0], 0);
            Invoke("StartRecord", 12);
        });
    }
    /// <summary>
    /// Opens the recording window and times it from this call: NoVoice at 30 s, the TimeDown clip
    /// at 54 s and EndRecord at 60 s.
    /// </summary>
    void StartRecord() {
        state = 2;
        HuaTong.SetActive(true);
        PlayParticle(Star);
        canClick = true;
        FixdedPosition.transform.localPosition = new Vector3(0, 0.7f, -1);
        GetComponent<Animation>().Play("give_01");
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
    /// This step lasts 1 + 3 + 2 = 6 seconds, ShowAnimation2 lasts 7 and ShowAnimation3 lasts 7
    /// plus the 2-second EndGame delay, so the chain takes about 22 seconds from the tap.
    /// </summary>
    IEnumerator ShowAnimation1() {
        Click.SetActive(false);
        yield return new WaitForSeconds(1f);
        PlayParticle(Star);
        putao.SetActive(true);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[5], 0);
        yield return new WaitForSeconds(3f);
        GetComponent<Animation>().Play("eat_01");
        script.PlayAudioClip(playVoice[12], 0);
        yield return new WaitForSeconds(2f);
        putao.SetActive(false);
        StartCoroutine("ShowAnimation2");
    }
    IEnumerator ShowAnimation2() {
        yield return new WaitForSeconds(1f);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[6], 0);
        yield return new WaitForSeconds(3f);
        // State 4 makes Update loop Toy_3's walk_01 while Toy_3 is shown for 3 seconds.
        state = 4;
        Toy_3.SetActive(true);
        yield return new WaitForSeconds(3f);
        Toy_3.SetActive(false);
        StartCoroutine("ShowAnimation3");
    }
    IEnumerator ShowAnimation3() {
        yield return new WaitForSeconds(1f);
        GetComponent<Animation>().Play("talk_01");
        script.PlayAudioClip(playVoice[7], 0);
        PlayParticle(Star);
        Toy_4.SetActive(true);
        yield return new WaitForSeconds(3f);
        GetComponent<Animation>().Play("kouzi_01");
        yield return new WaitForSeconds(3f);
        Toy_4.SetActive(false);
        Invoke("EndGame", 2f);
    }
    /// <summary>
    /// Poses the model at time seconds into the named clip: the state is enabled just long enough
    /// for Sample to apply it, then disabled again.
    /// </summary>
    void AnimationReset(string name, float time) {
        GetComponent<Animation>()[name].time = time;
        GetComponent<Animation>()[name].enabled = true;
        GetComponent<Animation>().Sample();
        GetComponent<Animation>()[name].enabled = false;
    }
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
        // EndRecord runs first, and the CancelInvoke after it drops the NoVoice, TimeDown and
        // EndRecord calls still pending from StartRecord, so EndRecord does not run a second time
        // at 60 seconds.
        EndRecord();
        CancelInvoke();
    }
    public override void ResetAll() {
        StopAllCoroutines();
        CancelInvoke();
        // Killing the xiguapi tweens stops a pending Question OnComplete from setting state 1 and
        // scheduling StartRecord after the reset.
        xiguapi.transform.DOKill();
        GameObject objscreen = GameObject.Find("UIScreen(Clone)");
        if (objscreen) {
            objscreen.SendMessage("ReGame", false);
        }
        Toy_1.SetActive(true);
        Star.SetActive(false);
        Toy_3.SetActive(false);
        Toy_4.SetActive(false);
        putao.SetActive(false);
        HuaTong.SetActive(false);
        Click.SetActive(false);
        FixdedPosition.transform.localPosition = CameraPos;
        state = 0;
        xiguapi.SetActive(false);
        canClick = false;
        SpeakIsOver = false;
        timer = 0;
        script.PlayAudioClip(playVoice[13], 0);
        GetComponent<Animation>().Play("eat_02");
        // Waits 5 seconds here, where Start waits 3, before the question is asked again.
        Invoke("Question", 5);
        IsRecive = false;
    }
}
