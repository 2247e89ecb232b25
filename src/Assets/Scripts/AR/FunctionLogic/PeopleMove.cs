/*
 * Moves one animated character along two tweened legs, through firstPosition and then
 * secondPosition, and plays "idel_01" at the end. GoHome returns through firstPosition, either to
 * the local position captured in Start or to secondPosition, and hides the character only on the
 * first path.
 */
using UnityEngine;
using DG.Tweening;

public class PeopleMove : MonoBehaviour
{
    public Vector3 firstPosition;
    public Vector3 secondPosition;
    public Vector3 orgionposition;
    public int time1;
    public int time2;
    void Start()
    {
        // Captured once here; GoHome(true) walks back to this point.
        orgionposition = gameObject.transform.localPosition;
    }
    public void Move()
    {
        // time1 and time2 are durations in seconds; the second leg starts only after the first
        // completes.
        gameObject.transform.DOLocalMove(firstPosition, time1).OnComplete(()=> 
        {
            transform.DOLocalMove(secondPosition, time2).OnComplete(()=> 
            {
        gameObject.GetComponent<Animator>().Play("idel_01");
            });
        });
        
    }
    public void GoHome(bool isAppear)
    {
        // Rotation is reset to identity before the walk back.
        Quaternion a = Quaternion.Euler(new Vector3(0, 0, 0));
        
        if (isAppear)
        {
            gameObject.transform.localRotation = a;
            // The legs use time2 and then time1, the reverse of the order in Move.
            gameObject.transform.DOLocalMove(firstPosition, time2).OnComplete(() =>
             {
                 gameObject.transform.DOLocalMove(orgionposition, time1).OnComplete(() =>
             {
                 gameObject.GetComponent<Animator>().Play("idel_01");
                 IsAppear(gameObject,isAppear);
             });
             });
        }
        if (!isAppear)
        {
            gameObject.transform.localRotation = a;
            gameObject.transform.DOLocalMove(firstPosition, time2).OnComplete(() =>
            {
                gameObject.transform.DOLocalMove(secondPosition, time1).OnComplete(() =>
                {
                    gameObject.GetComponent<Animator>().Play("idel_01");
                    IsAppear(gameObject, isAppear);
                });
            });
        }
    }
    /// <summary>
    /// Deactivates only for true; false leaves the character visible at secondPosition.
    /// </summary>
    void IsAppear(GameObject game,bool isAppear)
    {
        if(isAppear)
        {
            game.SetActive(false);
        }
    }
    void Update()
    {

    }
}
