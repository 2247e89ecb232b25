/*
 * Runs a recycling lesson in which seven waste objects, when tapped, each turn into one or two
 * crafted objects behind a short burst effect. Start and ResetState play an intro clip. Each
 * frame, IsClick waits for that clip to end, then unlocks tapping, shows the zhishi_01 hints and
 * plays the follow-up clip, and ClickGoods raycasts taps onto the waste objects. Coroutines delay
 * each swap by 1 s. After the seventh tap, a 4 s wait sends ReGame(true) to the UI screen and
 * plays the again clip, and ResetAll cancels pending coroutines and restores the starting layout.
 */
using UnityEngine;
using System.Collections;

public class RecycleAR : ARLogicBase
{
    /// <summary>
    /// These eight crafted objects start inactive and appear 1 s after their waste object is
    /// tapped.
    /// </summary>
    public GameObject pumpkin_07_01;  //南瓜灯
    public GameObject bottle_07_02;  //大喇叭
    public GameObject bottle_07_01;  //多功能瓶
    public GameObject box_07_01;  //工具箱
    public GameObject toy_07_01; //玩具火车
    public GameObject bottle_07_03; //雪花瓶
    public GameObject box_07_02; //机器人盒状
    public GameObject bulb_07_01;  //灯泡

    /// <summary>
    /// Tappable waste objects. Their names must match the collider names tested in ClickGoods, and
    /// each needs a child named zhishi_01 for HideZhi.
    /// </summary>
    public GameObject vase_07_02; //瓶子
    public GameObject badminton_07_01;  //羽毛球拍
    public GameObject candelabrum_07_01; //烛台
    public GameObject vase_07_01; //瓶子
    public GameObject house_07_01; //房子
    public GameObject carriage_07_01; //汽车
    public GameObject robot_07_01; //机器人

    /// <summary>
    /// Burst effects shown for 1 s. bulkGrey1 to bulkGrey7 pair with vase_07_02, vase_07_01,
    /// badminton_07_01, house_07_01, carriage_07_01, robot_07_01 and candelabrum_07_01, in that
    /// order.
    /// </summary>
    public GameObject bulkGrey1; //瓶子
    public GameObject bulkGrey2; //瓶子
    public GameObject bulkGrey3; //球拍
    public GameObject bulkGrey4;   //房子
    public GameObject bulkGrey5; //汽车
    public GameObject bulkGrey6;//机器人
    public GameObject bulkGrey7;//烛台


    public AudioClip recycleClip1; //点击前的声音  只放一次
    public AudioClip recycleClip2;  //点击后的声音
    public AudioClip boomClip;  //特效爆炸声
    public AudioClip againPlay;    //重下一题

    /// <summary>
    /// One source is shared by every clip, so starting any clip cuts off the one that is playing.
    /// </summary>
    private AudioSource audRecycle;

    // Use this for initialization
    void Start()
    {
        pumpkin_07_01.SetActive(false);
        bottle_07_02.SetActive(false);
        bottle_07_01.SetActive(false);
        box_07_01.SetActive(false);
        toy_07_01.SetActive(false);
        bottle_07_03.SetActive(false);
        box_07_02.SetActive(false);
        bulb_07_01.SetActive(false);
        // The AudioSource is added here at runtime and ResetState uses it, so Start must have run
        // before any reset.
        gameObject.AddComponent<AudioSource>();
        audRecycle = GetComponent<AudioSource>();
        audRecycle.clip = recycleClip1;
        audRecycle.Play();
        HideZhi(false);
        GameObject manager = GameObject.Find("UIManager");
    }

    public override void ResetAll()
    {
        // Stopping coroutines first keeps pending WaitForTime, WaitBulkGrey or WaitPlay calls from
        // showing objects or playing the again clip after the reset.
        StopAllCoroutines();
        GameObject SC = GameObject.Find("UIScreen(Clone)");
        if (SC)
        {
            // ReGame(false) goes to the UI screen only when it exists; WaitPlay sends ReGame(true)
            // at the end of a round.
            SC.SendMessage("ReGame", false);
        }
        ResetState();
        // times is cleared here rather than in ResetState, so the count of tapped objects starts
        // again from 0.
        times = 0;
    }

