/*
 * Handles a draggable prop that the player drags onto target colliders to finish a task. A
 * coroutine started on mouse-down moves the object under the cursor while the button is held;
 * trigger contacts then decide the result. A drop on the plate parents the object to it, and
 * OnMouseUp scatters it there. Four dogshit hits, counted across all instances, or a touch on
 * xiaohai001 end the drag and set isFinish.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ControllerCup : MonoBehaviour
{
    /// <summary>
    /// canDrag gates both dragging and every trigger reaction; isFinish reports that a drop target
    /// has completed the task.
    /// </summary>
    public bool canDrag = false;
    public bool isFinish= false;
    float timer = 0;
    bool isOver = false;
    public bool dragcup = false;
    public AudioClip clip;
    Animator anim;

    AudioSource audioSource;
    Vector3 PrePos;
    void Start()
    {
        if (clip)
        {
            // audioSource is fetched only when a clip is assigned, and every later use of it sits
            // behind the same check.
            audioSource = GetComponent<AudioSource>();
        }
        PrePos = transform.localPosition;
        // Also runs once from Start; when canDrag is false there, the coroutine does nothing.
        StartCoroutine(OnMouseDown());
        if (transform.name == "hat")
        {
            PrePos = new Vector3(PrePos.x, 0.36f, PrePos.z);
        }
    }
    IEnumerator OnMouseDown()
    {
        if (canDrag)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z));
            // The offset keeps the grab point under the cursor, so the object does not jump to the
            // pointer. The screen depth is fixed at the object's starting depth.
            Vector3 offset = transform.position - mousePos;
            while (Input.GetMouseButton(0) && canDrag)
            {
                transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z)) + offset;
                yield return new WaitForFixedUpdate();
            }
            //没有碰到终点又抬起鼠标归位
            if (dragcup && Input.GetMouseButtonUp(0))
            {
                transform.localPosition = PrePos;
            }
        }

    }

    /// <summary>
    /// Static counter, shared by every ControllerCup instance.
    /// </summary>
    public static float dogShitIndex = 0;
    private void OnTriggerEnter(Collider other)
    {
        if (canDrag)
        {
            //脱在地上盘子
            if (other.name == "teshupanzi")
            {
                if (clip)
                {
                    audioSource.clip = clip;
                    audioSource.Play();
                }
                transform.parent = other.transform;
                // The object is re-parented under the plate at a fixed local pose; isOver then
                // lets OnMouseUp finalize the drop.
                transform.localPosition = new Vector3(-0.3f, 0.2222f, -0.265f);
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                transform.localScale = Vector3.one;
                isOver = true;
            }
            //脱在狗屎上
            if (other.name == "dogshit")
            {
                if (clip)
                {
                    audioSource.clip = clip;
                    audioSource.Play();
                }
                dogShitIndex++;
                other.transform.Find("Arrows").gameObject.SetActive(false);
                other.transform.Find("stone").gameObject.SetActive(true);
                other.transform.Find("gas").gameObject.SetActive(false);
                // Disabling the collider stops the same dogshit from counting twice. For example,
                // the fourth distinct hit brings the counter to 4, which finishes the task and
                // resets the counter to 0.
                other.GetComponent<BoxCollider>().enabled = false;
                transform.localPosition =PrePos;
                if (dogShitIndex==4)
                {
                    print("Over");
                    canDrag = false;
                    dragcup = false;
                    isFinish = true;
                    dogShitIndex = 0;
                    transform.localPosition = PrePos;
                }
            }

            //脱在小海上
            if (other.name == "xiaohai001")
            {
                print("脱完拉s");
                dragcup = false;
                canDrag = false;
                isFinish = true;
            }
        }
    }


    void OnMouseUp()
    {
        if (isOver)
        {
            // Scatters the object at a random spot within ±0.074 on x and ±0.088 on y of the
            // plate, at depth 0.013, then locks dragging.
            transform.localPosition = new Vector3(Random.Range(-0.074f, 0.074f), Random.Range(-0.088f, 0.088f), 0.013f);
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            transform.localScale = Vector3.one;
            canDrag = false;
            isFinish = true;
            isOver = false;
        }
    }

    void Update() { }
}
