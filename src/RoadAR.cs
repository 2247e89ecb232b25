/*
 * Runs a road lesson in which cars driven by MoveLeft and MoveRight loop while isDrive is set;
 * this component holds the shared state those cars read. An intro voice plays once the voice
 * manager is idle, and the building_01 tap target appears 18 s after Start. Tapping it sets state
 * 1, which slows the cars and stops their wrapping. The tap also schedules the car sound, further
 * voices and, after 25 s, ReGame(true) on the UI screen. ResetAll stops coroutines, destroys
 * cloned descendants and restores the four cars' positions and flags.
 */
using UnityEngine;
using System.Collections;

public class RoadAR : ARLogicBase {


    public Camera roadCamera;


    public GameObject roadClick;
    public GameObject[] moveToRightCar;
    public GameObject[] moveToLeftCar;

    [HideInInspector]
    public bool isDrive;

    public GameObject car1;
    public GameObject car2;
    public GameObject car3;
    public GameObject car4;

    public static GameObject incar1;
    public static GameObject incar2;

    [HideInInspector]
    public int rightNum=0;

    [HideInInspector]
    public int leftNum = 0;

    public AudioClip carClip; //点击building_01播放汽车的声音
    /// <summary>
    /// Index 3 is also played, at the intro and on reset, so the array needs at least four entries.
    /// </summary>
    public AudioClip[] clips;//点击播放的语音  1接下的音乐。2，播放最后一句。3，进入时播放的语音





    private AudioSource audCar;

    private bool oneClick = true;
    private int once = 0;
    [HideInInspector]
    public int state=0;
    private float time = 0;

    private int times = 0;

    private Vector3 car1Position;
    private Vector3 car2Position;
    private Vector3 car3Position;
    private Vector3 car4Position;

    [HideInInspector]
    private GameObject voiceObj;

    public GameObject hand1;

    //添加属性Instance,使脚本实例化；
    private static RoadAR instance;

