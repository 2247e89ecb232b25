/*
 * Makes this object follow an image target smoothly in world space. While a target is set and
 * following is not frozen, each frame switches the ARCamera's world center to Camera mode,
 * detaches the object from its parent and eases its position and rotation toward the target.
 * OnDisable switches the world center back to FirstTarget. SetFix, FixedObj and NoFixedObj set the
 * freeze flag; SetImageTarget stores the target and leaves the flag as it was.
 */
using UnityEngine;
using EasyAR;

public class MoveToTarget : MonoBehaviour {
    private bool FixObj = false;
	// Use this for initialization
	void Start () {
	
	}

    public GameObject _imageTarget = null;

	// Update is called once per frame
	void Update () {
	
		if (_imageTarget == null) 
			return;
        if(FixObj) return;
        
		GameObject ARCameraObj = GameObject.Find("ARCamera");
		ARCameraBaseBehaviour ARCamera = ARCameraObj ? ARCameraObj.GetComponent<ARCameraBaseBehaviour>() : null;
		if (ARCamera) {     
			ARCamera.WorldCenter = ARCameraBaseBehaviour.CenterMode.Camera; 		
		}
		// Detaching keeps the world pose, so the lerps below work in world space regardless of the
		// old parent.
		transform.parent = null;
        
        // Lerp clamps t to 1: at 60 fps t ≈ 0.167, so about a sixth of the remaining gap closes
        // each frame, and a frame longer than 0.1 s snaps straight to the target.
        transform.position = Vector3.Lerp(transform.position, _imageTarget.transform.position, Time.deltaTime * 10f);
        transform.rotation = Quaternion.Lerp(transform.rotation, _imageTarget.transform.rotation, Time.deltaTime * 8f);
        
	}
	
	void OnDisable() {
		GameObject ARCameraObj = GameObject.Find("ARCamera");
		ARCameraBaseBehaviour ARCamera = ARCameraObj ? ARCameraObj.GetComponent<ARCameraBaseBehaviour>() : null;
		if(ARCamera) {
			ARCamera.WorldCenter = ARCameraBaseBehaviour.CenterMode.FirstTarget;
		}
		print ("OnDisable");
	}

	//control
	public void SetImageTarget(GameObject obj){
		_imageTarget = obj;
        if(FixObj)
        {
            FixedObj();
        }
        else
        {
            NoFixedObj();
        }
	}

    public void SetFix(bool fix)
    {
        FixObj = fix;
    }

    public void FixedObj()
	{
		FixObj = true;
	}
	//control
	public void NoFixedObj()
	{
		FixObj = false;
	}

	void LateUpdate () {
	
	}
}
