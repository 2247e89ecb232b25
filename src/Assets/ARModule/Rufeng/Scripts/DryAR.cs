/*
 * Runs an AR scene in which shapi walks to a machine, and up to three taps on it lower two water
 * objects and play spoken clips before a replay prompt. Walk tweens shapi into place and, through
 * WaitForTimes, shows the marker and sets click so a tap is accepted. Each tap clears click, and
 * only the first two re-enable it through CanClick. The tap counter time is read two seconds after
 * each tap by WaterDown to choose its effect.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DryAR : ARLogicBase {
    public GameObject shapi;
    public GameObject zhishi;
    private Animator aniShapi;
    public AudioClip dianuixia;
    public AudioClip thurtyclip;
    public AudioClip machineclip;
    public GameObject water1;
    public GameObject water2;
    public AudioClip dry1clip;
    public AudioClip dry2clip;
    public AudioClip againClip;
    public AudioClip drinkclip;
    /// <summary>
    /// Gate for machine taps, set by WaitForTimes and CanClick and cleared by each accepted tap.
    /// </summary>
    private bool click = false;
    private AudioSource auiDry;
    private AudioSource auiTalk;

    private Vector3 shapiPosition;

    private Vector3 shapiRoate;

    private Vector3 water1Position;
    private Vector3 water2Position;

    /// <summary>
    /// Machine taps so far, 0 to 2; incremented at the tap, before WaterDown reads it.
    /// </summary>
    private int time = 0;
    void Start()
    {
        RecordTransform();
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        // auiDry carries the walk and machine clips, auiTalk the spoken lines, so a line can
        // overlap the machine sound.
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        auiDry = sources[0];
        auiTalk = sources[1];
        aniShapi = shapi.GetComponent<Animator>();
        aniShapi.Play("walk_01");
        auiDry.clip = thurtyclip;
        auiDry.Play();
        zhishi.SetActive(false);
        Walk();
    }
    void RecordTransform()
    {
        shapiPosition = shapi.transform.localPosition;
        shapiRoate = shapi.transform.localEulerAngles;

        water1Position = water1.transform.localPosition;
        water2Position = water2.transform.localPosition;
    }

    /// <summary>
    /// The 3 s move is followed by a 1 s turn into idle; WaitForTimes starts when the move ends, so
    /// taps open at 5 s.
    /// </summary>
    public void Walk()
    {
        shapi.transform.DOLocalMove(new Vector3(-0.377f, 0, -1.611f), 3).OnComplete(() =>
        {
            shapi.transform.DOLocalRotate(new Vector3(0, 50f, 0), 1).OnComplete(() =>
            {
                aniShapi.Play("idle_01");
                auiDry.clip = dianuixia;
                auiDry.Play();
            });
            StartCoroutine("WaitForTimes");
        });
    }
    IEnumerator WaitforTime()
    {
        yield return new WaitForSeconds(4f);
        auiDry.clip = drinkclip;
        auiDry.Play();
    }
    IEnumerator WaitForTimes()
    {
        yield return new WaitForSeconds(2f);
        zhishi.SetActive(true);
        click = true;
    }
    /// <summary>
    /// Two seconds after a tap: water1 drops 0.075 and water2 0.02 twice, 0.04 in all, in world
    /// space. After tap one time is 1 and dry2clip plays; after tap two it is 2 and both water
    /// objects are hidden; the third tap leaves it at 2.
    /// </summary>
    IEnumerator WaterDown()
    {
        yield return new WaitForSeconds(2f);
        water1.transform.position = new Vector3(water1.transform.position.x, water1.transform.position.y - 0.075f, water1.transform.position.z);
        water2.transform.position = new Vector3(water2.transform.position.x, water2.transform.position.y - 0.02f, water2.transform.position.z);
        if (time == 1)
        {
            auiTalk.clip = dry2clip;
            auiTalk.Play();
        }
        if (time == 2)
        {
            water1.SetActive(false);
            water2.SetActive(false);
        }
        water2.transform.position = new Vector3(water2.transform.position.x, water2.transform.position.y - 0.02f, water2.transform.position.z);
    }


    /// <summary>
    /// Ten seconds after the third tap, asks the UI screen, if present, to offer a replay, then
    /// plays againClip.
    /// </summary>
    IEnumerator WaitPlay()
    {
        yield return new WaitForSeconds(10f);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }

        //再来一次clip
        auiTalk.clip = againClip;
        auiTalk.Play();
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera item = transform.parent.GetComponent<MoveModelToCamera>();

        if (item)
        {
            item.SetFix(fix);
        }

    }
    /// <summary>
    /// Stopping coroutines and shapi's tweens first keeps a pending CanClick or walk callback from
    /// acting after the reset; the recorded local values are then restored and the walk reruns.
    /// </summary>
    private void PlayAgain()
    {
        StopAllCoroutines();
        shapi.transform.DOKill();
        zhishi.SetActive(false);
        click = false;
        time = 0;
        water1.SetActive(true);
        water2.SetActive(true);
        water1.transform.localPosition = water1Position;
        water2.transform.localPosition = water2Position;
        shapi.transform.localPosition = shapiPosition;
        shapi.transform.localEulerAngles = shapiRoate;
        Walk();
        aniShapi.Play("walk_01");
        auiDry.clip = thurtyclip;
        auiDry.Play();
    }
    public override void ResetAll()
    {
        // Undoes the animator bools the third tap sets.
        aniShapi.SetBool("talk", false);
        aniShapi.SetBool("drink", true);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        PlayAgain();
    }
    /// <summary>
    /// The parameter named time is the delay, not the tap counter.
    /// </summary>
    IEnumerator CanClick(float time)
    {
        yield return new WaitForSeconds(time);
        click = true;
        zhishi.SetActive(true);
    }
    IEnumerator WaitPlaySound(float time)
    {
        yield return new WaitForSeconds(time);
        auiTalk.clip = dry1clip;
        auiTalk.Play();
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.collider.gameObject.name == "machine")
                {

                    // Taps are ignored until the walk ends and for five seconds after each of the
                    // first two taps.
                    if (click)
                    {
                        if (time < 2)
                        {
                            aniShapi.Play("fetch_01_for");
                            //audio  machine work
                            auiDry.clip = machineclip;
                            auiDry.Play();
                            StartCoroutine("WaitforTime");
                            zhishi.SetActive(false);
                            click = false;
                            StartCoroutine("WaterDown");
                            StartCoroutine("CanClick", 5);
                            time++;
                        }
                        else
                        {
                            zhishi.SetActive(false);
                            aniShapi.Play("fetch_01_for");
                            aniShapi.SetBool("talk", true);
                            aniShapi.SetBool("drink", false);
                            //audio  machine work
                            auiDry.clip = machineclip;
                            auiDry.Play();
                            click = false;
                            StartCoroutine("WaterDown");
                            StartCoroutine(WaitPlaySound(2f));
                            StartCoroutine(WaitPlay());

                        }
                    }

                }
            }
        }
    }

}
