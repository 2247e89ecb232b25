/*
 * Walks one character to backPosition over time seconds with Walk set. After the same delay it
 * clears Walk and zeroes the rotation, which also undoes any facing applied after BackMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PeoplePosition : MonoBehaviour
{

    public Vector3 backPosition;
    public float time;

    public void BackMove()
    {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        transform.DOLocalMove(backPosition,time);
        // Requires an Animator on this object.
        transform.GetComponent<Animator>().SetBool("Walk",true);
        StartCoroutine(PlayAnimator());
    }

    IEnumerator PlayAnimator()
    {
       yield return new WaitForSeconds(time);
       transform.GetComponent<Animator>().SetBool("Walk", false);
       transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
