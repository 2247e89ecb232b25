/*
 * Drives a two-click scene. Pressing on the object named "Sea" walks the people group forward and
 * plays a travel clip. Pressing on "HouseCollider" walks them back and turns them toward point;
 * nine seconds later it shakes them and the house while the clip replays. Update raycasts from the
 * main camera and starts these coroutines, and two once-only flags keep each sequence from
 * restarting. The two flashing objects act as highlights that pass from the first target to the
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(AudioSource))]
public class PeopleMoveCtr : ARLogicBase
{
    public float Movespeed = 10;
    public bool istrigger = false;

    private Animator[] aniAray;

	public Transform people;
	public Transform point;
    [SerializeField]
	private Transform house;
    [SerializeField]
    private AudioSource aud;
	[SerializeField]
	private GameObject flashing;
	[SerializeField]
	private GameObject flashing2;

    private bool isOnceSea = true;
    private bool isOnceHouse = true;
    private bool isOnclikSea = false;

    void Awake()
    {
        // Falls back to a child named "People" when nothing is assigned in the Inspector.
        if (people == null) people = transform.Find("People");
		// Both highlight objects are required; if either is missing the method stops here, leaving
		// aud and aniAray unset for the rest of the sequence.
		if(flashing==null||flashing2==null)
		{
			Debug.LogError("Erroy! flashing1 or flashing1 is null");
			return;
		}
        aud = GetComponent<AudioSource>();
        // By default only animators on active objects under people are collected; this array is
        // the set of people every later coroutine drives.
        aniAray = people.GetComponentsInChildren<Animator>();
        Debug.Log(aniAray.Length);
		people.gameObject.SetActive(true);
		flashing2.SetActive(false);
		flashing.SetActive(true);
    }

	void Update()
    {

        // GetMouseButton is true on every frame the button is held, so the flags below are what
        // stop a long press from restarting the coroutines.
        if(Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if(Physics.Raycast(ray,out hitInfo))
            {
                if ( hitInfo.transform.name.Equals("Sea"))
                {
                    if (isOnceSea)
                    {
                        isOnceSea = false;
						people.gameObject.SetActive(true);
                        StartCoroutine(TotalMove());
						flashing.SetActive(false);
						flashing2.SetActive(true);
                    }
                }

                // Checked independently of the sea branch, so each target triggers its sequence
                // once, whichever is hit first.
                if ( hitInfo.transform.name.Equals("HouseCollider") )
                {
                    if (isOnceHouse)
                    {
                        isOnceHouse = false;
						flashing2.SetActive(false);
                        StartCoroutine(randomPosition());
                    }
                }
            }
        }
    }

    IEnumerator randomPosition()
    {
        // Both tweens take the group back to its local origin and zero rotation over 5 s, while
        // each person also walks to its own spot.
        people.DOLocalMove(Vector3.zero,5f);
        people.DOLocalRotate(Vector3.zero, 5f);
        for (int i = 0; i < aniAray.Length; i++)
        {
            // Each animated person needs a PeoplePosition component; LookAt turns it toward point
            // right after BackMove has reset its rotation.
            aniAray[i].GetComponent<PeoplePosition>().BackMove();
            aniAray[i].transform.LookAt(point);
        }
        yield return new WaitForSeconds(9f);
        StartCoroutine(HouseShock());
    }

    IEnumerator HouseShock()
    {
        Debug.Log("HouseShock");
        for (int i = 0; i < aniAray.Length; i++)
        {
            // Every person and the house shake for 7 s with a strength of 20 degrees about X.
            aniAray[i].transform.DOShakeRotation(7f,new Vector3(20,0,0));
        }
        house.DOShakeRotation(7f, new Vector3(20, 0, 0));
        aud.Stop();
		//获取身上存储的音频文件
        aud.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.travel, SoundPreloadMgr.SoundName.travel1) as AudioClip;
        aud.Play();
        aud.loop = false;
        isOnclikSea = false;
        yield break;
    }

    IEnumerator TotalMove()
    {
        Debug.Log("TotalMove");
        // Shows every person and sets Walk; the 4 s wait stops the walk one second before the 5 s
        // move and tilt tweens finish.
        SetPeopleState(aniAray, true, true);
        people.DOLocalMove(new Vector3(0, 0.3f, -1.6f ), 5f);
        people.DOLocalRotate(new Vector3(-10, 0, -2.5f), 5f);
        Debug.Log("isfor");
        yield return new WaitForSeconds(4f);
        for (int i = 0; i < aniAray.Length; i++)
        {
            aniAray[i].SetBool("Walk", false);
        }

		//获取身上存储的音频文件
        aud.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.travel, SoundPreloadMgr.SoundName.travel1) as AudioClip;
        aud.Play();
        aud.loop = false;
        isOnclikSea = true;
    }

	/// <summary>
	/// Applies the same visibility and Walk flag to every animator in the array; isPlay defaults to
	/// false.
	/// </summary>
	public void SetPeopleState(Animator[] ani, bool isShow, bool isPlay = false) 
    {
        for (int i = 0; i < ani.Length; i++)
        {
            ani[i].gameObject.SetActive(isShow);
            ani[i].SetBool("Walk", isPlay);
        }
    }
}
