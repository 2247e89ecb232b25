/*
 * Walks a character to targetPoint1 and then targetPoint2 using its CharacterController, playing a
 * preloaded sound at the start, and then turns it and plays "fetch_for". Only after that walk ends
 * does Update accept clicks. A mouse release is raycast: a hit on "shaxiaopi_01" plays a fetch
 * animation once the static isOver_machine flag is true, and a hit on "machine" plays the
 * machine's "Take" animation once isStart_machine is true. The three static flags are read here,
 * but this class never sets any of them to true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
//  AR-Machine+Dryearth+animation with script for character controller
/// </summary>
public class DryEarthCtr : ARLogicBase {

    [SerializeField]
    private Transform targetPoint1;

    [SerializeField]
    private Transform targetPoint2;
    
    [SerializeField]
    private Transform shapi_Player;

    [SerializeField]
    private Animator ani_Machine;

    [SerializeField]
    private GameObject particles_shapi;

    [SerializeField]
    private GameObject particle_machine;

    public float speed = 2f;
    Animator ani;
    AudioSource aud_shapi;
    CharacterController chara;

    Transform currentTargetPoint;

    public static bool isForAni = false;     //判断是否要切换到Fetch_for动画
    public static bool isOver_machine = false;   //判断机械手的Put动画播放完成
    public static bool isStart_machine = false;  //判断机械手的Take动画播放完成

    bool isNear = false;

    // Use this for initialization
    void Start ()
    {
        // An early return leaves ani and chara unset and skips the walk coroutine, so isNear stays
        // false and Update ignores all input.
        if (shapi_Player == null)
        {
            Debug.LogError("shapi_Player is null");
            return;
        }
        if (targetPoint1 == null || targetPoint2 == null)
        {
            Debug.LogError("targetPoint1 or targetPoint2 is null");
            return;
        }
        if (ani_Machine == null)
        {
            Debug.LogError("ani_Machine is null");
            return;
        }

        ani = shapi_Player.GetComponent<Animator>();
        aud_shapi = shapi_Player.GetComponent<AudioSource>();
        chara = shapi_Player.GetComponent<CharacterController>();

        currentTargetPoint = targetPoint1;
        // Aiming at a point at the player's own height turns it only around the vertical axis, so
        // forward stays level for SimpleMove.
        shapi_Player.LookAt(new Vector3(targetPoint1.position.x, shapi_Player.position.y, targetPoint1.position.z));
        // This runs after aud_shapi is taken from the player, so the clip plays on the player's
        // AudioSource.
        StartPlaySound_Dryearth();
        StartCoroutine(Walk_callback());
    }
	
	// Update is called once per frame
	void Update () {

        // Clicks are ignored until Walk_callback has reached targetPoint2 and set isNear.
        if (isNear == false)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.name.Equals("shaxiaopi_01"))
                {
                    if (isOver_machine == false)    //如果机械手没有切换成放置状态 就返回
                        return;

                    // isForAni picks "fetch_for" over "fetch_01_ba" and is cleared after use, so
                    // the next click plays "fetch_01_ba" unless the flag is set again.
                    if (isForAni == false)
                    {
                        ani.Play("fetch_01_ba");
                    }
                    else
                    {
                        ani.Play("fetch_for");
                        isForAni = false;
                    }
                    // Both particle objects are hidden after an accepted click on either target.
                    particles_shapi.SetActive(false);
                    particle_machine.SetActive(false);
                }
                else if (hit.transform.name.Equals("machine"))
                {
                    if (isStart_machine == false)    //如果机械手没有切换成颜色块抓起状态 就返回
                        return;

                    ani_Machine.Play("Take");   //机械手动作
                    isForAni = false;
                    particles_shapi.SetActive(false);   //颜色块碰撞机械手 粒子
                    particle_machine.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs one step per frame: it moves forward until within 0.1 units in XZ of the current
    /// target, then either switches targets or finishes.
    /// </summary>
    IEnumerator Walk_callback()
    {
        while (true)
        {
            float distance = IgnoreYDistance(shapi_Player.position, currentTargetPoint.position);

            // At speed 2 and 60 fps, SimpleMove covers about 0.033 units per frame, well inside
            // the 0.1 tolerance.
            if (distance <= 0.1f)
            {
                // The current target is matched by name, not by reference.
                if (currentTargetPoint.name.Equals(targetPoint1.name))
                {
                    currentTargetPoint = targetPoint2;
                    shapi_Player.LookAt(new Vector3(targetPoint2.position.x, shapi_Player.position.y, targetPoint2.position.z));
                }
                else
                {
                    ani.Play("fetch_for");
                    shapi_Player.transform.rotation *= Quaternion.Euler(new Vector3(0, -60, 0));        //调整颜色块的待待机角度
                    isNear = true;
                    // Ends the coroutine, so the character stops here and Update takes over.
                    yield break;
                }
            }
            else
            {
                // SimpleMove ignores the y of the velocity, applies gravity and scales by frame
                // time itself.
                chara.SimpleMove(shapi_Player.forward * speed);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 开始播放干土砾的声音 额外添加的脚本
    /// </summary>
    public void StartPlaySound_Dryearth()
    {
        // Falls back to this object's AudioSource when the method runs before Start has set
        // aud_shapi.
        if (aud_shapi == null)
            aud_shapi = GetComponent<AudioSource>();

        // The "as" cast yields null if the preloaded asset is not an AudioClip.
        aud_shapi.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.Dryearth, SoundPreloadMgr.SoundName.Dryearth) as AudioClip;
        aud_shapi.Play();
    }

    /// <summary>
    /// 忽略Y轴范围 计算两个,以世界坐标为准
    /// </summary>
    /// <param name="v1"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    public float IgnoreYDistance(Vector3 v1,Vector3 v2)
    {
        // With y zeroed, (0,5,0) and (3,0,4) are 5 units apart.
        Vector3 v1NoY = new Vector3(v1.x, 0, v1.z);
        Vector3 v2NoY = new Vector3(v2.x, 0, v2.z);
        float distance = Vector3.Distance(v1NoY, v2NoY);
        return distance;
    }
}