    /// <summary>
    /// Returns the component registered in Awake; the car scripts read isDrive, state and rightNum
    /// through it every frame.
    /// </summary>
    public static RoadAR GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new RoadAR();
            }
            return instance;
        }
    }
    //获取物体的初始位置
    void Awake()
    {
        incar1 = car1;
        incar2 = car2;
        instance = this;
        if(roadCamera != null) roadCamera.gameObject.SetActive(false);

        voiceObj = GameObject.Find("ARVoice");
        if (voiceObj)
        {
            script = voiceObj.GetComponent<VoiceManager>();
        }
        // Start positions are saved before any car moves so that ResetAll can put all four back.
        OgrionPosition();
        isDrive = true;

        gameObject.AddComponent<AudioSource>();
        audCar = gameObject.GetComponent<AudioSource>();
    }


    private void OgrionPosition()
    {
        car1Position = car1.transform.localPosition;
        car2Position = car2.transform.localPosition;
        car3Position = car3.transform.localPosition;
        car4Position = car4.transform.localPosition;
    }


    void Start () {
        roadClick.SetActive(false);
        StartCoroutine("WaitCanClick", 18f);
    }

    /// <summary>
    /// Runs 25 s after the building tap. It cuts off the car sound, plays clips[0] and reports
    /// ReGame(true) to the UI screen when that exists.
    /// </summary>
    IEnumerator WaitTime(float time)  //25s后播放音乐
    {
        yield return new WaitForSeconds(time);
        audCar.Stop();
        PlayVoice(clips[0]);
        
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {                //进行判断是防止在播放完语音后将场景直接关闭则获取不到UIScreen
            screen.SendMessage("ReGame", true);
        }
    }

    IEnumerator WaitPlayEnd(float time) //目的是小汽车的声音结束后，播放voice3.mp3
    {
        yield return new WaitForSeconds(time);
        PlayVoice(clips[2]);
    }

    IEnumerator WaitCanClick(float time)
    {
        print("-----------------调用~~~~~~");
        yield return new WaitForSeconds(time);
        roadClick.SetActive(true);
    }

    IEnumerator WaitCarSound(float time)
    {
        yield return new WaitForSeconds(time);
        audCar.clip = carClip;
        audCar.spread = 0.7f;
        audCar.Play();
    }



	// Update is called once per frame
	void Update ()
	{
	    if (isTalking)
	    {
	        if (script != null)
	        {
	            if (!script.IsPlaying())
	            {
	                isTalking = false;
	            }
	        }
	    }
        else {
            
            // Once talking is over, reaching rightNum 2 in state 1 plays clips[2]; moving to state
            // 2 keeps it from repeating.
            if (state == 1 && rightNum==2)
            {
                PlayVoice(clips[2]);
                state = 2;
            }
        }

        


        //点击剧场，汽车移动
        if (Input.GetMouseButtonDown(0)|| (Input.touchCount>0 && Input.GetTouch(0).phase==TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "building_01")
                {
                    // roadClick is active only once the 18 s wait has passed. Turning off the
                    // building's BoxCollider allows just one tap until ResetAll turns it back on.
                    if (roadClick.gameObject.activeSelf)
                    {
                       
                        hit.collider.gameObject.GetComponent<BoxCollider>().enabled = false;
                        roadClick.SetActive(false);
                        StartCoroutine("WaitTime", 25f);
                        print("点击到了剧场");
                        state = 1;
                        StartCoroutine("WaitCarSound", 6f);
                        audCar.loop = false;
                        PlayVoice(clips[1]);
                        // oneClick is false once the intro voice has played, and only then is
                        // clips[2] scheduled 5 s after the tap.
                        if (!oneClick)
                        {
                            StartCoroutine("WaitPlayEnd", 5f);
                        }

                    }
                }
            }
        }


        time += Time.deltaTime;
        // times goes up once every 1.5 s and stops at 10, which takes 15 s.
        if (time >= 1.5 &&times <10)
        {
            times++;
            time = 0;
        }



        //播放语音
        if (state == 0 && script != null && !script.IsPlaying() && oneClick)
        {
            PlayVoice(clips[3]);
            state = -1;
            oneClick = false;
            state = 0;
            once = 1;

        }
    }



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
    /// Moves the first two cars of each array to the world origin, so both arrays need at least two
    /// entries.
    /// </summary>
    public void ResetDrivePos()
    {
        for (int i = 0; i < 2; i++)
        {
            moveToRightCar[i].transform.position = Vector3.zero;
            moveToLeftCar[i].transform.position = Vector3.zero;
        }
    }

    //销毁克隆体
    void DestroyClone()
    {
        // Collects the active descendants, this object included, and destroys every one whose name
        // contains "(Clone)". Destroy takes effect after the frame, so the logged name can still
        // be read.
        Transform[] trans = this.gameObject.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {
            if (trans[i].gameObject.name.Contains("(Clone)"))
            {
                GameObject.Destroy(trans[i].gameObject);
                Debug.Log("Destroy: " + trans[i].gameObject.name);
            }
        }
    }

    public override void ResetAll()
    {
        // Coroutines are stopped before WaitCanClick is restarted, so a tap unlock or voice left
        // pending from the last round cannot fire.
        StopAllCoroutines();
        audCar.Stop();
        roadClick.SetActive(false);
        PlayVoice(clips[3]);
        StartCoroutine("WaitCanClick", 18f);
        GameObject screen = GameObject.Find("UIScreen(Clone)");
        if (screen)
        {
            screen.SendMessage("ReGame", false);
        }
        GameObject.Find("building_01").gameObject.GetComponent<BoxCollider>().enabled = true;
        DestroyClone();
        isDrive = true;
        // car1 and car4 must carry MoveRight, and car2 and car3 must carry MoveLeft. Clearing
        // isStop lets cars that collided drive again.
        MoveRight right1 = car1.GetComponent<MoveRight>();
        right1.isStop = false;
        MoveRight right4 = car4.GetComponent<MoveRight>();
        right4.isStop = false;
        MoveLeft left2 = car2.GetComponent<MoveLeft>();
        left2.isStop = false;
        MoveLeft left3 = car3.GetComponent<MoveLeft>();
        left3.isStop = false;
        state = 0;
        // rightNum goes back to 0 so the voice at 2 and the car_03 choice at 3 work again.
        rightNum = 0;
        car1.transform.localPosition = car1Position;
        car2.transform.localPosition = car2Position;
        car3.transform.localPosition = car3Position;
        car4.transform.localPosition = car4Position;
    }


}