    /// <summary>
    /// Returns every object to its opening state: crafted objects and bursts off, waste objects on
    /// and tap counters at 0. It then replays the intro clip and sets justone so IsClick can unlock
    /// tapping again.
    /// </summary>
    private void ResetState()
    {
        pumpkin_07_01.SetActive(false);
        bottle_07_02.SetActive(false);
        bottle_07_01.SetActive(false);
        box_07_01.SetActive(false);
        toy_07_01.SetActive(false);
        bottle_07_03.SetActive(false);
        box_07_02.SetActive(false);
        bulb_07_01.SetActive(false);

        bulkGrey1.SetActive(false);
        bulkGrey2.SetActive(false);
        bulkGrey3.SetActive(false);
        bulkGrey4.SetActive(false);
        bulkGrey5.SetActive(false);
        bulkGrey6.SetActive(false);
        bulkGrey7.SetActive(false);

        vase_07_02.SetActive(true);
        badminton_07_01.SetActive(true);
        candelabrum_07_01.SetActive(true);
        vase_07_01.SetActive(true);
        house_07_01.SetActive(true);
        carriage_07_01.SetActive(true);
        robot_07_01.SetActive(true);

        vaseClick2 = 0;
        badmintonClick = 0;
        candelabrumClick = 0;
        vaseClick1 = 0;
        houseClick = 0;
        carriageClick = 0;
        robotClick = 0;

        audRecycle.clip = recycleClip1;
        audRecycle.Play();
        HideZhi(false);
        justone = true;
        isClick=false;
    }

    //当第一个clip播放结束后，播放第二个clip
    private void PlaySound()
    {
        audRecycle.clip = recycleClip2;
        audRecycle.Play();
    }

    //全部点击后，等4秒后播放Again的语音。
    private void IsPlayAgain(int times)
    {
        // Fires only when the count is exactly 7, one per waste object. The parameter hides the
        // field of the same name.
        if (times == 7)
        {

            // If ResetAll runs during the 4 s wait, StopAllCoroutines cancels this.
            StartCoroutine("WaitPlay", 4f);
        }
    }

