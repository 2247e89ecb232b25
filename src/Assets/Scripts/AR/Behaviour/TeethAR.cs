/*
 * Runs a tooth-brushing AR lesson. A video on plane plays for 31 s while the tooth model sits on
 * the "Hide" layer; then the tooth is shown and a clip starts. Update polls KillBacteria1, which
 * waits until TeethMove has counted six hits and all six collected bacteria are inactive. It then
 * recolours the tooth, plays a clip and, 15 s later, sends ReGame to the UI screen. ResetAll
 * replays the video and restores tint, brush position, counters and bacteria, while SetObjFix and
 * OnDisable move plane between the "RealityPlane" anchor and this object's grandparent.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EasyAR;

public class TeethAR: ARLogicBase
{
	#region 私有属性
	/// <summary>
	/// While true, Update keeps checking for the win condition; it is cleared after a win and set
	/// again by a replay.
	/// </summary>
	private bool	reFlesh				=	true;
	private List<GameObject> bacteria = new List<GameObject>();
	private Vector3 toothBrushPosition;
	/// <summary>
	/// time counts seconds toward the next 2 s tick; times counts ticks and stops at 9.
	/// </summary>
	private float time=0;
	int times = 0;
	#endregion
	[HideInInspector] public GameObject plane;
	[HideInInspector] public GameObject tooth;

	AudioSource teethAudioSource;
	public AudioClip teethClip1;
	public AudioClip teethClip2;
	public AudioClip teethClip3;
	public AudioClip teethClip4;
	EasyAR.VideoPlayerBaseBehaviour CommonVideo;

	private void Awake()
	{
		gameObject.AddComponent<AudioSource>();
		teethAudioSource = GetComponent<AudioSource>();
		teethAudioSource.loop = false;
		// Cached so a replay can put the brush back where it started; GameObject.Find only finds
		// active objects, so the brush, Plane and Tooth must be active here.
		toothBrushPosition=GameObject.Find("toothbrush1_02_01").transform.localPosition;
		plane = GameObject.Find("Plane");
		tooth = GameObject.Find("Tooth");
	}
	void Start ()
	{
		Transform tooth32 = GameObject.Find("tooth1_02_01").transform;
		// The same yellowish tint a replay restores; KillBacteria1 swaps it for a neutral grey.
		tooth32.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.35f);
			
		FindBacteriaChild();
		CommonVideo = plane.GetComponent<VideoPlayerBaseBehaviour>();
		CommonVideo.Path = Application.persistentDataPath + "/AR/BS0102MK2016WSXD.mp4";
		CommonVideo.Storage = EasyAR.StorageType.Absolute;
		// The handler is empty, so reaching the end of the video triggers nothing; timing relies
		// on the fixed 31 s waits instead.
		CommonVideo.VideoReachEndEvent += new System.EventHandler(PlayEnd);
	}
	void PlayEnd(System.Object sender, System.EventArgs e)
	{
	}

	public override void OnGameShow()
	{
		// If the video plane is active, the tooth stays hidden until the 31 s elapse; otherwise it
		// is shown straight away.
		if(plane.activeSelf)
		{
			StartCoroutine(WaitForTimes());	
		}
		else{
			SetAllLayer(tooth.transform,"AR");
		}
	}

	private bool IsFlase()
	{
		// Returns true only when every collected bacterium is inactive, which also holds for an
		// empty list.
		foreach(GameObject item in bacteria)
		{
			if(item.activeSelf)
			{
				return false;
			}
		}	
		return true;		
	}
	public IEnumerator WaitForTimes()
	{
		SetAllLayer(tooth.transform, "Hide");
		yield return new WaitForSeconds(31f);
		teethAudioSource.clip = teethClip3;
		teethAudioSource.Play();
		SetAllLayer(tooth.transform,"AR");	
		plane.SetActive(false);
	}

	public void BlowUp()
	{
		
	}

	public void GrowUp()
	{
		if(plane.activeSelf)
		{
		}
		
	}

	/// <summary>
	/// 寻找细菌物体
	/// </summary>
	private void FindBacteriaChild()
	{
		// Find returns null for inactive or missing objects, so this must run while all six
		// bacteria are active; IsFlase later reads activeSelf on each entry.
		GameObject bacteria0 = GameObject.Find("bacteria_02_01");
		bacteria.Add(bacteria0);
		GameObject bacteria1 = GameObject.Find("bacteria_02_02");
		bacteria.Add(bacteria1);
		GameObject bacteria2 = GameObject.Find("bacteria_02_03");
		bacteria.Add(bacteria2);
		GameObject bacteria3 = GameObject.Find("bacteria_02_04");
		bacteria.Add(bacteria3);
		GameObject bacteria4 = GameObject.Find("bacteria_02_05");
		bacteria.Add(bacteria4);
		GameObject bacteria5 = GameObject.Find("bacteria_02_06");
		bacteria.Add(bacteria5);
	}
	#region Base
	/// <summary>
	/// 再玩一次
	/// </summary>
	public override void ResetAll()
	{
		// Started by name, so it can also be stopped by name.
		StartCoroutine("WaitPlayVideoAgain");
	}

	/// <summary>
	/// 固定模型
	/// </summary>
	/// <param name="fix"></param>
	public override void SetObjFix(bool fix)
	{
		base.SetObjFix(fix);
		// Detached: plane moves under "RealityPlane", is turned 90 degrees about Y and is scaled
		// to 0.145 in Z.
		if (fix)
		{
			//脱卡状态
			plane.transform.parent=(GameObject.Find("RealityPlane").transform);
			plane.transform.localRotation = Quaternion.Euler(0, 90, 0);
			plane.transform.localPosition=Vector3.zero;

			plane.transform.localScale = new Vector3(0.1f,1f,0.145f);
			print("脱卡");

		}
        else
		{
			//ar跟随
			plane.transform.parent=transform.parent.transform.parent ;
			plane.transform.localPosition=new Vector3(0,0,0);
			plane.transform.localRotation=Quaternion.Euler(0,0,0);
			plane.transform.localScale = new Vector3(0.1f,1f,0.06917271f);
			print("ar跟随");
		}
		// The fix flag is also passed to a MoveModelToCamera on the parent, when there is one.
		MoveModelToCamera mmts = transform.parent.GetComponent<MoveModelToCamera>();
		if (mmts)
		{
			mmts.SetFix(fix);
		}
	}

	/// <summary>
	/// 再次点击按钮刷新游戏视频等等
	/// </summary>
	public IEnumerator WaitPlayVideoAgain()
	{
		plane.SetActive(true);
		//显示UI提示
		GameObject screen = GameObject.Find("UIScreen(Clone)");
		if(screen)
		{
			// Sends ReGame with false as the replay starts; WaitTimePlay sends true after a win.
			screen.SendMessage("ReGame",false);
		}
		SetAllLayer(tooth.transform, "Hide");
		plane.GetComponent<VideoPlayerBaseBehaviour>().Play();
		// Same 31 s window as WaitForTimes, during which the tooth stays hidden.
		yield return new WaitForSeconds(31f);
		SetAllLayer(tooth.transform, "AR");
		teethAudioSource.clip = teethClip3;
		teethAudioSource.Play();
		plane.SetActive(false);
		GameObject.Find("toothbrush1_02_01").transform.localPosition=toothBrushPosition;
		Transform tooth21 = GameObject.Find("tooth1_02_01").transform;
			tooth21.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.35f);
			
		// Resets the tick counters, reactivates every bacterium so it can be hit again, and
		// re-enables win polling.
		time=0;
		times=0;
		foreach(GameObject item in bacteria)
		{
			item.SetActive(true);
		}
		reFlesh = true;
		// Puts plane back into the attached layout that SetObjFix(false) uses.
		plane.transform.parent=transform.parent.transform.parent ;
		plane.transform.localPosition=new Vector3(0,0,0);
		plane.transform.localRotation=Quaternion.Euler(0,0,0);
		plane.transform.localScale = new Vector3(0.1f,1f,0.06917271f);

	}
	/// <summary>
	/// 点击是否显示
	/// </summary>
	/// <param name="time"></param>
	private IEnumerator WaitTimePlay(float time)
	{
		yield return new WaitForSeconds(time);
		//显示UI提示
		GameObject screen = GameObject.Find("UIScreen(Clone)");
		if(screen)
		{
			screen.SendMessage("ReGame",true);
		}

		teethAudioSource.clip = teethClip4;
		teethAudioSource.Play();
	}

	/// <summary>
	/// 杀死细菌
	/// </summary>
	public GameObject KillBacteria1()
	{
		// Both must hold: the hit counter shared with TeethMove, and every collected bacterium
		// being inactive.
		if (TeethMove.count >= 6 && IsFlase())
        {
			Transform tooth21 = GameObject.Find("tooth1_02_01").transform;
			tooth21.gameObject.GetComponent<Renderer>().material.color = new Color(0.59f, 0.59f, 0.59f);
			// Resets TeethMove's shared counter so the next round starts from zero.
			TeethMove.count = 0;
			teethAudioSource.clip = teethClip2;
			teethAudioSource.Play();
			StartCoroutine("WaitTimePlay",15f);
			// Stops Update from re-running this check after the win; the method always returns
			// null.
			reFlesh = false;
        }
		return null;
	}
	#endregion
	private void Update()
	{
		if(reFlesh)
		{
			KillBacteria1();			
		}
		// Example: after 7 s, times is 3 and time holds about 1 s; from 18 s on, times stays at 9.
		time += Time.deltaTime;
		if(time>=2f && times<9)
		{
			time = 0;
			times ++;
		}
	}

	private void OnDisable()
	{
		// Returns plane to the attached parent and hides it, so it is not left under
		// "RealityPlane" while this object is disabled.
		plane.transform.parent=(transform.parent.transform.parent);
		plane.SetActive(false);
	}

}
