/*
 * Runs a tap-driven AR scene in steps. An optional intro video plays first, then tapping the tree
 * spawns leaves and turns on the wind zone, tapping the rubbish button starts a clean animation
 * that tweens the leaves into targetPos, and tapping the container reveals the manures. `index`
 * holds the current step, and each ring is shown as the hint for the next object to tap. While
 * `canMove` is set, the animated object slides along local x, and the round ends once it passes x
 * = 6. Start records the leaves' and the animated object's starting poses so that ResetAll can
 * restore them.
 */
using UnityEngine;
using EasyAR;
using DG.Tweening;
using System;

public class PhysicalMachine : ARLogicBase
{
    /*0.背景音乐
     * 1.风源音效
     * 2.风声
     * 3.风停止音效
     * 4.落叶声效
     * 5.旁白
     */
    public AudioClip[] clips;
    /// <summary>
    /// Hint objects: rings[0] marks the tree, rings[1] the rubbish button and rings[2] the
    /// container; each is hidden again when its object is tapped.
    /// </summary>
    public GameObject[] rings;
    /// <summary>
    /// Leaves whose local pose Start records and ResetAll restores; during cleaning they are
    /// reparented under targetPos.
    /// </summary>
    public GameObject[] leaves;
    public GameObject leafPrefab;
    public Transform targetPos;//用来设置垃圾桶内落叶位置
    public GameObject[] manures;//开始时失效和失效后竖直一段距离出现的肥料

    /// <summary>
    /// Parallel to leaves by index: leavesPos[i] and leaveaRotate[i] hold the starting local pose
    /// of leaves[i].
    /// </summary>
    private Vector3[] leavesPos;
    private Quaternion[] leaveaRotate;
    /// <summary>
    /// Taken from leaves[0] alone, so every leaf is returned to that one parent on reset; leaves
    /// must not be empty.
    /// </summary>
    private Transform leafParent;

    /// <summary>
    /// While true, Update restarts clips[0] on slot 0 whenever that slot is idle.
    /// </summary>
    bool canFillerPlay = false;
    private Animator anim;
    bool canMove = false;
    /// <summary>
    /// Step state: 1 waits for the tree tap, 2 waits for the ActiveRing timer, 3 for the button, 4
    /// for the container, and 5 is done. Taps that don't match the current step are ignored.
    /// </summary>
    int index = 1;
    //获取是否有播放视频的脚本信息
    private GetMovieData MovieData = new GetMovieData();//播放视频

    private WindZone windZone;

    //播视频脚本
    private PlayMovie plane;//播放小视频动画材质

    GameObject screen;
    /// <summary>
    /// Counts seconds while the animator's layer 1 is in the "clean" state.
    /// </summary>
    float timer = 0;

    private Vector3 prePos;

    /// <summary>
    /// Pose source for the video plane while isLose is true.
    /// </summary>
    Transform PlanePosition;

    void Awake()
    {
        // Requires a GameObject named ARVoice carrying a VoiceManager; if either is missing, this
        // line throws.
        script = GameObject.Find("ARVoice").GetComponent<VoiceManager>();

        anim = transform.Find("color mesh/AR08_che_00").GetComponent<Animator>();
        windZone = GetComponent<WindZone>();

        // May be null; every later use checks it first.
        screen = GameObject.Find("UIScreen(Clone)");

        PlanePosition = transform.parent.parent.Find("PlanePosition");
    }

