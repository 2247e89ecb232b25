/*
 * Runs a two-tap AR scene around the tumeimei character. An intro clip leads to the zhishi hint;
 * tapping ClickPosition starts the drill, brick and wood phase, and tapping ClickPosition1 while
 * zhishi1 shows sends three cars across before the round ends. Start first sets up the animators
 * and hides the props, then adds three AudioSources for background, voice and stream sounds. Steps
 * are chained by coroutines and DOTween OnComplete callbacks. car3's completion restores the car
 * positions and sends ReGame true to UIScreen(Clone), while ResetAll sends ReGame false and
 * replays the intro.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class WorryAR : ARLogicBase
{
    public GameObject tumeimei;
    public GameObject car1; 
    public GameObject car2; 
    public GameObject car3; 
    public GameObject drill;
    public GameObject brick;
    public GameObject wood;
    public GameObject zhishi;
    public GameObject zhishi1;
    public AudioClip streamClip;
    public GameObject ease;
    public AudioClip bgClip;
    public AudioClip clickClip;
    public AudioClip decorateClip;
    public AudioClip carClip;
    public AudioClip againClip;
    public AudioClip worry05;
    public AudioClip worry06;
    public GameObject tu;
    public GameObject anger;
    AudioSource audBg;
    AudioSource audWorry;
    AudioSource audstream;
    Animator aniTu;
    Animator aniCar1;
    Animator aniCar2;
    Animator aniCar3;
    Vector3 drillPosition;
    void Start()
    {
        Init();
        InitSound();
    }
    //初始化音频
    private void InitSound()
    {
        this.gameObject.AddComponent<AudioSource>();
        this.gameObject.AddComponent<AudioSource>();
        this.gameObject.AddComponent<AudioSource>();
        // The three sources are taken by index in the order they were added, which relies on the
        // object having no other AudioSource.
        AudioSource[] aud = this.gameObject.GetComponents<AudioSource>();
        audBg = aud[0];
        audWorry = aud[1];
        audstream = aud[2];
        audBg.clip = bgClip;
        audBg.Play();
        zhishi.SetActive(false);
        StartCoroutine(AddSound());
        anger.SetActive(false);
    }

    IEnumerator AddSound()
    {
        audWorry.clip = worry05;
        audWorry.Play();
        yield return new WaitForSeconds(2.5f);
        audWorry.clip = clickClip;
        audWorry.Play();
        zhishi.SetActive(true);
        // After the click clip the hint shows, but its parent's BoxCollider stays off for 3
        // seconds, so raycast taps on it are ignored in the meantime.
        zhishi.transform.parent.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(3f);
        zhishi.transform.parent.GetComponent<BoxCollider>().enabled = true;
    }
    //初始化动画和GameObject
    private void Init()
    {
        aniTu = tumeimei.GetComponent<Animator>();
        aniCar1 = car1.GetComponent<Animator>();
        aniCar2 = car2.GetComponent<Animator>();
        aniCar3 = car3.GetComponent<Animator>();
        aniTu.Play("art_13_01");
        aniCar1.Play("run_01");
        aniCar2.Play("run_01");
        aniCar3.Play("run_01");
        zhishi1.SetActive(false);
        car1.SetActive(false);
        car2.SetActive(false);
        car3.SetActive(false);
        drill.SetActive(false);
        brick.SetActive(false);
        wood.SetActive(false);
        // Stored so PlayAgain can put the drill back.
        drillPosition = drill.transform.localPosition;
    }
    IEnumerator WaitTu()
    {
        yield return new WaitForSeconds(31f);
        tu.SetActive(false);
    }
    public void FirstClick()
    {
        audWorry.clip = decorateClip;
        audWorry.Play();
        audBg.Stop();
        // The background source is switched to worry06, so CarMove plays the car clip only if
        // worry06 has already finished.
        audBg.clip = worry06;
        audBg.Play();
        tu.SetActive(true);
        // tu is hidden 31 seconds after this click, and zhishi1 appears after 5 seconds.
        StartCoroutine(WaitTu());
        drill.SetActive(true);
        brick.SetActive(true);
        wood.SetActive(true);
        StartCoroutine(PlaySecondClick());
        aniTu.Play("crazy_13_01");
        StartCoroutine("WaitforTime");
    }
    IEnumerator PlaySecondClick()
    {
        yield return new WaitForSeconds(5f);
        zhishi1.SetActive(true);
    }
    //装修结束会显示下一个提示
    IEnumerator ClickWait()
    {
        yield return new WaitForSeconds(31);
        zhishi1.SetActive(true);
        aniTu.Play("art_13_01");
    }
    //倒计时
    IEnumerator WaitforTime()
    {
        yield return new WaitForSeconds(3);
    }
    IEnumerator WaitForTimes()
    {
        GameObject tu = GameObject.Find("tumeimei_01");
        // anger shows at once, and the crazy animation plays 3 seconds later.
        anger.SetActive(true);
        yield return new WaitForSeconds(3);
        aniTu.Play("crazy_13_01");
    }
    public void SecondClick()
    {
        zhishi1.SetActive(false);
        CarMove();
        StartCoroutine("WaitForTimes");
    }
    //汽车移动
    private void CarMove()
    {
        car1.SetActive(true);
        car2.SetActive(true);
        car3.SetActive(true);
        if (!audBg.isPlaying)
        {
            audBg.clip = carClip;
            audBg.volume = 0.6f;
            audBg.Play();
        }

        StartCoroutine("WaitMonment");
        // All cars head to x -3. From the Orginposition starts, car1 covers 4.67 units in 6
        // seconds, car2 7.44 in 12 and car3 10.5 in 20, so they disappear one after another.
        car1.transform.DOLocalMove(new Vector3(-3, 0, 0.64f), 6).OnComplete(() =>
        {
            car1.SetActive(false);
        });
        car2.transform.DOLocalMove(new Vector3(-3, 0, 0.64f), 12).OnComplete(() =>
        {
            car2.SetActive(false);
        });
        // car3 arrives last, so its callback ends the round: it resets tumeimei, hides anger,
        // restores the car positions, and after 2 seconds sends ReGame true and plays the again
        // clip.
        car3.transform.DOLocalMove(new Vector3(-3, 0, 0.64f), 20).OnComplete(() =>
        {
            car3.SetActive(false);
            aniTu.Play("New State 0");
            GameObject tu = GameObject.Find("tumeimei_01");
            anger.SetActive(false);
            Orginposition();
            StartCoroutine(WaitPlay(2));
        });
    }

    private void PlayAgain()
    {
        // Puts the drill back and replays the intro sequence through AddSound, which shows zhishi
        // again after 2.5 seconds.
        drill.transform.localPosition = drillPosition;
        drill.SetActive(false);
        zhishi.SetActive(false);
        audBg.clip = bgClip;
        audBg.Play();
        StartCoroutine(AddSound());
        aniTu.Play("art_13_01");
    }
    /// <summary>
    /// 重新开始
    /// </summary>
    public override void ResetAll()
    {
        // ReGame false goes to UIScreen(Clone), if present, before the scene restarts.
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        PlayAgain();

    }
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", true);
        }
        audWorry.clip = againClip;
        audWorry.Play();
    }
    private bool islow = false;
    IEnumerator WaitMonment()
    {
        yield return new WaitForSeconds(2f);
        audstream.clip = streamClip;
        audstream.Play();
    }
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fixed state on to a MoveModelToCamera on the parent, if one exists.
        MoveModelToCamera mc = this.transform.parent.GetComponent<MoveModelToCamera>();
        if (mc)
        {
            mc.SetFix(fix);
        }
    }
    private void Orginposition()
    {
        // Start positions for the next round, spaced along x at the same z as the cars' target.
        car1.transform.localPosition = new Vector3(1.67f, 0, 0.64f);
        car2.transform.localPosition = new Vector3(4.44f, 0, 0.64f);
        car3.transform.localPosition = new Vector3(7.5f, 0, 0.64f);
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                
                // The first tap counts only while zhishi shows, and hiding zhishi stops repeated
                // FirstClick calls.
                if (hit.collider.name=="ClickPosition"&&zhishi.activeSelf)
                {
                    zhishi.SetActive(false);
                    FirstClick();
                }
                // The name compared here ends with a space, so it must match the collider's name
                // exactly.
                if (hit.collider.name == "ClickPosition1 ")
                {
                    if (zhishi1.activeSelf)
                    {
                        SecondClick();
                    }
                }
            }
        }
    }
}