    private IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {                                        //进行判断是防止在播放完语音后将场景直接关闭则获取不到screen
            screen.SendMessage("ReGame", true);
        }
        audRecycle.clip = againPlay;
        audRecycle.Play();
    }

    /// <summary>
    /// The argument is written straight to the active state: true shows the zhishi_01 hint under
    /// each of the seven waste objects, and false hides them.
    /// </summary>
    public void HideZhi(bool isHide)
    {
        vase_07_02.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        badminton_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        candelabrum_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        vase_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        house_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        carriage_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
        robot_07_01.transform.Find("zhishi_01").gameObject.SetActive(isHide);
    }

    void ClickGoods()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Taps are ignored until IsClick sets isClick after the intro clip.
            if (isClick)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // The name of the hit collider's object picks the branch. Each branch plays the
                // burst sound, shows its burst effect and hides the waste object. It then starts 1
                // s coroutines that show the crafted object and hide the burst.
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.name == "vase_07_02")
                    {
                        // The per-object counter lets each waste object add to times only once, so
                        // times reaches 7 only after all seven have been tapped.
                        if (vaseClick2 == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey1.SetActive(true);     //显示爆炸特效                                  
                            vase_07_02.SetActive(false);
                            StartCoroutine(WaitForTime(bulb_07_01));
                            StartCoroutine(WaitBulkGrey(bulkGrey1));
                            vaseClick2++;
                            times++;
                            IsPlayAgain(times);
                        }
                    }
                    else if (hit.collider.name == "badminton_07_01")
                    {
                        if (badmintonClick == 0)
                        {
                            bulkGrey3.SetActive(true);
                            badminton_07_01.SetActive(false);
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            StartCoroutine(WaitForTime(bottle_07_01));
                            StartCoroutine(WaitBulkGrey(bulkGrey3));
                            badmintonClick++;
                            times++;
                            IsPlayAgain(times);
                        }
                    }
                    else if (hit.collider.name == "candelabrum_07_01")
                    {
                        if (candelabrumClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey7.SetActive(true);
                            candelabrum_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(pumpkin_07_01));
                            StartCoroutine(WaitBulkGrey(bulkGrey7));
                            candelabrumClick++;
                            times++;
                            IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }
                    }
                    else if (hit.collider.name == "vase_07_01")
                    {
                        if (vaseClick1 == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey2.SetActive(true);
                            vase_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(bottle_07_02));
                            StartCoroutine(WaitBulkGrey(bulkGrey2));
                            vaseClick1++;
                            times++;
                            IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击");
                        }
                    }
                    else if (hit.collider.name == "house_07_01")
                    {

                        if (houseClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey4.SetActive(true);
                            house_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(box_07_01));
                            StartCoroutine(WaitBulkGrey(bulkGrey4));
                            houseClick++;
                            times++;
                            IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }

                    }
                    else if (hit.collider.name == "carriage_07_01")
                    {

                        if (carriageClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey5.SetActive(true);
                            carriage_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(toy_07_01));
                            // The carriage is the only waste object that yields two crafted
                            // objects, and both appear after the same 1 s delay.
                            StartCoroutine(WaitForTime(bottle_07_03));
                            StartCoroutine(WaitBulkGrey(bulkGrey5));
                            carriageClick++;
                            times++;
                            IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }

                    }
                    else if (hit.collider.name == "robot_07_01")
                    {

                        if (robotClick == 0)
                        {
                            audRecycle.clip = boomClip;
                            audRecycle.Play();
                            bulkGrey6.SetActive(true);
                            robot_07_01.SetActive(false);
                            StartCoroutine(WaitForTime(box_07_02));
                            StartCoroutine(WaitBulkGrey(bulkGrey6));
                            robotClick++;
                            times++;
                            IsPlayAgain(times);
                        }
                        else
                        {
                            Debug.Log("第二次点击还原成废品");
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the fix flag to the base class, then to a MoveModelToCamera on the parent when one
    /// exists.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveModel = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModel)
        {
            moveModel.SetFix(fix);
        }
    }

    /// <summary>
    /// Runs every frame. While the intro clip plays it only logs. On the first frame after the clip
    /// ends, justone allows one unlock: tapping is enabled, the hints are shown and recycleClip2
    /// replaces clip1. Later frames reach the else branch, but justone keeps the unlock from
    /// repeating.
    /// </summary>
    private void IsClick()
    {
        if (audRecycle.clip == recycleClip1 && audRecycle.isPlaying)
        {
            Debug.Log("还在播放clip1");
        }
        else
        {
            if (justone)
            {
                isClick = true;
                HideZhi(true);
                justone = false;
                PlaySound();
            }
        }
    }

    /// <summary>
    /// WaitBulkGrey and WaitForTime both wait 1 s, so a burst vanishes just as its crafted object
    /// appears.
    /// </summary>
    IEnumerator WaitBulkGrey(GameObject obj)
    {
        yield return new WaitForSeconds(1f);
        obj.SetActive(false);
    }

    IEnumerator WaitForTime(GameObject obj)
    {
        yield return new WaitForSeconds(1f);
        obj.SetActive(true);

    }

    /// <summary>
    /// Tap counters, one per waste object, each 0 until that object is tapped; ResetState sets them
    /// back to 0.
    /// </summary>
    private int vaseClick2 = 0;
    private int badmintonClick = 0;
    private int candelabrumClick = 0;
    private int vaseClick1 = 0;
    private int houseClick = 0;
    private int carriageClick = 0;
    private int robotClick = 0;
    /// <summary>
    /// isClick gates ClickGoods, and justone limits the unlock in IsClick to once per round. times
    /// counts tapped waste objects toward the 7 that start WaitPlay.
    /// </summary>
    private bool isClick = false;
    private bool justone = true;
    private int times = 0;

    private void Update()
    {
        // IsClick runs first, so a tap made in the same frame that unlocks tapping is already
        // handled.
        IsClick();
        ClickGoods();
    }
}