    void Start()
    {
        canFillerPlay = false;
        windZone.windMain = 0;
        leavesPos = new Vector3[leaves.Length];
        leaveaRotate = new Quaternion[leaves.Length];

        for (int i = 0; i < leavesPos.Length; i++)
        {
            leavesPos[i] = leaves[i].transform.localPosition;
            leaveaRotate[i] = leaves[i].transform.localRotation;
        }
        leafParent = leaves[0].transform.parent;

        foreach (GameObject g in rings)
        {
            g.SetActive(false);
        }

        foreach (GameObject r in manures)
        {
            r.SetActive(false);
        }        

        // A "Plane" child under the grandparent selects the video path; otherwise the interactive
        // part starts at once.
        if (transform.parent.parent.Find("Plane"))
        {
            canMove = false;
            hasMovie = true;
            plane = transform.parent.parent.Find("Plane").GetComponent<PlayMovie>();
           
            // Looks up the video's position and duration by the parent's name plus ".mp4", written
            // into the base-class fields through the out parameters.
            MovieData.GetData(GetMovieData.Jsoncontent, transform.parent.name + ".mp4", "zhuxiaopang", out moviePosition, out duration);
            plane.position = moviePosition;
            plane.duration = duration;
            plane.StartPlay();

        }
        else
        {
            script.PlayAudioClip(clips[5], 1, true);
            canMove = true;
            GameObject g = Instantiate(leafPrefab);
            g.transform.parent = transform;
            // Random.Range with int arguments excludes the max, so x falls in -5..4 and y in 3..4
            // whole units.
            g.transform.localPosition = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(3, 5), UnityEngine.Random.Range(-5, 5));

            script.PlayAudioClip(clips[0], 0, false);
            rings[0].SetActive(true);
            canFillerPlay = true;
        }

