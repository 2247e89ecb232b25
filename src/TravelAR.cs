/*
 * Runs a tap-driven AR scene. After an intro sound a sea hint appears; tapping the Sea collider
 * brings villagers out of the houses, and tapping house_16_01 sends every villager home while the
 * sun sets and night falls. Start records each villager's transform and the light colour before
 * Init changes anything, and PlayAgain restores them. Timed steps use coroutines and DOTween
 * tweens; ResetAll stops the coroutines, and PlayAgain kills the sun, villager, cloud, light and
 * mask tweens. When a round ends, ReGame true is sent to a UIScreen(Clone) object if one is
 * present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 每次游戏结束的时候villager数组要放到初始位置per场景
/// </summary>
public class TravelAR : ARLogicBase
{
    public GameObject zhishiSea;
    public GameObject zhishiHouse;
    public AudioClip bgClip;
    public AudioClip travel1Clip;
    public AudioClip travel2Clip;
    public AudioClip againClip;
    AudioSource audTravel;
    AudioSource audBg;
    public GameObject[] peopleSea;
    public GameObject[] peopleHouse;
    public GameObject house1;
    public GameObject house2;
    public GameObject house3;
    public GameObject sun;
    public GameObject yun;
    public GameObject yun1;
    public GameObject NightMask;
    Vector3 sunPosition;
    public GameObject starts;
    List<Vector3> peopleHouseposition;
    List<Vector3> peopleHouseRoate;
    List<Vector3> peopleSeaposition;
    List<Vector3> peopleSeaRoate;
    Color lightColor;
    /// <summary>
    /// Instance of the night mask's material; its _AlphaScale goes to 0.6 at sunset and back to 0
    /// on reset.
    /// </summary>
    Material m;
    void Start()
    {
        peopleHouseposition = new List<Vector3>();
        peopleHouseRoate = new List<Vector3>();
        peopleSeaRoate = new List<Vector3>();
        peopleSeaposition = new List<Vector3>();
        RecordTransform();
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Two sources are added and then taken by index, background first, which relies on the
        // object carrying no other AudioSource.
        this.gameObject.AddComponent<AudioSource>();
        this.gameObject.AddComponent<AudioSource>();
        AudioSource[] aud = this.GetComponents<AudioSource>();
        sunPosition = sun.transform.localPosition;
        audBg = aud[0];
        audTravel = aud[1];
        audBg.clip = bgClip;
        audBg.Play();
        audTravel.clip = travel1Clip;
        audTravel.Play();
        zhishiHouse.SetActive(false);
        starts.SetActive(false);
        SeaPeoPleIdle();
        HousePeopleDisappear();
        zhishiSea.SetActive(false);
        m = NightMask.GetComponent<Renderer>().material;
        // The sea hint appears 11 seconds after the intro clip starts.
        StartCoroutine(WaitOverSound(11));
    }

    /// <summary>
    /// 记录transform信息
    /// </summary>
    private void RecordTransform()
    {
        // The lists are filled index for index with the arrays, so PlayAgain can restore villager
        // i from entry i; this must run before any villager moves.
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouseposition.Add(peopleHouse[i].transform.localPosition);
            peopleHouseRoate.Add(peopleHouse[i].transform.localEulerAngles);
        }
        for (int i = 0; i < peopleSea.Length; i++)
        {
            peopleSeaposition.Add(peopleSea[i].transform.localPosition);
            peopleSeaRoate.Add(peopleSea[i].transform.localEulerAngles);
        }
        Light li = GameObject.Find("Directional light").GetComponent<Light>();
        lightColor = li.color;
    }
    IEnumerator WaitOverSound(float time)
    {
        yield return new WaitForSeconds(time);
        zhishiSea.SetActive(true);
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
    /// <summary>
    /// 海边渔民idel
    /// </summary>
    private void SeaPeoPleIdle()
    {
        for (int i = 0; i < peopleSea.Length; i++)
        {
            Animator ani = peopleSea[i].GetComponent<Animator>();
            ani.Play("idel_01");
        }
    }

    /// <summary>
    /// 屋内渔民消失
    /// </summary>
    private void HousePeopleDisappear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(false);
        }
    }
    private void HouPeopleAppear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(true);
        }
    }
    private void HousePeopleAppear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(true);
            Animator ani = peopleHouse[i].GetComponent<Animator>();
            ani.Play("walk_01");
            peopleHouse[i].gameObject.GetComponent<PeopleMove>().Move();
            // This coroutine is started by name once per house villager, so several identical
            // coroutines run; each one only shows the house hint after 11 seconds.
            StartCoroutine("PlaySound", 11f);
        }
    }

    IEnumerator PlaySound(float time)
    {
        yield return new WaitForSeconds(time);
        zhishiHouse.SetActive(true);
    }
    /// <summary>
    /// 所有人在屋外移动回家
    /// </summary>
    private void AllPeopleMove()
    {
        //全部村民往屋内移动
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            Animator ani = peopleHouse[i].GetComponent<Animator>();
            ani.Play("walk_01");
            // House villagers head home at once, sea villagers follow 5 seconds later, and the
            // house animations start 6 seconds after that, which is 11 seconds after the tap.
            peopleHouse[i].gameObject.GetComponent<PeopleMove>().GoHome(true);
        }
        //所有海边村民往屋内移动
        StartCoroutine("WaitForWaterMan");
    }
    IEnumerator WaitForWaterMan()
    {
        yield return new WaitForSeconds(5);
        for (int i = 0; i < peopleSea.Length; i++)
        {
            Animator ani = peopleSea[i].gameObject.GetComponent<Animator>();
            ani.Play("walk_01");
            peopleSea[i].gameObject.GetComponent<PeopleMove>().GoHome(false);
        }
        StartCoroutine("PlayHouseAni");
    }
    private void SunDown()
    {
        // The clouds darken to grey 70/255 over 5 seconds; PlayAgain sets them back to 128/255.
        yun.GetComponent<Renderer>().material.DOColor(new Color(70f / 255f, 70f / 255f, 70f / 255f), "_TintColor", 5);
        yun1.GetComponent<Renderer>().material.DOColor(new Color(70f / 255f, 70f / 255f, 70f / 255f), "_TintColor", 5);
        // The sun sinks to y -2 in 5 seconds; then the stars show and it sinks to y -4 in 2 more
        // seconds before being hidden, 7 seconds in all.
        sun.transform.DOLocalMove(new Vector3(13.33f, -2, 9.44f), 5).OnComplete(() =>
      {
          starts.SetActive(true);
          sun.transform.DOLocalMove(new Vector3(13.33f, -4, 9.44f), 2).OnComplete(() =>
          {
              sun.SetActive(false);
          });
      });
        Light li = GameObject.Find("Directional light").GetComponent<Light>();
        // The light and the night mask fade over 6 seconds, so night is reached a second before
        // the sun is hidden.
        li.DOColor(new Color(0, 0, 0), 6);
        m.DOFloat(0.6f, "_AlphaScale", 6);
    }
    IEnumerator PlayHouseAni()
    {
        yield return new WaitForSeconds(6);
        house1.GetComponent<Animator>().Play("inflation_01");
        house2.GetComponent<Animator>().Play("inflation_01");
        house3.GetComponent<Animator>().Play("Take 001");
    }
    IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            // SendMessage is sent with true when a round finishes and with false from ResetAll;
            // nothing happens if the screen object is absent.
            screen.SendMessage("ReGame", true);
        }
        audTravel.clip = againClip;
        audTravel.Play();
    }
    /// <summary>
    /// 重新开始
    /// </summary>
    public override void ResetAll()
    {
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        // Stopping the coroutines first keeps pending hint, sound and house steps from firing into
        // the new round.
        StopAllCoroutines();
        PlayAgain();
    }
    private void PlayAgain()
    {
        // Each DOKill comes before its reset, so a running tween cannot move the object away from
        // the restored value.
        sun.transform.DOKill();
        sun.transform.localPosition = sunPosition;
        sun.SetActive(true);
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].transform.DOKill();
            peopleHouse[i].transform.localEulerAngles = peopleHouseRoate[i];
            peopleHouse[i].transform.localPosition = peopleHouseposition[i];
        }
        for (int i = 0; i < peopleSea.Length; i++)
        {
            peopleSea[i].transform.DOKill();
            peopleSea[i].transform.localPosition = peopleSeaposition[i];
            peopleSea[i].transform.localEulerAngles = peopleSeaRoate[i];
        }

        yun.GetComponent<Renderer>().material.DOKill();
        yun1.GetComponent<Renderer>().material.DOKill();
        yun.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(128f / 255f, 128f / 255f, 128f / 255f));
        yun1.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(128f / 255f, 128f / 255f, 128f / 255f));
        SeaPeoPleIdle();
        HousePeopleDisappear();
        zhishiSea.SetActive(false);
        zhishiHouse.SetActive(false);
        starts.SetActive(false);
        audTravel.clip = travel1Clip;
        audTravel.Play();
        StartCoroutine(WaitOverSound(11));
        Light li = GameObject.Find("Directional light").GetComponent<Light>();
        li.DOKill();
        li.color = lightColor;
        m.DOKill();
        m.SetFloat("_AlphaScale", 0);
        // The houses return to their New State animator state, undoing the inflation played in
        // PlayHouseAni.
        house1.GetComponent<Animator>().Play("New State");
        house2.GetComponent<Animator>().Play("New State");
        house3.GetComponent<Animator>().Play("New State");
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
    
                // The Sea tap counts only while the sea hint shows, and it hides the hint, so a
                // second tap does nothing.
                if (hit.collider.gameObject.name == "Sea")
                {
                   
                    if (zhishiSea.activeSelf)
                    {
                        zhishiSea.SetActive(false);
                        HousePeopleAppear();
                    }
                }
                // This check is separate from the Sea check, so it runs for any hit, but only a
                // tap on house_16_01 while the house hint shows goes on.
                if (zhishiHouse.activeSelf)
                {
                    if (hit.collider.gameObject.name == "house_16_01")
                    {
                        zhishiHouse.SetActive(false);
                        AllPeopleMove();
                        SunDown();
                        audTravel.clip = travel2Clip;
                        audTravel.Play();
                        // The round ends 25 seconds after this tap.
                        StartCoroutine(WaitPlay(25));
                    }
                }
            }
        }
    }
}
