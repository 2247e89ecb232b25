/*
 * Plays a timed AR scene driven by two taps and a chain of coroutines and DOTween callbacks. Start
 * records the starting transforms, plays the intro clip and shows the tap ring six seconds later.
 * Tapping ClickPosition shows daweilang and starts the walk, pull and flour drop; tapping
 * daweilang's collider starts the closing chain that ends with the replay prompt. Every clip goes
 * through one AudioSource, so each Play replaces what was playing. PlayAgain stops coroutines and
 * tweens and writes the recorded transforms back before restarting the intro.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DangerAR : ARLogicBase
{
    public GameObject tumeimei;
    public GameObject daweilang;
    public GameObject plank;
    public GameObject flour;
    public GameObject rope;

    private Animator aniTu;
    private Animator aniLang;
    /// <summary>
    /// Starting local transforms, recorded once in Start and written back by PlayAgain.
    /// </summary>
    private Vector3 tuPosition;

    private Vector3 tuRoate;
    private Vector3 plankPosition;

    private Vector3 plankRoate;

    private Vector3 flourPosition;
    public GameObject start;
    public AudioClip clickClip;
    public AudioClip danger01;
    public AudioClip danger02;
    public AudioClip danger03;
    public AudioClip danger04;
    public AudioClip danger05;
    public AudioClip danger06;
    public AudioClip againClip;

    /// <summary>
    /// Single source for all clips in this scene.
    /// </summary>
    private AudioSource audDanger;

    public GameObject rings;

    public GameObject somobile;
    void Start()
    {
        RecordTransform();
        gameObject.AddComponent<AudioSource>();
        audDanger = GetComponent<AudioSource>();
        audDanger.clip = danger06;
        audDanger.Play();
        // The six-second wait means the rings hidden by Init below reappear only after the intro
        // has played that long.
        StartCoroutine("WaitPlaySound");
        Init();

    }
    void RecordTransform()
    {
        tuPosition = tumeimei.transform.localPosition;
        tuRoate = tumeimei.transform.localEulerAngles;

        plankPosition = plank.transform.localPosition;
        plankRoate = plank.transform.localEulerAngles;

        flourPosition = flour.transform.localPosition;
    }
    IEnumerator WaitPlaySound()
    {
        yield return new WaitForSeconds(6f);
        rings.SetActive(true);
        audDanger.clip = clickClip;
        audDanger.Play();
    }

    /// <summary>
    /// Shared by Start and PlayAgain: hides the ring, the start object and daweilang, turns the
    /// scene 90 degrees about y, and disables daweilang's collider so it cannot be tapped before
    /// ClickPosition.
    /// </summary>
    private void Init()
    {
        rings.SetActive(false);
        start.SetActive(false);

        Quaternion q = Quaternion.Euler(new Vector3(0, 90, 0));
        gameObject.transform.localRotation = q;

        daweilang.GetComponent<Collider>().enabled = false;

        aniLang = daweilang.GetComponent<Animator>();
        aniTu = tumeimei.GetComponent<Animator>();

        daweilang.transform.Find("zhishi_01").gameObject.SetActive(false);

        daweilang.SetActive(false);
    }

    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        PlayAgain();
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
    /// StopAllCoroutines also stops coroutines started by name, and DOKill drops running tweens
    /// without their OnComplete, so no part of the old chain resumes after the reset.
    /// </summary>
    private void PlayAgain()
    {
        StopAllCoroutines();
        tumeimei.transform.DOKill();
        plank.transform.DOKill();
        flour.transform.DOKill();
        Init();
        tumeimei.transform.localEulerAngles = tuRoate;
        tumeimei.transform.localPosition = tuPosition;

        aniTu.Play("reading_11_01");

        aniLang.Play("New State");
        flour.SetActive(true);

        plank.transform.localPosition = plankPosition;
        plank.transform.localEulerAngles = plankRoate;
        flour.transform.localPosition = flourPosition;
        daweilang.SetActive(false);

        rope.SetActive(true);

        somobile.SetActive(false);
        audDanger.clip = danger06;
        audDanger.Play();
        StartCoroutine("WaitPlaySound");
    }
    /// <summary>
    /// Timeline from the ClickPosition tap: walk at 1 s, the 6 s move ends at 7 s, the pull at 9 s,
    /// and the marker over daweilang 11 s after the move, at 18 s.
    /// </summary>
    IEnumerator WaitForTime(float time)
    {
        yield return new WaitForSeconds(time);

        aniTu.Play("walk_11_01");
        // A zero duration makes this turn immediate before the walk.
        tumeimei.transform.DOLocalRotate(new Vector3(0, -135, 0), 0);
        tumeimei.transform.DOLocalMove(new Vector3(0, 0, 0.9f), 6).OnComplete(() =>
        {
            tumeimei.transform.DOLocalRotate(new Vector3(0, 180, 0), 0.1f);
            StartCoroutine("WaitForScecond", 2f);
            StartCoroutine("PlaySound1");
        });

    }

    IEnumerator WaitForScecond(float time)
    {
        yield return new WaitForSeconds(time);

        aniTu.Play("pull_11_02");
        audDanger.clip = danger04;
        audDanger.Play();
        StartCoroutine("OutFlouer", 0.5f);
    }
    IEnumerator PlaySound1()
    {
        yield return new WaitForSeconds(11f);
        daweilang.transform.Find("zhishi_01").gameObject.SetActive(true);

    }



    /// <summary>
    /// The plank turns 0.3 s after the pull; 0.1 s later the flour drops to local y -0.37 over 0.2
    /// s, then it is hidden, somobile appears and daweilang plays dizziness.
    /// </summary>
    IEnumerator OutFlouer(float time)
    {
        yield return new WaitForSeconds(time);
        plank.transform.DOLocalRotate(new Vector3(349.81f, 0, 90), 0.3f);
        StartCoroutine("WaitFlouer");
    }

    IEnumerator WaitFlouer()
    {
        yield return new WaitForSeconds(0.1f);
        flour.transform.DOLocalMove(new Vector3(0, -0.37f, 0), 0.2f).OnComplete(() =>
        {
            flour.SetActive(false);
            somobile.SetActive(true);
            aniLang.Play("dizziness_11_01");
        });

    }
    /// <summary>
    /// Closing chain from the daweilang tap: break at 0.1 s, pull at 2.1 s, trip and rope hidden at
    /// 3.1 s, start object shown at 5.1 s and hidden at 13.6 s, replay prompt at 16.6 s.
    /// </summary>
    IEnumerator PlaySecond(float time)
    {
        yield return new WaitForSeconds(time);

        aniLang.Play("break_11_01");
        audDanger.clip = danger02;
        audDanger.Play();
        StartCoroutine("PlayThird", 2f);

    }
    IEnumerator PlayThird(float time)
    {
        yield return new WaitForSeconds(time);

        aniTu.Play("pull_11_01 0");
        audDanger.clip = danger05;
        audDanger.Play();
        StartCoroutine("PlayForth", 1f);
    }
    IEnumerator PlayForth(float time)
    {
        yield return new WaitForSeconds(time);

        aniLang.Play("trip_11_02");
        StartCoroutine("ChuStart");
        rope.SetActive(false);
    }
    IEnumerator ChuStart()
    {
        yield return new WaitForSeconds(2f);

        start.SetActive(true);
        start.transform.localPosition = new Vector3(0.24f, 0.454f, -0.652f);

        StartCoroutine(StarDisAppear(8.5f));
    }

    IEnumerator StarDisAppear(float time)
    {
        yield return new WaitForSeconds(time);
        start.SetActive(false);
        StartCoroutine(WaitPlay(3f));
    }
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
        //再来一次Clip
        audDanger.clip = againClip;
        audDanger.Play();
    }

    void AppearWolf()
    {
        audDanger.clip = danger03;
        audDanger.Play();
        daweilang.SetActive(true);
        aniLang.Play("break_11_01");
        audDanger.clip = danger02;
        audDanger.Play();
    }


    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                // ClickPosition counts only while the ring is active, so it acts once until the
                // intro shows the ring again.
                if (hitInfo.collider.name == "ClickPosition" && rings.activeSelf)
                {
                    rings.SetActive(false);
                    AppearWolf();
                    //Playdanger3  appear
                    audDanger.clip = danger03;
                    audDanger.Play();

                    daweilang.GetComponent<Collider>().enabled = true;
                    // The tapped object must have a child named zhishi_01, or Find returns null
                    // and this throws.
                    hitInfo.collider.gameObject.transform.Find("zhishi_01").gameObject.SetActive(false);
                    StartCoroutine("WaitForTime", 1f);
                }
                // The collider is enabled by the ClickPosition tap and disabled again here, so
                // this branch runs at most once per round.
                if (hitInfo.collider.name == "daweilang_01")
                {
                    StartCoroutine("PlaySecond", 0.1f);
                    daweilang.transform.Find("zhishi_01").gameObject.SetActive(false);
                    hitInfo.collider.gameObject.GetComponent<Collider>().enabled = false;

                }

            }
        }

    }



    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
