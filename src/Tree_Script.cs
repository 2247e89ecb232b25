/*
 * Rotates a tree to 90 degrees on local Z over a random 1 to 4 seconds while EarthAR's doTreeEffct
 * is true, and rewinds it to zero rotation once the flag clears.
 */
using UnityEngine;
using DG.Tweening;
public class Tree : MonoBehaviour
{
	void Start()
	{
		GameObject earth=GameObject.Find("Earth");
		if(earth!=null)
			script=earth.GetComponent<EarthAR>();
	}

	void Update ()
	{
		if(!isEffect)
		{
			if(script!=null&&script.doTreeEffct)
				DoRotateEffect();
		}
		else
		{
			GameObject earth=GameObject.Find("Earth");
			EarthAR earthar=(EarthAR)earth.GetComponent(typeof(EarthAR));
			if(!earthar.doTreeEffct)
				Reset();
		}
	}

	public void DoRotateEffect()
	{
		int time=Random.Range(1,5);
		transform.DOLocalRotate(new Vector3(0,0,90),time);
		isEffect=true;
	}

	public void Reset()
	{
		transform.DORewind(true);
		transform.localRotation=Quaternion.Euler(0,0,0);
		isEffect=false;
	}

	private EarthAR script;
	private bool isEffect=false;
}
