/*
 * Runs a timed AR story scene around the MaiKeHou animator. Awake caches child transforms with
 * their starting scales and the shared anchor, and Start pops the model in and plays an intro.
 * Invoke timers then open a recording window of up to sixty seconds. EndRecord on timeout or Skill
 * closes it and plays a reply, and Update waits for voice channel 0 to fall silent before showing
 * Ring and setting index to 2. A tap on Box001 at that point runs three chained coroutines that
 * scale the car, the medicine and the sun in turn before EndGame, and ResetAll restores the
 * starting state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class AR02_08AntKingdom : ARLogicBase {

    public GameObject Ring;
    public AudioClip[] clips;
    private Animator MaiKeHou;
    public GameObject huaTong;
    private GameObject pen;
    private GameObject cloud;
    private Transform car;
    /// <summary>
    /// Starting scales are saved here so that ResetAll can tween the car, sun and medicine back
    /// after the finale has changed them.
    /// </summary>
    private Vector3 carScale;
    private Transform sun;
    private Vector3 sunScale;
    private Transform medicine;
    private Vector3 medicineScale;

    private bool canClick = false;
    private bool isSpeaking = false;
    /// <summary>
    /// Tap step: 0 until the first tap in the recording window, 1 after it, 2 once the reply audio
    /// has ended, and 3 after the finale starts.
    /// </summary>
    private int index = 0;

    private Transform FixedPostion;
    private Vector3 PreFixedPos;
    void Awake() {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // clips needs at least ten entries because indices 0 to 9 are used; clip 8 loops on
        // channel 1, which is kept apart from channel 0 that Update polls.
        script.PlayAudioClip(clips[8], 1, true);


        MaiKeHou = transform.Find("fk02_08_maikehou").GetComponent<Animator>();
        pen = MaiKeHou.transform.Find("huabi_01").gameObject;
        cloud = MaiKeHou.transform.Find("clound_02").gameObject;
        car = transform.Find("car");
        carScale = car.localScale;
        sun = transform.Find("sun");
        sunScale = sun.localScale;
        medicine = transform.Find("medicine");
        medicineScale = medicine.localScale;
        // The anchor is found under the grandparent and its position is saved, so ResetAll can
        // undo the move made in ShowAnimation1.
        FixedPostion = transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }

    // Use this for initialization
    void Start () {
        canClick = false;
        Ring.SetActive(false);
        huaTong.SetActive(false);
        pen.SetActive(true);
        cloud.SetActive(true);
        car.gameObject.SetActive(false);
        sun.gameObject.SetActive(false);
        medicine.gameObject.SetActive(false);
        transform.localPosition = new Vector3(0, -.1f, 0);
        transform.localScale = new Vector3(1, .1f, 1);
        transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        transform.DOScaleY(1, 1).SetEase(Ease.OutBack);

        // The intro runs on toPlay for 3 seconds until Question clears it.
        MaiKeHou.SetBool("toPlay",true);
        Invoke("Question",3);
    }

    void Question()
    {
        MaiKeHou.SetBool("toPlay", false);
        pen.SetActive(false);
        cloud.SetActive(false);
        script.PlayAudioClip(clips[0], 0);
        // Recording opens 10.3 seconds after clip 0 starts.
        Invoke("StartRecord", 10.3f);
    }

    void StartRecord()
    {
        canClick = true;
        huaTong.SetActive(true);
        // toTalk and toGive are set as an opposite pair here and in EndRecord and Skill, so these
        // calls never leave both true.
        MaiKeHou.SetBool("toTalk", false);
        MaiKeHou.SetBool("toGive", true);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ProgressBar", true);
        }
        // Timers from here: NoVoice at 30 s, TimeDown at 54 s and EndRecord at 60 s; Invoke fires
        // them by delay, not in listing order.
        Invoke("NoVoice", 30);
        Invoke("EndRecord", 60);
        Invoke("TimeDown", 54);
    }

    public void NoVoice()
    {
        script.PlayAudioClip(clips[9], 0);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("Skill2", true);
        }
    }

    // Update is called once per frame
    void Update () {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                // index reaches 2 only here, after the reply clip on channel 0 has finished.
                // EndRecord and Skill do not set it themselves.
                index = 2;
                canClick = true;
            }
        }
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "Box001"&&canClick)
                {
                    // The index 2 check comes before the index 0 check and moves index to 3, so a
                    // single tap never runs both branches.
                    if (index == 2)
                    {
                        Ring.SetActive(false);
                        StartCoroutine("ShowAnimation1");
                        index = 3;
                    }
                    if (index == 0)
                    {
                        GameObject ui = GameObject.Find("UIScreen(Clone)");
                        if (ui)
                        {
                            ui.SendMessage("Skill2", true);
                        }
                        index = 1;
                    }
                }
            }
        }
       
    }

    void EndRecord()
    {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        huaTong.SetActive(false);
        MaiKeHou.SetBool("toTalk",true);
        MaiKeHou.SetBool("toGive", false);
        script.PlayAudioClip(clips[1], 0);
        CancelInvoke();
    }

    void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0);
    }

    /// <summary>
    /// Finale timeline from the tap: the car tween starts at 5.3 s, the medicine tween at 14 s and
    /// the sun particle change at 23 s, and EndGame runs at 25 s.
    /// </summary>
    IEnumerator ShowAnimation1 ()
    {
        yield return new WaitForSeconds(1);
        script.PlayAudioClip(clips[3], 0);
        car.gameObject.SetActive(true);
        FixedPostion.localPosition = new Vector3(0.3096f, .83f, -1.461f);
        // Turns the character 90 degrees about Y for the finale; ResetAll sets the rotation back
        // to zero.
        MaiKeHou.transform.localRotation = Quaternion.Euler(0, -90, 0);
        yield return new WaitForSeconds(3.5f);
        MaiKeHou.SetBool("toGive", false);
        // Each toChuiQi pulse is set, held for under a second and cleared before the matching
        // scale tween starts.
        MaiKeHou.SetBool("toChuiQi", true);
        yield return new WaitForSeconds(0.8f);
        MaiKeHou.SetBool("toChuiQi", false);
        car.DOScale(new Vector3(0.0066f, 0.0066f, 0.0066f), 1);
        StartCoroutine("ShowAnimation2");
    }

    IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(6);
        script.PlayAudioClip(clips[4], 0);
        car.gameObject.SetActive(false);
        medicine.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        MaiKeHou.SetBool("toChuiQi", true);
        yield return new WaitForSeconds(0.7f);
        MaiKeHou.SetBool("toChuiQi", false);
        medicine.DOScale(new Vector3(0.0116f, 0.0116f, 0.0116f), 1);
        StartCoroutine("ShowAnimation3");
    }

    IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(5);
        script.PlayAudioClip(clips[5], 0);
        medicine.gameObject.SetActive(false);
        sun.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        MaiKeHou.SetBool("toChuiQi", true);
        yield return new WaitForSeconds(1);
        MaiKeHou.SetBool("toChuiQi", false);
        // ResetAll sets this back to 2.
        sun.GetComponent<ParticleSystem>().startSize = 1;

        yield return new WaitForSeconds(2);

        EndGame();
    }


    void EndGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        script.PlayAudioClip(clips[6], 0);
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", true);
        }
        // Clears every bool this script sets on the animator.
        MaiKeHou.SetBool("toPlay", false);
        MaiKeHou.SetBool("toTalk", false);
        MaiKeHou.SetBool("toGive", false);
        MaiKeHou.SetBool("toChuiQi", false);
    }

    /// <summary>
    /// Closes the recording window with the same steps as EndRecord and cancels whichever of
    /// NoVoice, TimeDown and EndRecord are still pending.
    /// </summary>
    public override void Skill()
    {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("Skill2", false);
            ui.SendMessage("ProgressBar", false);
        }
        canClick = false;
        isSpeaking = true;
        huaTong.SetActive(false);
        MaiKeHou.SetBool("toTalk", true);
        MaiKeHou.SetBool("toGive", false);
        script.PlayAudioClip(clips[1], 0);
        CancelInvoke();
    }

    /// <summary>
    /// Restores the saved scales with one-second tweens, puts back the anchor and rotation, and
    /// reshows pen and cloud. It then restarts the intro, and Question follows 3 seconds later.
    /// </summary>
    public override void ResetAll()
    {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        canClick = false;
        MaiKeHou.transform.localRotation = Quaternion.Euler(0, 0, 0);
        FixedPostion.localPosition = PreFixedPos;
        car.DOScale(carScale, 1);
        sun.GetComponent<ParticleSystem>().startSize = 2;
        medicine.DOScale(medicineScale, 1);
        car.gameObject.SetActive(false);
        sun.gameObject.SetActive(false);
        medicine.gameObject.SetActive(false);
        pen.SetActive(true);
        cloud.SetActive(true);
        huaTong.SetActive(false);
        MaiKeHou.SetBool("toPlay", true);
        Invoke("Question", 3);
        index = 0;
    }

    /// <summary>
    /// Passes the fix state on to a MoveModelToCamera on the parent when one is present.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
        if (move)
        {
            move.SetFix(fix);
        }
    }
}
