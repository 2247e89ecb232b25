/*
 * Runs a timed AR scene in which walking townsfolk and birds are interrupted first by a rising
 * factory that darkens the sky, then by a second tap that sends the people to fixed markers. Start
 * snapshots the actors' local poses and starts background audio. Through PlayClick and
 * XuanquSetactive it also reveals firstXuanqu after five seconds. Update's raycasts drive the
 * rest: a hit on firstXuanqu sets firstClick, raises building_02 and schedules secondXuanqu 25
 * seconds later. A hit on secondXuanqu freezes FogCharMove, runs LineUp and schedules the bird
 * hide and the replay prompt. ResetAll stops coroutines and tweens, then RePosition and ReState
 * restore the snapshot and the colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class FogAR : ARLogicBase
{
  public GameObject bird_01 ;
  public GameObject bird_02 ;
  public GameObject bird_03 ;

  public GameObject female ;
  public GameObject male ;
  public GameObject oldman ;
  public GameObject male1 ;
  public GameObject female1 ;
  public GameObject oldman1 ;
  public GameObject oldwoman ;

  public GameObject building_01 ;
  public GameObject building_02 ;

  public GameObject cloud_03_01 ;
  public GameObject cloud_03_02 ;
  public GameObject cloud_03_03 ;

  public GameObject partObj2;
  public GameObject partObj3;
  public GameObject partObj4;
  public GameObject partObj5;
  public GameObject partObj6;

  public GameObject firstXuanqu;
  public GameObject secondXuanqu;

  /// <summary>
  /// World-space positions of the scene markers, found by name in Start. LineUp sends each
  /// character to one of these with DOMove, which also works in world space.
  /// </summary>
  private Vector3 firstposition ;
  private Vector3 firstposition1 ;
  private Vector3 secondposition ;
  private Vector3 secondposition1 ;
  private Vector3 thirdposition ;
  private Vector3 forthposition ;
  private Vector3 fifthposition ;

  public AudioClip fogClip;
  public AudioClip fogClip1;
  public AudioClip fogClip2;
  public AudioClip bgClip;
  public AudioClip Click;
  public AudioClip againPlay;

  public GameObject budling03_01 ;
  public Texture tex;
  /// <summary>
  /// Original texture of budling03_01, saved by RecordPosition so RePosition can undo the swap to
  /// tex made after the factory rises.
  /// </summary>
  private Texture tex1 ;

  private AudioSource fogAudio;
  private AudioSource fogAudio1;
  private AudioSource fogAudio2;

  [HideInInspector]
  public Light dirLight;
  /// <summary>
  /// False until firstXuanqu is hit. Update uses it to decide which button a click may trigger, and
  /// ResetAll sets it back to false.
  /// </summary>
  private bool firstClick = false;

  private ParticleSystem part2;
  private ParticleSystem part3;
  private ParticleSystem part4;
  private ParticleSystem part5;
  private ParticleSystem part6;

  private Animation aniBird1,aniBird2,aniBird3;
  private Animation aniFemale,aniMale,aniOldman,aniMale1,aniFemale1,aniOldman1,aniOldwoman;
  /// <summary>
  /// Local poses captured once by RecordPosition and written back by RePosition on every reset.
  /// </summary>
  private Vector3 veFemalePosition,veMalePosition,veMale1Position,veFemale1Position,veOldmanPosition,veOldman1Position,veOldwoanPosition;
  private Vector3 veBird1Position,veBird2Position,veBird3Position;

  private Vector3 veFemaleRoation,veMaleRoation,veMale1Roation,veFemale1Roation,veOldmanRoation,veOldman1Roation,veOldwoanRoation;
  private Vector3 veBird1Roation,veBird2Roation,veBird3Roation;

  private float totalTime;
  /// <summary>
  /// All Transforms under tree_07, including tree_07's own; the tint loops in HaveFactory and
  /// ReState skip entry 0.
  /// </summary>
  private Transform[] trees;
  private GameObject hill;

  private void Awake()
  {
    // Three separate sources let narration, click prompts and the looping fog sound overlap:
    // fogAudio carries bgClip, fogClip1 and fogClip2, fogAudio1 carries Click and againPlay, and
    // fogAudio2 carries the looping fogClip.
    gameObject.AddComponent<AudioSource>();
    gameObject.AddComponent<AudioSource>();
    gameObject.AddComponent<AudioSource>();

    // Sources are picked by index from GetComponents, which also returns any AudioSource already
    // on the object, so a pre-existing one would take one of these slots.
    AudioSource[] auSources = GetComponents<AudioSource>();
    fogAudio = auSources[0];
    fogAudio1 = auSources[1];
    fogAudio2 = auSources[2];
  }
  void RecordPosition()
  {
    // Must run before anything moves, so Start calls it first; these values are the baseline that
    // RePosition restores.
    tex1 = budling03_01.GetComponent<Renderer>().material.mainTexture;
    veFemalePosition = female.transform.localPosition;
    veMalePosition = male.transform.localPosition;
    veMale1Position = male1.transform.localPosition;
    veFemale1Position = female1.transform.localPosition;
    veOldmanPosition = oldman.transform.localPosition;
    veOldman1Position = oldman1.transform.localPosition;
    veOldwoanPosition = oldwoman.transform.localPosition;
    veBird1Position = bird_01.transform.localPosition;
    veBird2Position = bird_02.transform.localPosition;
    veBird3Position = bird_03.transform.localPosition;

    veFemaleRoation = female.transform.localEulerAngles;
    veMaleRoation = male.transform.localEulerAngles;
    veMale1Roation = male1.transform.localEulerAngles;
    veFemale1Roation = female1.transform.localEulerAngles;
    veOldmanRoation = oldman.transform.localEulerAngles;
    veOldman1Roation = oldman1.transform.localEulerAngles;
    veOldwoanRoation = oldwoman.transform.localEulerAngles;
    veBird1Roation = bird_01.transform.localEulerAngles;
    veBird2Roation = bird_02.transform.localEulerAngles;
    veBird3Roation = bird_03.transform.localEulerAngles;
  }
  void Start ()
  {

    RecordPosition();
    fogAudio.clip = bgClip;
    fogAudio.Play();
    // Starts the intro chain: Click plays after 2 s, and XuanquSetactive then shows firstXuanqu 3
    // s later, 5 s in total.
    StartCoroutine("PlayClick");
    aniBird1 = bird_01.GetComponent<Animation>();
    aniBird2 = bird_02.GetComponent<Animation>();
    aniBird3 = bird_03.GetComponent<Animation>();

    aniFemale = female.GetComponent<Animation>();
    aniMale = male.GetComponent<Animation>();
    aniOldman = oldman.GetComponent<Animation>();
    aniMale1 = male1.GetComponent<Animation>();
    aniFemale1 = female1.GetComponent<Animation>();
    aniOldman1 = oldman1.GetComponent<Animation>();
    aniOldwoman = oldwoman.GetComponent<Animation>();

    part2 = partObj2.GetComponent<ParticleSystem>();
    part3 = partObj3.GetComponent<ParticleSystem>();
    part4 = partObj4.GetComponent<ParticleSystem>();
    part5 = partObj5.GetComponent<ParticleSystem>();
    part6 = partObj6.GetComponent<ParticleSystem>();

    // Found by name, so the scene needs an object called "Directional light" with a Light;
    // HaveFactory and ReState tint it.
    dirLight = GameObject.Find("Directional light").GetComponent<Light>();
    building_01.SetActive(true);
    // building_02 starts hidden, 5 units below its final local origin. The first tap shows it and
    // tweens it up to (0,0,0) over 3 s.
    building_02.transform.localPosition = new Vector3(0,-5,0);
    building_02.SetActive(false);

    aniFemale.CrossFade("walk");
    aniFemale1.CrossFade("walk");
    aniMale.CrossFade("walk");
    aniMale1.CrossFade("walk");
    aniOldman.CrossFade("walk_01");
    aniOldman1.CrossFade("walk_01");
    aniOldwoman.CrossFade("walk_01");
    // Marker names are looked up exactly as written. If any one is missing, Find returns null and
    // reading its transform throws.
    firstposition = GameObject.Find("First").transform.position;
    firstposition1 = GameObject.Find("First1").transform.position;
    secondposition = GameObject.Find("Senond").transform.position;
    secondposition1 = GameObject.Find("Senond1").transform.position;
    thirdposition = GameObject.Find("Third").transform.position;
    forthposition = GameObject.Find("Forth").transform.position;
    fifthposition = GameObject.Find("Fifth").transform.position;

    trees = GameObject.Find("tree_07").gameObject.transform.GetComponentsInChildren<Transform>();
    hill = GameObject.Find("hill_03_011");

    // Both buttons start hidden and are revealed only by the timed coroutines.
    secondXuanqu.SetActive(false);
    firstXuanqu.SetActive(false);
  }
  IEnumerator PlayClick()
  {
    yield return new WaitForSeconds(2);
    fogAudio1.clip = Click;
    fogAudio1.Play();
    StartCoroutine("XuanquSetactive");
  }
  IEnumerator XuanquSetactive()
  {
    yield return new WaitForSeconds(3);
    firstXuanqu.SetActive(true);
  }
  IEnumerator SecXuanquSetactive()
  {
    // Started when firstXuanqu is hit, so the second button appears 25 s after the first tap.
    yield return new WaitForSeconds(25);
    secondXuanqu.SetActive(true);
  }
  /// <summary>
  /// Runs only from the completion callback of building_02's rise. It starts the five particle
  /// systems and tints the clouds, the light and the trees. The light reaches its pink tone in 5 s
  /// and cloud_03_03 its colour in 15 s; the other clouds and the trees take 20 s.
  /// </summary>
  void HaveFactory()
  {
    part2.Play();
    part3.Play();
    part4.Play();
    part5.Play();
    part6.Play();

    cloud_03_01.gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.2f,0.2f,0.2f),20.0f);
    cloud_03_02.gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.2f,0.2f,0),20);
    cloud_03_03.gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.2f,0.1f,0),15);
    dirLight.DOColor(new Color(.8f,.39f,.59f),5);
    for(int i = 0;i < trees.Length;i++)
    {
      // Entry 0 is tree_07's own Transform and is left untinted.
      if(i == 0){}
      else
      {
        trees[i].gameObject.GetComponent<Renderer>().material.DOColor(new Color(0.5f,0.3f,0.3f),20f);
      }
    }
  }
  /// <summary>
  /// Returns the actors to the Start snapshot. The birds are reactivated because BirdDisAppear
  /// deactivates them. building_02 is again dropped to y = -5 and hidden so the first tap can
  /// replay its rise.
  /// </summary>
  void RePosition()
  {
    bird_01.SetActive(true);
    bird_02.SetActive(true);
    bird_03.SetActive(true);

    aniFemale.CrossFade("walk");
    aniFemale1.CrossFade("walk");
    aniMale.CrossFade("walk");
    aniMale1.CrossFade("walk");
    aniOldman.CrossFade("walk_01");
    aniOldman1.CrossFade("walk_01");
    aniOldwoman.CrossFade("walk_01");
    building_02.transform.localPosition = new Vector3(0,-5,0);
    building_02.SetActive(false);

    female.transform.localPosition = veFemalePosition;
    male.transform.localPosition = veMalePosition;
    male1.transform.localPosition = veMale1Position;
    female1.transform.localPosition = veFemale1Position;
    oldman.transform.localPosition = veOldmanPosition;
    oldman1.transform.localPosition = veOldman1Position;
    oldwoman.transform.localPosition = veOldwoanPosition;
    bird_01.transform.localPosition = veBird1Position;
    bird_02.transform.localPosition = veBird2Position;
    bird_03.transform.localPosition = veBird3Position;

    female.transform.localEulerAngles = veFemaleRoation;
    male.transform.localEulerAngles = veMaleRoation;
    male1.transform.localEulerAngles = veMale1Roation;
    female1.transform.localEulerAngles = veFemale1Roation;
    oldman.transform.localEulerAngles = veOldmanRoation;
    oldman1.transform.localEulerAngles = veOldman1Roation;
    oldwoman.transform.localEulerAngles = veOldwoanRoation;
    bird_01.transform.localEulerAngles = veBird1Roation;
    bird_02.transform.localEulerAngles = veBird2Roation;
    bird_03.transform.localEulerAngles = veBird3Roation;
    budling03_01.GetComponent<Renderer>().material.mainTexture = tex1;
  }
  /// <summary>
  /// Sends each of the seven people to its own marker: LookAt turns them toward it, DOMove tweens
  /// their world position over 5 to 9 s, and OnComplete switches them to idle. The two women and
  /// two men switch to run first, while the old people keep walk_01. Every move ends before the 10
  /// s bird hide and the 12 s replay prompt started with it.
  /// </summary>
  void LineUp()
   {
     female.transform.LookAt(firstposition);
     aniFemale.CrossFade("run");
     female.transform.DOMove( firstposition,6,false).OnComplete(()=>
     {
       aniFemale.CrossFade("idle");
     });

     oldman1.transform.LookAt(secondposition);
     oldman1.transform.DOMove(secondposition,8,false).OnComplete(()=>
     {
       aniOldman1.CrossFade("idle");
     });
     oldwoman.transform.LookAt(secondposition1);
     oldwoman.transform.DOMove(secondposition1,8,false).OnComplete(()=>
     {
       aniOldwoman.CrossFade("idle");
     });

     aniFemale1.CrossFade("run");
     female1.transform.LookAt(thirdposition);
     female1.transform.DOMove(thirdposition,5,false).OnComplete(()=>
     {
       aniFemale1.CrossFade("idle");
     });
     aniMale1.CrossFade("run");
     male1.transform.LookAt(forthposition);
     male1.transform.DOMove(forthposition,6,false).OnComplete(()=>
     {
       aniMale1.CrossFade("idle");
     });

     oldman.transform.LookAt(firstposition1);
     oldman.transform.DOMove(firstposition1,8,false).OnComplete(()=>
     {
       aniOldman.CrossFade("idle");
     });
     aniMale.CrossFade("run");
     male.transform.LookAt(fifthposition);
     male.transform.DOMove(fifthposition,9,false).OnComplete(()=>
     {
       aniMale.CrossFade("idle");
     });
     // fogClip2 replaces whatever narration fogAudio was playing.
     fogAudio.clip = fogClip2;
     fogAudio.Play();
   }
   /// <summary>
   /// StopAllCoroutines comes first so a pending SecXuanquSetactive, BirdDisAppear or WaitPlay
   /// cannot fire after the reset. DOKill, without completing, drops LineUp's and building_02's
   /// tweens before their OnComplete runs, so neither HaveFactory nor the idle switches trigger
   /// late. PlayClick is then restarted to replay the 5 s intro.
   /// </summary>
   public override void ResetAll()
   {
     StopAllCoroutines();
     female.transform.DOKill();
     male.transform.DOKill();
     female1.transform.DOKill();
     male1.transform.DOKill();
     oldman.transform.DOKill();
     oldman1.transform.DOKill();
     oldwoman.transform.DOKill();
     building_02.transform.DOKill();
     firstXuanqu.SetActive(false);
     secondXuanqu.SetActive(false);
     StartCoroutine("PlayClick");
     // The UI is sent ReGame(false) here and ReGame(true) by WaitPlay. It is found by its
     // instantiated clone name and skipped if absent.
     var screen = GameObject.Find("UIScreen(Clone)");
     if(screen)
     screen.SendMessage("ReGame",false);
     RePosition();
     ReState();
     firstClick = false;
   }
  /// <summary>
  /// Also forwards the fix flag to a MoveModelToCamera on the parent, if one exists;
  /// transform.parent must not be null.
  /// </summary>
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
  /// Undoes what HaveFactory and the secondXuanqu tap changed. Each material and the light is
  /// DOKilled before its 1 s fade back to white, so a HaveFactory tween of 15 to 20 s that is still
  /// running cannot keep pulling the colour toward its dark target.
  /// </summary>
  void ReState()
  {
   part2.Stop();
   part3.Stop();
   part4.Stop();
   part5.Stop();
   part6.Stop();
   fogAudio2.Stop();
   for(int i=0;i<trees.Length;i++)
   {
     if(i == 0){}
     else
     {
       trees[i].gameObject.GetComponent<Renderer>().material.DOKill();
       trees[i].gameObject.GetComponent<Renderer>().material.DOColor(new Color(1,1,1),1f);
     }
   }
   cloud_03_01.gameObject.GetComponent<Renderer>().material.DOKill();
   cloud_03_02.gameObject.GetComponent<Renderer>().material.DOKill();
   cloud_03_03.gameObject.GetComponent<Renderer>().material.DOKill();
   dirLight.DOKill();
   cloud_03_01.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1,1,1),1);
   cloud_03_02.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1,1,1),1);
   cloud_03_03.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1,1,1),1);
   dirLight.DOColor(new Color(1,1,1),1);
   // Re-enables the walking script and the trigger colliders that the secondXuanqu tap turned off.
   female.GetComponent<FogCharMove>().enabled = true;
   male.GetComponent<FogCharMove>().enabled = true;
   female1.GetComponent<FogCharMove>().enabled = true;
   male1.GetComponent<FogCharMove>().enabled = true;
   oldman.GetComponent<FogCharMove>().enabled = true;
   oldman1.GetComponent<FogCharMove>().enabled = true;
   oldwoman.GetComponent<FogCharMove>().enabled = true;
   female.GetComponent<Collider>().isTrigger = true;
   male.GetComponent<Collider>().isTrigger = true;
   female1.GetComponent<Collider>().isTrigger = true;
   oldman.GetComponent<Collider>().isTrigger = true;
   oldman1.GetComponent<Collider>().isTrigger = true;
   oldwoman.GetComponent<Collider>().isTrigger = true;
   bird_01.GetComponent<Collider>().enabled = true;
   bird_02.GetComponent<Collider>().enabled = true;
   bird_03.GetComponent<Collider>().enabled = true;
  }
  /// <summary>
  /// Started with 12 s on the second tap. It tells the UI the round can be replayed, stops the fog
  /// loop and plays the againPlay prompt.
  /// </summary>
  IEnumerator WaitPlay(float time)
  {
    yield return new WaitForSeconds(time);
    GameObject screen = GameObject.Find("UIScreen(Clone)");
    if(screen)
    screen.SendMessage("ReGame",true);
    fogAudio2.Stop();
    fogAudio1.clip = againPlay;
    fogAudio1.Play();
  }
  /// <summary>
  /// Hides the birds 10 s after the second tap; RePosition turns them back on.
  /// </summary>
  IEnumerator BirdDisAppear(float time)
  {
    yield return new WaitForSeconds(time);
    bird_01.SetActive(false);
    bird_02.SetActive(false);
    bird_03.SetActive(false);

  }
  private void Update()
  {
    // Second stage, reachable only after firstClick. A held touch keeps touchCount above zero on
    // every frame, but hiding secondXuanqu on the hit means later raycasts no longer find it.
    if ((Input.GetMouseButtonDown(0)||Input.touchCount>0)&&firstClick == true)
    {
      Ray ray =Camera.main.ScreenPointToRay (Input.mousePosition);
      RaycastHit hit;
      if(Physics.Raycast(ray,out hit))
      {
        // Buttons are matched by collider object name, so the scene objects must be named exactly
        // "secondXuanqu" and "firstXuanqu".
        if(hit.collider.name == "secondXuanqu")
        {
          secondXuanqu.SetActive(false);
          // Stops the automatic back-and-forth walk so that only LineUp's tweens move the
          // characters, and makes their colliders solid; ReState reverses both.
          female.GetComponent<FogCharMove>().enabled = false;
          male.GetComponent<FogCharMove>().enabled = false;
          female1.GetComponent<FogCharMove>().enabled = false;
          male1.GetComponent<FogCharMove>().enabled = false;
          oldman.GetComponent<FogCharMove>().enabled = false;
          oldman1.GetComponent<FogCharMove>().enabled = false;
          oldwoman.GetComponent<FogCharMove>().enabled = false;

          female.GetComponent<Collider>().isTrigger = false;
          male.GetComponent<Collider>().isTrigger = false;
          female1.GetComponent<Collider>().isTrigger = false;
          oldman.GetComponent<Collider>().isTrigger = false;
          oldman1.GetComponent<Collider>().isTrigger = false;
          oldwoman.GetComponent<Collider>().isTrigger = false;
          bird_01.GetComponent<Collider>().enabled = false;
          bird_02.GetComponent<Collider>().enabled = false;
          bird_03.GetComponent<Collider>().enabled = false;

          // These coroutines receive 10 and 12 as their wait times. ResetAll's StopAllCoroutines
          // cancels them if the scene resets first.
          StartCoroutine("BirdDisAppear",10f);
          StartCoroutine("WaitPlay",12f);
          LineUp();
        }
      }
    }
    // First stage: only mouse presses count here. Because this block runs after the second-stage
    // block, setting firstClick to true cannot let the same click also trigger the secondXuanqu
    // branch.
    if (Input.GetMouseButtonDown(0)&&firstClick == false)
    {
      Ray ray =Camera.main.ScreenPointToRay (Input.mousePosition);
      RaycastHit hit;
      if(Physics.Raycast(ray,out hit))
      {
        if(hit.collider.name == "firstXuanqu")
        {
          firstXuanqu.SetActive(false);
          StartCoroutine("SecXuanquSetactive");
          fogAudio.clip = fogClip1;
          fogAudio.Play();
          GameObject.Find("building_03_01").GetComponent<BoxCollider>().enabled = true;
          firstClick = true;
          building_02.SetActive(true);
          // When the 3 s rise completes, the factory effects start and budling03_01 gets tex.
          // fogClip then loops on fogAudio2 until ReState or WaitPlay stops it.
          building_02.transform.DOLocalMove(new Vector3(0,0,0),3,false).OnComplete(()=>{
            HaveFactory();
            budling03_01.GetComponent<Renderer>().material.mainTexture = tex;
            fogAudio2.clip = fogClip;
            fogAudio2.loop = true;
            fogAudio2.Play();
          });
        }
      }
    }
  }
}
