/*
 * Runs a three-step sorting exercise on an AR scene of nine clickable objects, driven by two
 * counters. state1 steps through the narrated intro and a first guided click on garbage7, then
 * hands over to state, which decides which objects count as right picks in ClickGabage. Each right
 * pick flies the object away with a two-leg DOTween move in GabageMove, whose completion
 * deactivates it and calls NextDo. StartCoutine then asks IsOver whether the current step's
 * objects are all gone and, if so, advances state and starts the next prompt through PlaySound.
 * Narration advances in Update and PlayBegin only once the single AudioSource has stopped, so each
 * clip gates the next phase, and ResetAll restores positions, colliders and counters to replay
 * from the intro.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
/// <summary>
/// Subclass of ARLogicBase: SetObjFix and ResetAll override its members, while Start, Update and
/// the coroutines are Unity message methods.
/// </summary>
public class DumpAR1 : ARLogicBase
{
    /// <summary>
    /// Nine scene objects the learner picks. Each needs a Collider on itself, because raycast hits
    /// are matched by collider name and that same collider is switched on and off. Each also needs
    /// at least two children, because child index 1 is shown or hidden as its marker throughout.
    /// Names must differ from each other, or one hit would match several branches.
    /// </summary>
    public GameObject garbage1;
    public GameObject garbage2;
    public GameObject garbage3;
    public GameObject garbage4;
    public GameObject garbage5;
    public GameObject garbage6;
    public GameObject garbage7;
    public GameObject garbage8;
    public GameObject garbage9;

    //---Audio变量---
    public AudioClip dumpClip1;
    public AudioClip dumpClip2;
    public AudioClip dumpClip3;
    /// <summary>
    /// Feedback clips: rightClip for a correct pick, wrongClip for a wrong one, and otherClip for
    /// the final correct pick of a step (the fifth in step 1, the only one in step 2).
    /// </summary>
    public AudioClip rightClip;
    public AudioClip wrongClip;
    public AudioClip otherClip;

    /// <summary>
    /// Narration: dumpAR01 plays at start and after ResetAll, dumpAR02 after the guided garbage7
    /// pick, and dumpAR03 once step 3 is finished. dumpClip1 to dumpClip3 are the prompts for steps
    /// 1 to 3.
    /// </summary>
    public AudioClip dumpAR01;
    public AudioClip dumpAR02;
    public AudioClip dumpAR03;

    /// <summary>
    /// clickClip plays when the intro clip ends; againPlay is played by WaitPlay 7 s after dumpAR03
    /// starts.
    /// </summary>
    public AudioClip clickClip;
    public AudioClip againPlay;


    //---材质变量---
    public Material bright;
    public Material dim;

    //---垃圾桶---
    public GameObject garbagecan1;
    public GameObject garbagecan2;
    public GameObject garbagecan3;

    public GameObject instruction;

    /// <summary>
    /// Added in Start. All narration and feedback share this one source, so starting any clip cuts
    /// off the one playing, and the isPlaying checks in Update and PlayBegin use it as the phase
    /// timer.
    /// </summary>
    private AudioSource dumpAudioSource;

    /// <summary>
    /// Static, so every instance shares them; each Start overwrites them through CreateImage with
    /// the images of the instance started last.
    /// </summary>
    public static Image isRight;
    public static Image isWrong;

    [HideInInspector]
    public GameObject imageRight;
    [HideInInspector]
    public GameObject imageLeft;


    /// <summary>
    /// Local positions captured in Start before any tween runs, so RePosition can put each object
    /// back after GabageMove has moved it.
    /// </summary>
    Vector3 garbage1Position;
    Vector3 garbage2Position;
    Vector3 garbage3Position;
    Vector3 garbage4Position;
    Vector3 garbage5Position;
    Vector3 garbage6Position;
    Vector3 garbage7Position;
    Vector3 garbage8Position;
    Vector3 garbage9Position;

    bool firthclick = false;
    /// <summary>
    /// Objects that must all be inactive before IsOver ends step 1: the five right picks of step 1
    /// plus garbage7, which the guided click removes before step 1 begins.
    /// </summary>
    List<GameObject> recGarbage = new List<GameObject>();

    /// <summary>
    /// time counts correct picks in step 3, and only the first two play rightClip. time1 counts
    /// correct picks in step 1: picks one to four play rightClip, and the fifth plays otherClip and
    /// locks garbage1, garbage5 and garbage9.
    /// </summary>
    public int time = 0;
    public int time1 = 0;
    /// <summary>
    /// state is the sorting step. It is 0 until the intro ends, and ClickGabage has no branch for
    /// 0. Values 1 to 3 are the three steps, 4 lasts only while PlaySound starts the closing clip,
    /// and 5 is the end. PlayBegin sets it to 1, StartCoutine raises it and ResetAll zeroes it.
    /// </summary>
    [HideInInspector]
    int state = 0;
    /// <summary>
    /// state1 tracks the intro: 1 while dumpAR01 plays, 2 while waiting for the guided click on
    /// garbage7, 3 while that feedback plays, 4 while dumpAR02 plays, and 5 once step 1 has begun.
    /// Each change waits for the AudioSource to fall silent, except the change from 2 to 3, which
    /// waits for the click.
    /// </summary>
    [HideInInspector]
    int state1 = 0;
    /// <summary>
    /// time2 accumulates frame time. Each time it reaches 6 s it restarts and times goes up by one,
    /// to at most 10. FirstClick and ResetAll zero times.
    /// </summary>
    float time2 = 0;
    int times = 0;

    // Use this for initialization
    void Start()
    {
        RecordPosition();
        //复制数组，触发判断
        recGarbage.Add(garbage6);
        recGarbage.Add(garbage2);
        recGarbage.Add(garbage3);
        recGarbage.Add(garbage4);
        recGarbage.Add(garbage7);
        recGarbage.Add(garbage8);

        //添加音效组件
        gameObject.AddComponent<AudioSource>();
        // AddComponent creates the source, but GetComponent returns the first AudioSource on the
        // object, which is the new one only if the object had none before.
        dumpAudioSource = GetComponent<AudioSource>();
        dumpAudioSource.playOnAwake = false;
        dumpAudioSource.clip = dumpAR01;
        dumpAudioSource.Play();
        // state1 goes from 0 to 1 as the intro clip starts; PlayBegin waits for this clip to end
        // before reacting.
        state1++;

        //光束不可见
        garbage1.transform.GetChild(1).gameObject.SetActive(false);
        garbage2.transform.GetChild(1).gameObject.SetActive(false);
        garbage3.transform.GetChild(1).gameObject.SetActive(false);
        garbage4.transform.GetChild(1).gameObject.SetActive(false);
        garbage5.transform.GetChild(1).gameObject.SetActive(false);
        garbage6.transform.GetChild(1).gameObject.SetActive(false);
        garbage7.transform.GetChild(1).gameObject.SetActive(false);
        garbage8.transform.GetChild(1).gameObject.SetActive(false);
        garbage9.transform.GetChild(1).gameObject.SetActive(false);
        // CreateImage needs an object named Canvas in the scene; the overlays it creates start
        // fully transparent.
        CreateImage();
    }

    void RecordPosition()
    {
        garbage1Position = garbage1.transform.localPosition;
        garbage2Position = garbage2.transform.localPosition;
        garbage3Position = garbage3.transform.localPosition;
        garbage4Position = garbage4.transform.localPosition;
        garbage5Position = garbage5.transform.localPosition;
        garbage6Position = garbage6.transform.localPosition;
        garbage7Position = garbage7.transform.localPosition;
        garbage8Position = garbage8.transform.localPosition;
        garbage9Position = garbage9.transform.localPosition;
    }


    /// <summary>
    /// Undoes what picks leave behind: it reactivates the objects, re-enables colliders that clicks
    /// turned off, and restores the positions taken by RecordPosition. Running tweens must be
    /// killed first, as ResetAll does, or a DOLocalMove still in progress would go on overwriting
    /// the restored position.
    /// </summary>
    void RePosition()
    {
        garbage1.SetActive(true);
        garbage2.SetActive(true);
        garbage3.SetActive(true);
        garbage4.SetActive(true);
        garbage5.SetActive(true);
        garbage6.SetActive(true);
        garbage7.SetActive(true);
        garbage8.SetActive(true);
        garbage9.SetActive(true);

        garbage1.GetComponent<Collider>().enabled = true;
        garbage2.GetComponent<Collider>().enabled = true;
        garbage3.GetComponent<Collider>().enabled = true;
        garbage4.GetComponent<Collider>().enabled = true;
        garbage5.GetComponent<Collider>().enabled = true;
        garbage6.GetComponent<Collider>().enabled = true;
        garbage7.GetComponent<Collider>().enabled = true;
        garbage8.GetComponent<Collider>().enabled = true;
        garbage9.GetComponent<Collider>().enabled = true;

        garbage1.transform.localPosition = garbage1Position;
        garbage2.transform.localPosition = garbage2Position;
        garbage3.transform.localPosition = garbage3Position;
        garbage4.transform.localPosition = garbage4Position;
        garbage5.transform.localPosition = garbage5Position;
        garbage6.transform.localPosition = garbage6Position;
        garbage7.transform.localPosition = garbage7Position;
        garbage8.transform.localPosition = garbage8Position;
        garbage9.transform.localPosition = garbage9Position;
    }



    /// <summary>
    /// Passes the fix flag to the base class and, if the parent has a MoveModelToCamera, to it as
    /// well; the object needs a parent transform.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
       MoveModelToCamera mc = transform.parent.GetComponent<MoveModelToCamera>();
        
        if (mc)
        {
            mc.SetFix(fix);
           
        }
    }

    public override void ResetAll()
    {
        // Stops both StartCoutine and WaitPlay, so no pending step change, ReGame message or
        // closing sound fires after the reset.
        StopAllCoroutines();
        foreach (GameObject item in new GameObject[] { garbage1, garbage2, garbage3, garbage4, garbage5, garbage6, garbage7, garbage8, garbage9 })
        {
            // DOKill drops running moves without firing their OnComplete, so no object is
            // deactivated and NextDo is not called after RePosition.
            item.transform.DOKill();
            item.transform.GetChild(1).gameObject.SetActive(false);
        }
        RePosition();
        dumpAudioSource.clip = dumpAR01;
        dumpAudioSource.Play();
        // Leaves state1 at 1, the same value Start sets, so PlayBegin again waits for dumpAR01 to
        // finish.
        state1=0;
        state1++;
        state = 0;
        time = 0;
        time1 = 0;
        time2 = 0;
        times = 0;
        // The UI object is found by its instantiated name and ReGame is invoked by name. This call
        // sends false and WaitPlay sends true. If the object is absent, nothing is sent.
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame",false);
        }
    }

    /// <summary>
    /// Builds the two feedback overlays from prefabs loaded from Resources. Each is parented to the
    /// object named Canvas, then placed at y -700 for imageRight or y 725 for imageLeft at double
    /// scale. Alpha is set to 0, so an overlay shows only while a flash tween runs.
    /// </summary>
    void CreateImage()
    {
        GameObject dumpDefaultImage = Resources.Load("dumpImageRight") as GameObject;

        imageRight = GameObject.Instantiate(dumpDefaultImage);
        imageRight.name = "dumpImageRight";
        imageRight.transform.SetParent(GameObject.Find("Canvas").transform);
        imageRight.transform.localPosition = new Vector3(0, -700, 0);
        imageRight.transform.localScale = new Vector3(2, 2, 2);
        isRight = imageRight.GetComponent<Image>();
        isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);

        GameObject dumpImageLeft = Resources.Load("dumpImageLeft") as GameObject;

        imageLeft = GameObject.Instantiate(dumpImageLeft);
        imageLeft.name = "dumpImageLeft";
        imageLeft.transform.SetParent(GameObject.Find("Canvas").transform);
        imageLeft.transform.localPosition = new Vector3(0, 725, 0);
        imageLeft.transform.localScale = new Vector3(2, 2, 2);
        isWrong = imageLeft.GetComponent<Image>();
        isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
    }


    /// <summary>
    /// Reports whether the given step has no active targets left. Step 1 checks every object in
    /// recGarbage, step 2 only garbage5, and step 3 garbage1 and garbage9. Any other value counts
    /// as finished. When the step 2 check passes, it also moves the outline to garbagecan2.
    /// </summary>
    bool IsOver(int state)
    {
        if (state == 1)
        {
            foreach (GameObject item in recGarbage)
            {
                if (item.activeSelf == true)
                {
                    return false;
                }
            }
        }
        else if (state == 2)
        {
            if (garbage5.activeSelf == true)
            {
                return false;
            }
            garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
            garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0);
            garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0.15f);
        }
        else if (state == 3)
        {
            if (garbage1.activeSelf == true || garbage9.activeSelf == true)
            {
                return false;
            }
        }
        return true;
    }

    void NextDo()
    {
        // Starts the coroutine by its string name, which must match the method exactly; ResetAll's
        // StopAllCoroutines stops it. It is called once per finished flight, so several copies may
        // run.
        StartCoroutine("StartCoutine");
    }


    /// <summary>
    /// Most calls find the step still open and do nothing. When IsOver passes, state rises by one,
    /// and on entering step 2 or 3 the coroutine waits 4 s before PlaySound, giving the feedback
    /// time to play. Example: the fifth step-1 pick lands, state goes from 1 to 2, and dumpClip2
    /// starts 4 s later.
    /// </summary>
    IEnumerator StartCoutine()
    {
        if (IsOver(state))
        {
            garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0.15f);
            garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            state++;
            if (state == 2)
            {

                yield return new WaitForSeconds(4f);
            }
            if (state == 3)
            {
                
                yield return new WaitForSeconds(4f);
            }
           PlaySound();
        }
    }

    /// <summary>
    /// Casts a ray from the mouse position through the main camera and judges the first collider
    /// hit against the current step. A right pick turns off that object's collider at once, so it
    /// cannot be counted twice while it flies. A wrong pick only plays a sound and flashes isWrong.
    /// </summary>
    void ClickGabage()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (state == 1)
            {
                
                if ((hit.collider.name == garbage6.name) || (hit.collider.name == garbage2.name) || (hit.collider.name == garbage3.name)
                    || (hit.collider.name == garbage4.name) || (hit.collider.name == garbage8.name))
                {
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
                    // From() runs the colour from alpha 0.8 back to the current alpha over 3 s.
                    // The two lines above zero both overlays first, so the flash always fades out
                    // to invisible.
                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();
                    GabageMove(hit.collider.name);
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    // Five objects are right in step 1, so picks one to four play rightClip. The
                    // fifth finds time1 equal to 4 and takes the else branch.
                    if (time1 < 4)
                    {
                        dumpAudioSource.clip = rightClip;
                        dumpAudioSource.Play();
                        time1++;
                    }
                    else
                    {
                        // After the last step-1 pick, the step-2 and step-3 objects take no clicks
                        // until PlaySound turns their colliders back on.
                        garbage1.GetComponent<Collider>().enabled = false;
                        garbage5.GetComponent<Collider>().enabled = false;
                        garbage9.GetComponent<Collider>().enabled = false;
                        dumpAudioSource.clip = otherClip;
                        dumpAudioSource.Play();
                    }
                }
                else if ((hit.collider.name == garbage1.name) || (hit.collider.name == garbage9.name) || (hit.collider.name == garbage5.name))
                {
                    dumpAudioSource.clip = wrongClip;
                    dumpAudioSource.Play();
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0.8f), 3).From();
                }
            }
            else if (state == 2)
            {   
                // In step 2 only garbage5 is right, and it plays otherClip because it ends the
                // step. garbage1 and garbage9 give wrong feedback until garbage5 is halfway
                // through its flight.
                if (hit.collider.name == garbage5.name)
                {
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    dumpAudioSource.clip = otherClip;
                    dumpAudioSource.Play();
                    GabageMove(hit.collider.name);
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();
                }
                else if (hit.collider.name == garbage1.name || hit.collider.name == garbage9.name)
                {
                    dumpAudioSource.clip = wrongClip;
                    dumpAudioSource.Play();
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0.8f), 3).From();
                }


            }
            else if (state == 3)
            {
                if (hit.collider.name == garbage1.name || hit.collider.name == garbage9.name)
                {
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();
                    GabageMove(hit.collider.name);
                    // time is 0 and then 1 for the two picks, so both play rightClip; after that
                    // both colliders are off and no further hit can reach here.
                    if (time == 0 || time == 1)
                    {
                        dumpAudioSource.clip = rightClip;
                        dumpAudioSource.Play();
                        time++;
                    }
                }
            }
        }
    }


    /// <summary>
    /// 垃圾移动
    /// </summary>
    /// <param name="name"></param>
    public void GabageMove(string name)
    {
        // Matched by name, each object moves in two 1 s local tweens, and the second starts from
        // the first's OnComplete. When it ends, the object is deactivated and NextDo checks the
        // step. garbage1 and garbage9 end at (0.2, 4.3, 2), garbage5 at (3, 4, 3) and the rest at
        // (-3, 4.1, 2.6).
        if (name == garbage9.name)
        {
            garbage9.transform.DOLocalMove(new Vector3(-1, 6, 0), 1).OnComplete(() => {
                garbage9.transform.DOLocalMove(new Vector3(0.2f, 4.3f, 2), 1).OnComplete(() => {
                    garbage9.SetActive(false);
                    NextDo();
                });
            });
        }
        if (name == garbage8.name)
        {
            garbage8.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage8.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage8.SetActive(false);
                    NextDo();
                });
            });
        }

        // garbage7 is the guided first pick and moves before state becomes 1, so its flight does
        // not call NextDo. Step 1 still waits for it to be inactive through recGarbage.
        if (name == garbage7.name)
        {
            garbage7.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage7.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage7.SetActive(false);

                });
            });
        }
        if (name == garbage6.name)
        {
            garbage6.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage6.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage6.SetActive(false);
                    NextDo();
                });
            });
        }
        if (name == garbage5.name)
        {
            garbage5.transform.DOLocalMove(new Vector3(3.25f, 6f, -0.4f), 1).OnComplete(() => {
                // Once garbage5 is halfway, garbage1 and garbage9 lose the colliders PlaySound
                // gave them for step 2, so they cannot be clicked until step 3 starts.
                garbage1.GetComponent<Collider>().enabled = false;
                garbage9.GetComponent<Collider>().enabled = false;
                garbage5.transform.DOLocalMove(new Vector3(3f, 4f, 3), 1).OnComplete(() => {
                    garbage5.SetActive(false);
                    NextDo();
                });
            });

        }
        if (name == garbage4.name)
        {
            garbage4.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage4.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage4.SetActive(false);
                    NextDo();
                });
            });
        }
        if (name == garbage3.name)
        {
            garbage3.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage3.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage3.SetActive(false);
                    NextDo();
                });
            });
        }
        if (name == garbage2.name)
        {
            garbage2.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() => {
                garbage2.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() => {
                    garbage2.SetActive(false);
                    NextDo();
                });
            });
        }
        if (name == garbage1.name)
        {
            garbage1.transform.DOLocalMove(new Vector3(-1, 6, 0), 1).OnComplete(() => {
                garbage1.transform.DOLocalMove(new Vector3(0.2f, 4.3f, 2), 1).OnComplete(() => {
                    garbage1.SetActive(false);
                    NextDo();
                });
            });
        }
    }


    /// <summary>
    /// 播音效
    /// </summary>
    private void PlaySound()
    {
        if (state == 1)
        {
            dumpAudioSource.clip = dumpClip1;
            dumpAudioSource.Play();
        }
        if (state == 2)
        {
            // Turns back on the three colliders locked after the last step-1 pick, so garbage5 can
            // be chosen and garbage1 or garbage9 give wrong feedback.
            garbage1.GetComponent<Collider>().enabled = true;
            garbage5.GetComponent<Collider>().enabled = true;
            garbage9.GetComponent<Collider>().enabled = true;
            dumpAudioSource.clip = dumpClip2;
            dumpAudioSource.Play();
        }
        if (state == 3)
        {
            // The outline moves to garbagecan3 for step 3, and the two step-3 targets become
            // clickable again.
            garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0.15f);
            garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            dumpAudioSource.clip = dumpClip3;
            dumpAudioSource.Play();
            garbage1.GetComponent<Collider>().enabled = true;
            garbage9.GetComponent<Collider>().enabled = true;
        }
        if (state == 4)
        {
            // State 4 passes at once: the outlines clear, the closing clip starts, WaitPlay is
            // scheduled, and state moves to 5, a value that has no branch in ClickGabage or
            // PlaySound.
            garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
            dumpAudioSource.playOnAwake = false;
            dumpAudioSource.clip = dumpAR03;
            dumpAudioSource.Play();
            StartCoroutine("WaitPlay",7f);
            state++;
        }
    }
    /// <summary>
    /// 终章播完后等待 开启重复
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator WaitPlay(float time)
    {
        // The 7 s delay is counted from when dumpAR03 starts, not from when it ends.
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
        dumpAudioSource.clip = againPlay;
        dumpAudioSource.Play();
    }

    /// <summary>
    /// Called every frame from Update. When the AudioSource is silent and state1 is 1, it plays
    /// clickClip and calls FirstClick, moving state1 to 2. When state1 is 4 and the source is
    /// silent, it starts step 1 with dumpClip1, moving state1 to 5 and setting state to 1.
    /// </summary>
    public void PlayBegin()
    {
        if (!dumpAudioSource.isPlaying)
        {
            if (state1 == 1)
            {
                dumpAudioSource.clip = clickClip;
                dumpAudioSource.Play();
                FirstClick();
                state1++;
            }
        }
        if (state1 == 4)
        {
            if (!dumpAudioSource.isPlaying)
            {
                dumpAudioSource.clip = dumpClip1;
                dumpAudioSource.Play();
                state1++;
                state = 1;
            }
        }
    }
    /// <summary>
    /// Sets up the guided pick: garbagecan1 alone is outlined, and garbage7 alone has its marker
    /// shown, because Start hid them all. Update then waits for a click on garbage7.
    /// </summary>
    public void FirstClick()
    {
        times = 0;
        garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0.15f);
        garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
        garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline", 0f);
        garbage7.transform.GetChild(1).gameObject.SetActive(true);

    }
    /// <summary>
    /// 播音频自己调用
    /// </summary>
    public void PlayByself()
    {
        // Checked every frame. Unity plays an AudioSource on enable only when playOnAwake is set,
        // so this flag is on only while the current clip is a step prompt; re-enabling the object
        // repeats that prompt but not feedback or narration.
        if (dumpAudioSource.clip == dumpClip1 || dumpAudioSource.clip == dumpClip2 || dumpAudioSource.clip == dumpClip3)
        {
            dumpAudioSource.playOnAwake = true;
        }
        else
        {
            dumpAudioSource.playOnAwake = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // ClickGabage runs first on every click; while state is still 0 it has no matching branch,
        // so the guided garbage7 pick is handled below.
        if (Input.GetMouseButtonDown(0))
        {
            ClickGabage();
            if (state1 == 2)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only a hit on garbage7 advances the intro, and any other hit is ignored. Its
                    // flight starts, and the markers of the other eight objects are turned on.
                    if (hit.collider.gameObject.name ==garbage7.name)
                    {
                        isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                        isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
                        isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();
                        dumpAudioSource.clip = rightClip;
                        dumpAudioSource.Play();
                        hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                        GabageMove(hit.collider.name);
                        garbage1.transform.GetChild(1).gameObject.SetActive(true);
                        garbage2.transform.GetChild(1).gameObject.SetActive(true);
                        garbage3.transform.GetChild(1).gameObject.SetActive(true);
                        garbage4.transform.GetChild(1).gameObject.SetActive(true);
                        garbage5.transform.GetChild(1).gameObject.SetActive(true);
                        garbage6.transform.GetChild(1).gameObject.SetActive(true);
                        garbage8.transform.GetChild(1).gameObject.SetActive(true);
                        garbage9.transform.GetChild(1).gameObject.SetActive(true);
                        state1++;
                    }
                }

            }


        }
        // Runs every frame, so dumpAR02 starts on the first frame after the garbage7 rightClip has
        // ended.
        if (state1 == 3)
        {
            if (!dumpAudioSource.isPlaying)
            {
                dumpAudioSource.clip = dumpAR02;
                dumpAudioSource.Play();
                state1++;
            }
        }
        PlayBegin();
        PlayByself();

        // With 6 s intervals, times reaches its cap of 10 after 60 s and then stays there.
        time2 += Time.deltaTime;
        if (time2 >= 6f && times < 10)
        {
            time2 = 0;
            times++;
        }
    }
}