        // Recorded after the branch, but the object only moves in Update, so this is still its
        // starting position.
        prePos = anim.transform.localPosition;

    }

    void Update()
    {
        if (canFillerPlay && !script.IsPlaying(0))
        {
            script.PlayAudioClip(clips[0], 0, false);
        }

        // While the video path is active, the plane is pinned each frame: either at local (0.1,
        // 0.1, 0) with no rotation, or, when isLose is set, at PlanePosition's world rotation and
        // local position.
        if (hasMovie)
        {
            if (!isLose)
            {
                plane.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                plane.transform.localPosition = new Vector3(0.1f, 0.1f, 0f);
            }
            else
            {
                plane.transform.rotation = PlanePosition.rotation;
                plane.transform.localPosition = PlanePosition.localPosition;
            }
        }

        // Repeats the non-video start once the video finishes; clearing isFinish makes it run once
        // per completion. Leaf heights here are 5..9.
        if (hasMovie && plane.isFinish)
        {
            GameObject g = Instantiate(leafPrefab);
            g.transform.parent = transform;
            g.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(5, 10), UnityEngine.Random.Range(-5, 5));

            script.PlayAudioClip(clips[0], 0, false);

            script.PlayAudioClip(clips[5],1,true);
            canMove = true;
            rings[0].SetActive(true);
            plane.isFinish = false;

            canFillerPlay = true;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Only the collider name and the current index pick a branch.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.name == "ar08_shu" && index == 1)//第二步点击拨动树叶
                {
                    rings[0].SetActive(false);
                    for (int i = 0; i < 3; i++)
                    {
                        GameObject g = Instantiate(leafPrefab);
                        g.transform.parent = transform;
                        g.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(5, 10), UnityEngine.Random.Range(-5, 5));
                    }
                    // Wind was 0 since Start; 0.5 makes the wind zone act on the scene.
                    windZone.windMain =0.5f;
                    script.PlayAudioClip(clips[1], 0, false);
                    index = 2;
                    // Step 2 blocks all taps until ActiveRing fires 6 s later; ResetAll's
                    // CancelInvoke drops a pending call.
                    Invoke("ActiveRing", 6);
                }
                else if (hit.collider.name == "rubbishButton" && index == 3) //第四步点击按键
                {
                    rings[1].SetActive(false);
                    // Raises the trigger for the clean state that the check below reads on layer
                    // 1.
                    anim.SetBool("ToClean", true);

                    script.PlayAudioClip(clips[2], 0, false);
                    index = 4;
                }
                else if (hit.collider.name == "container" && index == 4)//第五步点击垃圾桶
                {
                    rings[2].SetActive(false);
                    script.PlayAudioClip(clips[3], 0, false);
                    foreach (GameObject g in manures)
                    {
                        g.SetActive(true);
                    }
                    index = 5;
                }
            }
        }

        if (canMove)
        {
            // Advances 0.5 units per second, so from x = 0 it would pass 6 after about 12 seconds.
            anim.transform.localPosition += new Vector3(1, 0, 0) * Time.deltaTime * 0.5f;
            anim.Play("move");
            // The round ends on distance alone, whatever step the taps have reached: the finish
            // clip plays, slot 1 stops, filler music stops, index returns to 1, and the UI screen
            // gets ReGame true.
            if (anim.transform.localPosition.x > 6)
            {
                canMove = false;

                script.PlayAudioClip(clips[4], 0, false);
                script.Stop(1);

                canFillerPlay = false;
                index = 1;
                if (screen)
                {
                    screen.SendMessage("ReGame", true);
                }
            }
        }

        // ToClean is cleared in the same frame the clean state is seen, so the bool works as a
        // one-shot trigger; timer grows only while the state lasts.
        if (anim.GetCurrentAnimatorStateInfo(1).IsName("clean"))
        {
            timer += Time.deltaTime;
            // After 2 s, each leaf is moved under targetPos and tweened to its origin over 1 s.
            if (timer > 2)
            {
                foreach (GameObject g in leaves)
                {
                    g.transform.parent = targetPos;
                    g.transform.DOLocalMove(Vector3.zero, 1f);//时间长一点表现落叶效果
                }
            }

            // Reached only if the clean state is still current after 8 s; it shows the container
            // hint and restarts the count.
            if (timer > 8)
            {
                rings[2].SetActive(true);//第五步提示
                timer = 0;
            }

            anim.SetBool("ToClean", false);
        }
    }

    /// <summary>
    /// Called by name through Invoke 6 s after the tree tap; it opens step 3.
    /// </summary>
    void ActiveRing()
    {
        rings[1].SetActive(true);//第三步提示
        index = 3;
    }

    /// <summary>
    /// Passes the fix flag on to a MoveModelToCamera on the parent, if one is there.
    /// </summary>
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }

    /// <summary>
    /// Sends ReGame false to the UI, then rebuilds the start state: the video path replays the
    /// video and hides layers, and the other path restarts music, narration and movement right
    /// away.
    /// </summary>
    public override void ResetAll()
    {
        if (screen)
        {
            screen.gameObject.SendMessage("ReGame", false);
        }

        CancelInvoke();
        canFillerPlay = false;
        index = 1;
        foreach (GameObject g in rings)
        {
            g.SetActive(false);
        }
        if (hasMovie)
        {
            canMove = false;
            plane.gameObject.SetActive(true);
            plane.StartPlay();
            plane.SetAllLayer(transform.parent.GetChild(0).GetChild(0), "Hide");
            plane.isFinish = false;
        }
        else
        {
            canFillerPlay = true;
            canMove = true;
            GameObject g = Instantiate(leafPrefab);
            g.transform.parent = transform;
            g.transform.localPosition = new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(3, 5), UnityEngine.Random.Range(-5, 5));

            script.PlayAudioClip(clips[0], 0, false);

            script.PlayAudioClip(clips[5],1,true);
            rings[0].SetActive(true);
        }

        foreach (GameObject g in manures)
        {
            g.SetActive(false);
        }

        // DOKill comes first so that a running tween doesn't keep pulling a leaf toward targetPos
        // after it is put back.
        for (int i = 0; i < leavesPos.Length; i++)
        {
            print("树叶恢复原位");
            leaves[i].transform.DOKill();
            leaves[i].transform.parent = leafParent;
            leaves[i].transform.localPosition = leavesPos[i];
            leaves[i].transform.localRotation = leaveaRotate[i];
        }
        anim.SetBool("ToClean", false);
        anim.transform.localPosition = prePos;
        windZone.windMain = 0f;
        timer = 0;

    }
}
