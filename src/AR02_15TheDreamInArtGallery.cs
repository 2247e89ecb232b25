/*
 * Runs one timed AR story scene. After the grow-in, Effect flies to a marker under ShaPi and
 * TheGreatWall pops up while ShaPi turns. The question clip then leads, 12 s later, into a timed
 * recording window. EndRecord comes from the 60 s timer or from Skill; it plays the reply and sets
 * index 2 and isSpeaking. Update waits until IsPlaying(0) is false, shows Ring and takes a tap on
 * shaxiaopi_01, which runs ShowAnimation1-3. These show guaiShou, birds and the picture and move
 * FixedPostion before EndGame sends ReGame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;


public class AR02_15TheDreamInArtGallery : ARLogicBase
{
    public GameObject Ring;    //点击圈圈
    public AudioClip[] clips;   //音频数组
    public GameObject TheGreatWall;  //长城
    public GameObject huaTong;  //录音按钮
    public GameObject huabi, huaBan; //画画笔，画板
    public Material[] mat;  //材质数组

    private GameObject pic;
    private GameObject birds;
    private GameObject guaiShou;

    private bool canClick = false; //是否能被点击
    private bool isSpeaking = false;  //是否正在播放音频

    private Animation ShaPi; //沙琪玛对象

    private GameObject Effect;
    private Vector3 effectPrePos;
    private GameObject EffectPos;  //飞机初始位置

    private int index = 0; //判断标志位

    /// <summary>
    /// Public, but Awake replaces it with the grandparent's FixdedPosition child, so an Inspector
    /// value is not kept.
    /// </summary>
    public Transform FixedPostion;
    private Vector3 PreFixedPos;

    void Awake()
    {
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
        // clips needs at least 10 entries, as NoVoice plays index 9. Background clip 8 uses 1 and
        // true, while story clips use 0 and false.
        script.PlayAudioClip(clips[8], 1, true);  //播放背景音
        ShaPi = transform.Find("fk02_01").GetComponent<Animation>();
        pic = transform.Find("pic").gameObject;
        birds = transform.Find("fk02_bird").gameObject;
        guaiShou = transform.Find("fk02_guaishou").gameObject;

        Effect = ShaPi.transform.Find("effect").gameObject;
        effectPrePos = Effect.transform.localPosition;
        EffectPos = ShaPi.transform.Find("effectPos").gameObject;
        FixedPostion = this.transform.parent.parent.Find("FixdedPosition");
        PreFixedPos = FixedPostion.localPosition;
    }


    // Use this for initialization
    void Start()
    {
        huabi.SetActive(true);
        huaBan.SetActive(true);
        huaTong.SetActive(false);
        canClick = false;
        Ring.SetActive(false);
        pic.SetActive(false);
        birds.SetActive(false);
        guaiShou.SetActive(false);
        Effect.SetActive(false);
        TheGreatWall.SetActive(false);

       
        // Starts at a tenth of its height and 0.1 below rest; both 1 s OutBack tweens bring it to
        // y 0 and full height.
        this.transform.localPosition = new Vector3(0, -0.1f, 0);
        this.transform.localScale = new Vector3(1, 0.1f, 1);
        this.transform.DOLocalMoveY(0, 1).SetEase(Ease.OutBack);
        this.transform.DOScaleY(1, 1).SetEase(Ease.OutBack);
        ShaPi.Play("fk02_huahua");

        Invoke("Drawing", 3);
    }

    // Update is called once per frame
    void Update()
    {
        if (isSpeaking)
        {
            if (!script.IsPlaying(0))
            {
                Ring.SetActive(true);
                isSpeaking = false;
                canClick = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name == "shaxiaopi_01")
                {
                    if (canClick)
                    {
                        if (index == 2) //沙琪玛悄悄话
                        {
                            Ring.SetActive(false);
                            StartCoroutine("ShowAnimation1");
                            index = 3;
                        }
                        if (index == 0)
                        {
                            GameObject obj = GameObject.Find("UIScreen(Clone)");
                            if (obj)
                            {
                                obj.SendMessage("Skill2", true);
                            }

                            index = 1;
                        }
                    }
                }
            }
        }
    }

    private void Drawing()
    {
        Effect.SetActive(true);
        // The flight takes 3 s. Then the wall grows along Z from 0 to 1 and ShaPi turns to y -180
        // over 3 s before Question runs, about 6 s after Drawing starts.
        Effect.transform.DOMove(EffectPos.transform.position, 3).OnComplete(() =>   //召唤飞机
       {
			TheGreatWall.SetActive(true);
			Effect.SetActive(false);
			TheGreatWall.transform.localScale = new Vector3(1, 1, 0);
		    TheGreatWall.transform.DOScaleZ(1, 1).SetEase(Ease.OutBack);
			ShaPi.transform.DORotate(new Vector3(0,-180, 0), 3).OnComplete(() =>
            {
				TheGreatWall.SetActive(false);
				Question();
			});
        });
    }

    private void Question() //回答问题
    {
        huabi.SetActive(false);
        huaBan.SetActive(false);
		ShaPi.Play ("fk02_talk");
		script.PlayAudioClip (clips [0], 0, false);
        // huaTong stays hidden during the question and is shown only when StartRecord runs 12 s
        // later.
        Invoke("StartRecord", 12);
    }

    private void StartRecord() //开始录音
    {
        huaTong.SetActive(true); //打开话筒
		canClick = true;
        ShaPi.Play("fk02_give");
        ShaPi.PlayQueued("xunhuan");
       GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ProgressBar",true);
		}

		// NoVoice fires at 30 s, TimeDown at 54 s and EndRecord at 60 s; an earlier EndRecord via
		// Skill cancels those still pending.
		Invoke ("NoVoice", 30);
		Invoke ("EndRecord",60);
		Invoke ("TimeDown", 54);
    }


    public void NoVoice()
    {
		script.PlayAudioClip(clips[9],0,false);
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", true);
		}
    }
    private void TimeDown()
    {
        script.PlayAudioClip(clips[7], 0, false);
    }
    private void EndRecord()//停止录音
    {
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("Skill2", false);
			obj.SendMessage("ProgressBar", false);
		}

		huaTong.SetActive (false);
		canClick = false;
		// isSpeaking makes Update wait for reply clip 1 to end before it shows Ring and sets
		// canClick; index 2 then lets the next tap start the story.
		isSpeaking = true;
        ShaPi.Play("fk02_talk");
		script.PlayAudioClip (clips [1], 0, false);
		index = 2;
		CancelInvoke ();
    }

    /// <summary>
    /// From the tap, ShowAnimation1 takes 3 s, ShowAnimation2 6 s and ShowAnimation3 4 s, and
    /// EndGame runs 3 s later, about 16 s in all. guaiShou, birds and pic appear one after another.
    /// </summary>
    private IEnumerator ShowAnimation1() //沙琪玛悄悄话
    {
        yield return new WaitForSeconds(1);
		script.PlayAudioClip (clips [3], 0, false);
        yield return new WaitForSeconds(2);
		guaiShou.SetActive (true);
        // FixedPostion moves to a fixed point when guaiShou appears and stays there until ResetAll
        // restores PreFixedPos.
        FixedPostion.localPosition = new Vector3(4.06f, 1.078f, -2.1859f);
        StartCoroutine("ShowAnimation2");
    }

    private IEnumerator ShowAnimation2()
    {
        yield return new WaitForSeconds(3);
		script.PlayAudioClip (clips [4], 0, false);
		
        guaiShou.SetActive(false);
        birds.SetActive(true);
     
        yield return new WaitForSeconds(3);
        StartCoroutine("ShowAnimation3");
    }

    private IEnumerator ShowAnimation3()
    {
        yield return new WaitForSeconds(1);
		script.PlayAudioClip (clips [5], 0, false);
		birds.SetActive(false);
        pic.SetActive(true);
        // mat needs at least two entries: mat[0] is shown first and mat[1] 3 s later.
        pic.GetComponent<Renderer>().material = mat[0];
        yield return new WaitForSeconds(3);
        pic.GetComponent<Renderer>().material = mat[1];
        Invoke("EndGame", 3);
    }

    void EndGame()
    {

        // Clears leftover timers and coroutines before the closing clip 6 and the ReGame message
        // with true.
        CancelInvoke();
        StopAllCoroutines();

		script.PlayAudioClip (clips [6],0,false);
		GameObject obj = GameObject.Find ("UIScreen(Clone)");
		if(obj)
		{
			obj.SendMessage("ReGame", true);
		}
    }

    public override void Skill()
    {
        EndRecord();

    }

    /// <summary>
    /// Sends ReGame with false and restores objects and flags. It puts ShaPi at the world origin
    /// facing y -60, returns Effect to its saved local position and restores FixedPostion, then
    /// replays fk02_huahua and runs Drawing after 3 s.
    /// </summary>
    public override void ResetAll()
    {
        GameObject obj = GameObject.Find("UIScreen(Clone)");
        if (obj)
        {
            obj.SendMessage("ReGame", false);
        }
        Ring.SetActive(false);
        huaTong.SetActive(false);
        canClick = false;
        pic.SetActive(false);
        huabi.SetActive(true);
        huaBan.SetActive(true);
        ShaPi.transform.position = Vector3.zero;
        ShaPi.transform.eulerAngles = new Vector3(0, -60, 0);
        Effect.transform.localPosition = effectPrePos;
        index = 0;
        TheGreatWall.SetActive(false);

        FixedPostion.localPosition = PreFixedPos;
        ShaPi.Play("fk02_huahua");
        Invoke("Drawing", 3);
    }
    /// <summary>
    /// Passes the fix flag on to a MoveModelToCamera on the parent when one exists; otherwise only
    /// the base handling runs.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera moveCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveCamera)
        {
            moveCamera.SetFix(fix);
        }
    }
}
