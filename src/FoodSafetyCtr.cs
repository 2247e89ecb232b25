/*
 * Runs a feeding scene in which tapping food makes the animated character eat; two foods lead to a
 * sick reaction and a replay prompt. Start and PlayAgain run WaitWatchFood, which keeps the food
 * colliders off while the intro clip plays. Update raycasts clicks, and ResetAnimator watches the
 * animator until the eating clip finishes. ResetAll and PlayAgain restore the food, the flags and
 * the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class FoodSafetyCtr : ARLogicBase
{

  [SerializeField]
  private Animator ani;

  [SerializeField]
  private AudioSource adu;

  public AudioClip againClip;
  public AudioClip watchfoodClip;


  public GameObject[] foods;
  bool isOnce = true;
  bool isplaying = false;

  private Camera myCamera;

  void Start ()
  {
    if(ani==null)
    {
      Debug.LogError("ani is null!!");
    }
    if(adu==null)
    {
      // RequireComponent guarantees an AudioSource on this object, so this fallback always finds
      // one.
      adu=GetComponent<AudioSource>();
    }
    StartCoroutine(WaitWatchFood(2));
    ani.SetBool("Good",false);
    ani.SetBool("Bad",false);



  }
  /// <summary>
  /// Food colliders stay off for the given time so no tap interrupts watchfoodClip. Afterwards the
  /// shared tap prompt plays and the food becomes clickable.
  /// </summary>
  IEnumerator WaitWatchFood(float time)
  {
    foreach (var item in foods)
    {
      item.GetComponent<Collider>().enabled = false;
    }
    adu.clip = watchfoodClip;
    adu.Play();
    yield return new WaitForSeconds(time);
    adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.common,SoundPreloadMgr.SoundName.dianyixia) as AudioClip;
    adu.Play();
    foreach (var item in foods)
    {
      item.GetComponent<Collider>().enabled = true;
    }
  }
    void Update ()
    {
      if (Input.GetMouseButtonDown(0))
        {
            if (myCamera == null)
            {
                // Found by the object name "Camera" on the first click, then cached.
                myCamera = GameObject.Find("Camera").GetComponent<Camera>();
            }
            Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
              // isplaying blocks further food only after a bad item. A good item never sets it, so
              // good items can be eaten one after another.
              if(hit.transform.name.Contains("food_15")&&isplaying==false)
              {
                Debug.Log("11:"+hit.transform.name);
                hit.transform.gameObject.SetActive(false);
                ani.Play("eating_15_01");
                adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.FoodSafety,SoundPreloadMgr.SoundName.eat_15) as AudioClip;
                adu.Play();
                // Names containing "03" or "05" count as bad: they lock further taps, schedule the
                // replay prompt 12 s later and end in the sick animation.
                if(hit.transform.name.Contains("03")||hit.transform.name.Contains("05"))
                {
                  Debug.Log("过期食品");
                  isOnce = false;
                  isplaying = true;
                  StartCoroutine(WaitPlay(12));
                  StartCoroutine(ResetAnimator(true));
                }
                else
                {
                  StartCoroutine(ResetAnimator(false));
                  Debug.Log("不过期食品");
                }
              }
            }
        }
    }
    IEnumerator WaitPlay(float time)
    {
      yield return new WaitForSeconds(time);
      GameObject screen = GameObject.Find("UIScreen(Clone)");
      if(screen)
      screen.SendMessage("ReGame",true);
      adu.clip = againClip;
      adu.Play();
    }
    /// <summary>
    /// Sends the UI ReGame(false) before PlayAgain clears the round; WaitPlay is what sends
    /// ReGame(true).
    /// </summary>
    public override void ResetAll()
    {
      GameObject screen = GameObject.Find("UIScreen(Clone)");
      if(screen)
      screen.SendMessage("ReGame",false);
      PlayAgain();
    }
    public override void SetObjFix(bool fix)
    {
      base.SetObjFix(fix);
      MoveModelToCamera move = transform.parent.GetComponent<MoveModelToCamera>();
      if (move)
      {
        move.SetFix(fix);
      }
    }
    /// <summary>
    /// Returns the animator to New State, clears the flags and reactivates any eaten food.
    /// </summary>
    void PlayAgain()
    {
      ani.Play("New State");
      isOnce = true;
      isplaying = false;
      foreach (var item in foods)
      {
        if(!item.gameObject.activeSelf)
        {
          item.SetActive(true);
        }
      }
      // Runs after the food is reactivated and before WaitWatchFood restarts, cancelling a pending
      // WaitPlay or ResetAnimator from the last round.
      StopAllCoroutines();
      StartCoroutine(WaitWatchFood(2));
    }
    /// <summary>
    /// Polls once per frame until eating_15_01 passes normalizedTime 1, one full play. For a good
    /// item it returns to New State and ends. For a bad one it plays hungry_15_01 and the unWell_15
    /// sound, then keeps looping without matching again, since the state is no longer eating_15_01,
    /// until PlayAgain stops it.
    /// </summary>
    IEnumerator ResetAnimator(bool isOver)
     {
       while (true)
       {
         AnimatorStateInfo animatorInfo = ani.GetCurrentAnimatorStateInfo(0);

         if (animatorInfo.normalizedTime > 1.0f && animatorInfo.IsName("eating_15_01"))
         {
           if(isOver)
           {
             Debug.Log("11"+isOver);
             ani.Play("hungry_15_01");
             adu.Stop();
             adu.clip = SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.FoodSafety,SoundPreloadMgr.SoundName.unWell_15) as AudioClip;
             adu.Play();
           }
           else
           {
             ani.Play("New State");
             yield break;
           }
         }
         yield return new WaitForEndOfFrame() ;
       }
     }
}
