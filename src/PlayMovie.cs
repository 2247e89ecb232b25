/*
 * Plays an EasyAR video for a fixed span of time. StartPlay opens the file and hides the parent's
 * first child. Update seeks to position and plays, then stops after duration milliseconds, puts
 * the model back on the AR layer and sets isFinish.
 */
using UnityEngine;
using EasyAR;

public class PlayMovie : MonoBehaviour

{
    [SerializeField]
    public EasyAR.VideoPlayerBaseBehaviour videoPlay;

    public int position;           //何时开始播放
    public int duration;           //持续时间以毫秒做单位
    public bool isFinish = false;
    private bool isOpen = false;
    private bool isPlayingAtPos = false;
    private float timer = 0;

    void Awake()
    {
        videoPlay = GetComponent<VideoPlayerBaseBehaviour>();
    }

    public void StartPlay()
    {
        isFinish = false;
        // The file name is the parent's name with its last 7 characters removed, so a parent named
        // "Demo01abcdefg" gives persistentDataPath/AR/Demo01.mp4. A name shorter than 7 characters
        // makes Substring throw.
        videoPlay.Path = Application.persistentDataPath + "/AR/"
            + transform.parent.name.Substring(0, transform.parent.name.Length - 7) + ".mp4";
        videoPlay.Storage = StorageType.Absolute;
        SetAllLayer(transform.parent.GetChild(0), "Hide");
        videoPlay.Open();
        isOpen = true;
    }

    void Update()
    {
        if (isOpen)
        {
            // Seek is retried every frame until it succeeds, and only then do playback and timing
            // begin.
            if (videoPlay.Seek(position))
            {
                print("SEEkche\n                    nggong");
                videoPlay.Play();
                isPlayingAtPos = true;
                isOpen = false;
            }
        }
        if (isPlayingAtPos)
        {
            timer += Time.deltaTime;
            // timer counts seconds while duration is in milliseconds; with a duration of 5000,
            // playback stops on the first frame past 5 s.
            if (timer * 1000 > duration)
            {
                print("视频播放完----------");
                timer = 0;
                isPlayingAtPos = false;
                videoPlay.Stop();
                videoPlay.Close();
                isFinish = true;
                SetAllLayer(transform.parent.GetChild(0), "AR");
            }
        }
    }

    /// <summary>
    /// Unlike the timed stop in Update, this handler also deactivates the player object.
    /// </summary>
    private void VideoPlay_VideoReachEndEvent(object sender, System.EventArgs e)
    {
        videoPlay.Stop();
        videoPlay.Close();
        isFinish = true;
        SetAllLayer(transform.parent.GetChild(0), "AR");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Children get the layer before their parent, so the whole hierarchy ends on the named layer.
    /// </summary>
    public void SetAllLayer(Transform trans, string layer)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            SetAllLayer(trans.GetChild(i), layer);
        }
        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }
}
