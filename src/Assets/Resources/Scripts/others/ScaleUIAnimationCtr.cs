/*
 * Shrinks this object's x and y scale each frame once ScaleAnimation(true) is called, stopping
 * when the shrinking factor reaches ScaleTO.
 */
using UnityEngine;

public class ScaleUIAnimationCtr : MonoBehaviour {

    [SerializeField]
    private float Duration,ScaleTO;
    [SerializeField]
    private bool isStart = false;
    private float t=1;
    public static ScaleUIAnimationCtr m_instance;

    void Start()
    {
        m_instance = this;
        isStart = false;
    }
    void Update()
    {
        if (isStart)
        {
            // The factor drops 2 per second, so going from 1 to a ScaleTO of 0.5 takes 0.25 s.
            t -= Time.deltaTime * 2;
            transform.localScale = new Vector3(t, t, 1);
            if (t <= ScaleTO)
            {
                isStart = false;
            }
        }
    }


    public void ScaleAnimation(bool isBegin = false )
    {
        isStart = isBegin;
    }
}
