/*
 * At start, each of the three birds tweens its local X to a fixed target over its own duration of
 * 20, 25 or 36 s, with each tween set to loop indefinitely.
 */
using UnityEngine;
using DG;
using DG.Tweening;

public class BirdFly : MonoBehaviour
{
    public GameObject bird1;
    public GameObject bird2;
    public GameObject bird3;
    void Start()
    {
        BirdMove();
    }
    void BirdMove()
    {
        bird1.transform.DOLocalMoveX(-30f, 20).OnComplete(()=> { bird1.gameObject.SetActive(false); }).SetLoops(-1);
        bird2.transform.DOLocalMoveX(-25, 25).OnComplete(() => { bird2.SetActive(false); }).SetLoops(-1);
        bird3.transform.DOLocalMoveX(-27, 36).OnComplete(() => { bird3.SetActive(false); }).SetLoops(-1);
    }
    void Update()
    {
        
    }
}
