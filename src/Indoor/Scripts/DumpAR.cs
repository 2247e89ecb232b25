/*
 * Sets up an AR garbage-sorting scene: GarbageMove is added to nine garbage objects, a hand hint
 * bobs on a looping tween, and two Canvas images are created, with their Image components
 * published as the statics isRight and isWrong. isClip walks a sound sequence. The first click
 * hides the hand and plays dumpClip1 (1); when that ends, dumpClip2 plays (2). Once all nine
 * garbage objects are inactive, both images are made transparent and dumpClip3 plays (3), and
 * after that PlaySound is no longer called. Each frame, Update also fades isWrong back to
 * transparent.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;


/// <summary>
/// ar分类垃圾左脚本
/// </summary>
public class DumpAR : MonoBehaviour {

    public GameObject garbage1;
    public GameObject garbage2;
    public GameObject garbage3;
    public GameObject garbage4;
    public GameObject garbage5;
    public GameObject garbage6;
    public GameObject garbage7;
    public GameObject garbage8;
    public GameObject garbage9;

    /// <summary>
    /// These are static so other scripts can reach the feedback images; CreateImage assigns them.
    /// </summary>
    public static Image isRight;
    public static Image isWrong;

    bool wan = false;

    /// <summary>
    /// 移动方向
    /// </summary>
    Vector3 direction;

    /// <summary>
    /// 音频组件
    /// </summary>
    AudioSource dumpAudioSource;

    /// <summary>
    /// 分类垃圾声音列表
    /// </summary>
    public AudioClip dumpClip1;
    public AudioClip dumpClip2;
    public AudioClip dumpClip3;

    /// <summary>
    /// 0代表还没播放过; 1代表正在播放开始音频  2代表两秒后播放结束音频
    /// </summary>
    [HideInInspector] int isClip = 0;

    [HideInInspector]
    public GameObject imageRight;
    [HideInInspector]
    public GameObject imageLeft;

    GameObject hand;

    private void Awake()
    {
        // The AudioSource is added at runtime, so dumpAudioSource exists before Start and Update
        // use it.
        gameObject.AddComponent<AudioSource>();
        dumpAudioSource = GetComponent<AudioSource>();

        GameObject go = GameObject.Find("UIManager");
        
    }

    // Use this for initialization
    void Start()
    {
        garbage1.AddComponent<GarbageMove>();
        garbage2.AddComponent<GarbageMove>();
        garbage3.AddComponent<GarbageMove>();
        garbage4.AddComponent<GarbageMove>();
        garbage5.AddComponent<GarbageMove>();
        garbage6.AddComponent<GarbageMove>();
        garbage7.AddComponent<GarbageMove>();
        garbage8.AddComponent<GarbageMove>();
        garbage9.AddComponent<GarbageMove>();
        // The hint prefab is loaded by name from Resources and parented to this object, so its
        // local pose follows it.
        hand = Instantiate(Resources.Load("hand_01") as GameObject);
        hand.transform.SetParent(transform);
        hand.transform.localRotation = Quaternion.Euler(-55, -78, 0);
        hand.transform.localPosition = new Vector3(3f, 2.22f, -2.75f);
        // SetLoops(-1) repeats without end; DOTween's default Restart loop jumps back to the start
        // pose every 2 seconds.
        hand.transform.DOLocalMove(new Vector3(2.3f, 4f, 0.4f), 2f).SetLoops(-1);
        CreateImage();
    }

    void CreateImage()
    {
        GameObject targetRight = Resources.Load("dumpImageRight") as GameObject;
        imageRight = Instantiate(targetRight);
        imageRight.name = "dumpImageRight";
        // Positions are in Canvas units: the right image sits 700 below centre and the left 725
        // above, both scaled by 2.
        imageRight.transform.SetParent(GameObject.Find("Canvas").transform);
        imageRight.transform.localPosition = new Vector3(0f, -700f, 0f);
        imageRight.transform.localScale = new Vector3(2f, 2f, 2f);
        isRight = imageRight.GetComponent<Image>();
        // Only alpha is zeroed, so showing the image later just means raising alpha.
        isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0f);


        GameObject targetLeft = Resources.Load("dumpImageLeft") as GameObject;
        imageLeft = Instantiate(targetLeft);
        imageLeft.name = "dumpImageLeft";
        imageLeft.transform.SetParent(GameObject.Find("Canvas").transform);
        imageLeft.transform.localPosition = new Vector3(0f, 725f, 0f);
        imageLeft.transform.localScale = new Vector3(2f, 2f, 2f);
        isWrong = imageLeft.GetComponent<Image>();
        isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0f);
    }

    public void ResetAll()
    {
        
    }

    /// <summary>
    /// 判断第一条音频开始之后两秒, 开始播放第二条音频
    /// </summary>
    void PlaySound()
    {
        // A stopped source while isClip is 1 means dumpClip1 has finished.
        if (dumpAudioSource.isPlaying == false && isClip == 1)
        {
            dumpAudioSource.clip = dumpClip2;
            dumpAudioSource.Play();
            isClip = 2;
        }
        // This end check also runs while isClip is 0 or 1.
        if (garbage1.activeSelf == false && garbage2.activeSelf == false && garbage3.activeSelf == false && garbage4.activeSelf == false
            && garbage5.activeSelf == false && garbage6.activeSelf == false && garbage7.activeSelf == false && garbage8.activeSelf == false
            && garbage9.activeSelf == false)
        {
            if (isWrong.color.a > 0f)
            {
                isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0f);
            }
            if (isRight.color.a > 0f)
            {
                isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0f);
            }
            // Setting isClip to 3 makes dumpClip3 start once, since Update stops calling PlaySound
            // above 2.
            dumpAudioSource.clip = dumpClip3;
            dumpAudioSource.Play();
            isClip = 3;
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        // GetMouseButtonDown is true only on the press frame, and isClip 0 limits this branch to
        // the first press.
        if (Input.GetMouseButtonDown(0) && isClip == 0)
        {
            hand.SetActive(false);
            dumpAudioSource.clip = dumpClip1;
            dumpAudioSource.Play();
            isClip = 1;
        }
        if(isClip <= 2)
        {
            PlaySound();
        }
        if(isWrong.color.a != 0f)
        {
            // A tween toward alpha 0 over 4 seconds is started on every frame that isWrong is
            // still visible.
            isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0f), 4f);
        }
    }
}
