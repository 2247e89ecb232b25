/*
 * Provides public handlers for an animated machine scene: the start and end handlers set
 * DryEarthCtr's static flags and swap which particle object is visible, and the rest play sounds.
 * Audio sources are looked up on first use. isOnceMachine and isOnceAni are private and only
 * cleared here, so each guarded sound plays at most once per component.
 */
using DG.Tweening;
using UnityEngine;

public class DrinkAnimation : MonoBehaviour {

    private Animator ani;
    [SerializeField]
    private GameObject particles_shapi;
    [SerializeField]
    private GameObject particle_machine;

    private AudioSource aud_shapi;
    private AudioSource aud_dianyixia;
    private AudioSource aud_Machine;
    /// <summary>
    /// 只播放一次音效
    /// </summary>
    private bool isOnceMachine = true;
    /// <summary>
    /// 只播放一次音效
    /// </summary>
    private bool isOnceAni = true;

    private void Awake()
    {
        ani = GetComponent<Animator>();

        // Both particle objects start hidden until a handler shows one.
        particles_shapi.SetActive(false);
        particle_machine.SetActive(false);
    }


    /// <summary>
    /// 机器工作结束
    /// </summary>
    public void OverMachineAni()
    {
        // Uses the AudioSource on the first DryEarthCtr found; if none exists, the member access
        // throws.
        if (aud_dianyixia == null) aud_dianyixia = FindObjectOfType<DryEarthCtr>().transform.GetComponent<AudioSource>();
        DryEarthCtr.isOver_machine = true;
        DryEarthCtr.isStart_machine = false;
        particles_shapi.SetActive(true);
        particle_machine.SetActive(false);
        // Plays the sound only on the first end; later ends just swap particles.
        if (isOnceAni)
        {
            aud_dianyixia.Play();
            isOnceAni = false;
        }
    }

    /// <summary>
    /// 机器开始工作
    /// </summary>
    public void StartMachineAni()
    {
        DryEarthCtr.isStart_machine = true;
        Debug.Log("StartMachineAni" + DryEarthCtr.isStart_machine);
        DryEarthCtr.isOver_machine = false;
        particles_shapi.SetActive(false);
        particle_machine.SetActive(true);
        if (isOnceMachine)
        {
            StartPlaySound_DianYiXia();
            isOnceMachine = false;
        }
    }

    /// <summary>
    /// 开始播放点一下的声音
    /// </summary>
    public void StartPlaySound_DianYiXia()
    {
        if (aud_dianyixia == null) aud_dianyixia = FindObjectOfType<DryEarthCtr>().transform.GetComponent<AudioSource>();
        aud_dianyixia.Play();
    }

    /// <summary>
    /// 开始第二次屏幕动画
    /// </summary>
    public void StartForAni()
    {
        DryEarthCtr.isForAni = true;
        particles_shapi.SetActive(true);
        particle_machine.SetActive(false);
    }

    /// <summary>
    /// 开始播放喝水的声音
    /// </summary>
    public void StartPlaySound_Drink()
    {
        // aud_shapi and aud_Machine both take this object's first AudioSource, so the clip
        // assigned here is also what StartPlaySound_Machine plays.
        if (aud_shapi == null) aud_shapi = GetComponent<AudioSource>();
        // The as cast yields null when the loaded asset is not an AudioClip.
        aud_shapi.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.Dryearth, SoundPreloadMgr.SoundName.Drink) as AudioClip;
        aud_shapi.Play();
    }

    public void StartPlaySound_Machine()
    {
        if (aud_Machine == null) aud_Machine = GetComponent<AudioSource>();
        aud_Machine.Play();
    }

    public void StopPlaySound_Machine()
    {
        if (aud_Machine == null) aud_Machine = GetComponent<AudioSource>();
        aud_Machine.Stop();
    }
}
