/*
 * Runs a scripted AR scene in which a toy car drives laps around a room, a prompt object appears
 * after seven seconds, and clicking the collider named "light_08_01" while that prompt is visible
 * blacks out the room, hides the appliances, sets the "weep" animator flag and starts timed
 * coroutines that swap audio clips and effects. Start saves the car's starting local pose, plays
 * the first clip and starts the lap loop. ResetAll sends "ReGame" with false to the UI screen
 * object, then PlayAgin cancels every pending step and restores pose, tint and collider. All steps
 * share one AudioSource, so each step replaces the clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ElectricityAR : ARLogicBase
{
    private float angled;
    /// <summary>
    /// Scene objects whose materials are tinted together. The click turns them black, and ReNew
    /// turns them grey. PlayAgin re-enables the collider on light.
    /// </summary>
    public GameObject room, sofa1, sofa2, sofa2_1, footcloth, car, juanjuanyang, toy1, toy2, basketfall, candle, frame, table, refrigerato, light, television;
    /// <summary>
    /// Indexes 0 to 3 are read, so at least four clips are needed: 0 plays at start and replay, 1
    /// on the click, 2 loops 14 seconds later, and 3 plays 8 seconds after that.
    /// </summary>
    public AudioClip[] audClip;
    private AudioSource audElrct;
    /// <summary>
    /// Gates the click in Update. WaitTimes shows it, and the click hides it.
    /// </summary>
    public GameObject zhishi;
    public GameObject star;
    public GameObject tear;
    public GameObject airconditioner;
    public GameObject followSpot;

    public Vector3 recposition;//复原的aug位置
    public Quaternion recration;

    private Animator aniYang, aniCar;

    /// <summary>
    /// Saved in Start before any tween runs, so PlayAgin can snap the car back to its starting
    /// pose.
    /// </summary>
    private Vector3 carPosition, carRoation;

  

    void Start()
    {
        carPosition = car.transform.localPosition;
        carRoation = car.transform.localEulerAngles;

        tear.SetActive(false);
        followSpot.SetActive(false);

        aniYang = juanjuanyang.GetComponent<Animator>();
        aniCar = car.GetComponent<Animator>();
        aniYang.SetBool("weep", false);

        frame.SetActive(false);
        star.SetActive(false);
        zhishi.SetActive(false);

   

        // The source is created at runtime, and every later step reuses it.
        gameObject.AddComponent<AudioSource>();
        audElrct = GetComponent<AudioSource>();
        audElrct.clip = audClip[0];
        audElrct.Play();

        // Shows the prompt after 7 seconds. If it is still pending, StopAllCoroutines in PlayAgin
        // cancels it.
        StartCoroutine("WaitTimes", 7f);

        GameObject UIMgr = GameObject.Find("UIManager");

        Car1Move();
    }

    private void PlayAgin()
    {
        // Cancels pending steps such as Deng, PlaySound3 and WaitPlay, so a replay is not
        // interrupted by the car hiding or the clip changing. DOKill stops the current lap, so its
        // OnComplete cannot start a second loop beside the new one.
        StopAllCoroutines();
        car.transform.DOKill();
        car.transform.localEulerAngles = carRoation;
        car.transform.localPosition = carPosition;

        tear.SetActive(false);
        followSpot.SetActive(false);
        frame.SetActive(false);
        star.SetActive(false);
        zhishi.SetActive(false);
        car.SetActive(true);
        // The click disabled this animator.
        aniCar.enabled = true;

        aniYang.SetBool("weep", false);
        aniYang.Play("play_01");
        // Restores the grey tint and the appliances that the click blacked out and hid.
        StartCoroutine("ReNew");
        
        // Must be true before Car1Move, or the call returns without starting a lap.
        car1Move = true;
        Car1Move();
        light.GetComponent<Collider>().enabled = true;

        audElrct.clip = audClip[0];
        // PlaySound3 set looping, so it is cleared here before the first clip plays again.
        audElrct.loop = false;
        audElrct.Play();

        StartCoroutine("WaitTimes", 7f);
    }

    IEnumerator WaitTimes(float time)
    {
        yield return new WaitForSeconds(time);
        zhishi.SetActive(true);
    }
    //恢复AR动画
    public override void ResetAll()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            // WaitPlay sends the same message with true when the sequence ends.
            obj.SendMessage("ReGame", false);
        }
        PlayAgin();
    }

    /// <summary>
    /// Read only at the start of each lap. After the click clears it, the running lap still
    /// finishes, and only the next one is skipped.
    /// </summary>
    private bool car1Move = true;
    public void Car1Move()
    {
        if (car1Move)
        {
            // One lap takes 12 seconds: a 3 second move, a 3 second move while turning, another 3
            // second move, then a 3 second move while turning to 240 over 2 seconds and to 300
            // over 1 second. The last OnComplete calls Car1Move again to start the next lap.
            car.transform.DOLocalMove(new Vector3(-0.8f, 0f, -0.9f), 3f).OnComplete(() =>
            {
                car.transform.DOLocalRotate(new Vector3(0, -300f, 0), 3f);
                car.transform.DOLocalMove(new Vector3(0.6f, 0, -1), 3).OnComplete(() =>
                {
                    car.transform.DOLocalMove(new Vector3(-0.5f, 0, 0.8f), 3).OnComplete(() =>
                    {
                        car.transform.DOLocalRotate(new Vector3(0, 240f, 0), 2f).OnComplete(() =>
                        {
                            car.transform.DOLocalRotate(new Vector3(0, 300f, 0), 1f);
                        });
                        car.transform.DOLocalMove(new Vector3(0.08f, 0, 0.6f), 3).OnComplete(() =>
                        {
                            Car1Move();
                        });
                    });
                });
            });

        }
    }

    public void Recover()
    {
        // Fades only these five objects to white over 3 seconds.
        room.GetComponent<Renderer>().material.DOColor(new Color(1, 1, 1), 3f);
        sofa1.GetComponent<Renderer>().material.DOColor(new Color(1, 1, 1), 3f);
        sofa2.GetComponent<Renderer>().material.DOColor(new Color(1, 1, 1), 3f);
        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(1, 1, 1), 3f);
        footcloth.GetComponent<Renderer>().material.DOColor(new Color(1, 1, 1), 3f);
    }

    IEnumerator ReNew()
    {
        // The frame is shown first, then the appliances are reactivated and the materials tinted
        // grey (0.59) over 0.1 seconds.
        frame.SetActive(true);
        yield return new WaitForSeconds(0f);
        refrigerato.SetActive(true);
        light.SetActive(true);
        television.SetActive(true);
        airconditioner.SetActive(true);
        room.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa2.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        footcloth.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        toy1.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        toy2.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        // GetChild(1) needs at least two children under car, and GetChild(2) needs at least three
        // under juanjuanyang.
        car.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        table.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
        basketfall.GetComponent<Renderer>().material.DOColor(new Color(0.59f, 0.59f, 0.59f), 0.1f);
    }

    IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(4f);
    }

    IEnumerator PlaySound3()
    {
        // Fires 14 seconds after the click. It shows the tear and followSpot, darkens the two
        // juanjuanyang materials over 1 second and loops clip 2. WaitPlay then ends the loop 8
        // seconds later, 22 seconds after the click.
        yield return new WaitForSeconds(14f);
        tear.SetActive(true);
        audElrct.clip = audClip[2];
        followSpot.SetActive(true);
        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.3f, 0.24f, 0.24f), 1f);
        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.3f, 0.24f, 0.24f), 1f);
        audElrct.loop = true;
        audElrct.Play();
        StartCoroutine("WaitPlay", 8f);
    }

    IEnumerator WaitPlay(float time)
    {
        
        yield return new WaitForSeconds(time);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            // Tells the UI screen the sequence has finished.
            screen.SendMessage("ReGame", true);
        }
        audElrct.clip = audClip[3];
        audElrct.loop = false;
        audElrct.Play();
    }

    IEnumerator Deng()
    {
        // Hides the car 11 seconds after the click and shows star for 3 seconds. Star turns off at
        // 14 seconds, the same moment PlaySound3 fires.
        yield return new WaitForSeconds(11f);
        car.SetActive(false);
        star.SetActive(true);
        StartCoroutine("WaitStart");
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(3f);
        star.SetActive(false);
        
    }

    IEnumerator Close()
    {
        yield return new WaitForSeconds(3f);
        close = true;
    }

    IEnumerator CloseCamera()
    {
        yield return new WaitForSeconds(3f);
        Closercamera();
    }
    public override void SetObjFix(bool fix)
    {
        // Runs the base behaviour first, then forwards the flag to an optional MoveModelToCamera
        // on the parent. The transform must have a parent.
        base.SetObjFix(fix);

        MoveModelToCamera m = this.transform.parent.GetComponent<MoveModelToCamera>();//将镜头靠近模型，不require的组件
        if (m)
        {
            m.SetFix(fix);
        }
    }

    bool DistanceCamera()
    {
        GameObject go = GameObject.Find("Augmenter");
        // Returns true when the object named "Augmenter" is within 0.01 units of the position that
        // Closercamera sets.
        float distance = Vector3.Distance(go.transform.localPosition, new Vector3(1.31f, -162.09f, -7.08f));
        if (distance < 0.01f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public void Closercamera()
    {
        GameObject go = GameObject.Find("Augmenter");
        // Forces a fixed local pose on "Augmenter" and stores it in recposition and recration.
        go.transform.localPosition = new Vector3(1.31f, -162.09f, -7.08f);
        Quaternion qua = Quaternion.Euler(new Vector3(9.099459f, 355.7203f, 88.18872f));
        go.transform.localRotation = qua;
        recposition = go.transform.localPosition;
        recration = go.transform.localRotation;
    }

      /// <summary>
      /// Set to true by the Close coroutine after 3 seconds.
      /// </summary>
      public bool close = false;

    void Update()
    {
        // Clicks before the prompt appears, or after it is hidden, do nothing.
        if (Input.GetMouseButtonDown(0))
        {
            if (zhishi.activeSelf)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.name=="light_08_01")
                    {
                        zhishi.SetActive(false);
                        StartCoroutine("Deng");
                        audElrct.clip = audClip[1];
                        audElrct.Play();
                        StartCoroutine("PlaySound3");
                        // The zero-duration tweens blacken the materials at once. The appliances
                        // are hidden in the OnComplete of sofa1's tween.
                        room.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        sofa1.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f).OnComplete(() =>
                        {
                            refrigerato.SetActive(false);
                            light.SetActive(false);
                            television.SetActive(false);
                            airconditioner.SetActive(false);
                        });
                        sofa2.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        sofa2_1.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        footcloth.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        toy1.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        toy2.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        car.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        juanjuanyang.transform.GetChild(1).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        juanjuanyang.transform.GetChild(2).gameObject.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        table.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        basketfall.GetComponent<Renderer>().material.DOColor(new Color(0, 0, 0), 0f);
                        aniYang.SetBool("weep", true);

                        // Stops the next lap and freezes the car animation. Deng hides the car
                        // later.
                        car1Move = false;
                        aniCar.enabled = false;

                        // Blocks further hits on this collider until PlayAgin re-enables the
                        // collider on light.
                        hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                        StartCoroutine("WaitTime");
                    }
                }
            }
        }
    }
}
