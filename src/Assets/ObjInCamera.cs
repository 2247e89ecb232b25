using UnityEngine;

public class ObjInCamera : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint (transform.position);
		// Logs while the object is within 200 pixels of screen centre on both axes, regardless of
		// resolution.
		if(Mathf.Abs(screenPos.x-Screen.width/2)<200f && Mathf.Abs(screenPos.y-Screen.height/2)<200f)
			Debug.Log ("-------------In Camera-----------------");
	}
	void OnBecameVisible() {
		Debug.Log ("OnBecameVisible");
	}
	void OnBecameInvisible() {
		Debug.Log ("OnBecameInvisible");
	}
}
