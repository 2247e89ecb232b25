/*
 * Drags this object with the "RenderCamera" camera: while the button is held, the object follows
 * the cursor at its own screen depth. Each object the cursor ray hits whose name contains
 * "bacteria_02" is deactivated and added to the static count that TeethAR reads. On release, the
 * object snaps back to a fixed resting local position, and a hint object reappears after 0.3 s.
 * Each frame, the object's world Z is also capped at the Z of "bacteria_02_02" whenever that
 * object is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeethMove : MonoBehaviour
{
    public GameObject rayLine;
    private Vector3 _vec3TargetScreenSpace;							//目标物体的屏幕空间坐标

    private Vector3 _vec3TargetWorldSpace;							//目标物体的世界空间坐标

    private Transform _trans;										//目标物体的变换组件

    private Vector3 _vec3MouseScreenSpace;							//当前鼠标的屏幕空间坐标

    private Vector3 _vec3Offset;									//偏移量

    private Camera toothPasteCamera;									//带有额外的摄像机组件设置

    private LineRenderer linerenderer;
    /// <summary>
    /// Shared across instances and reset by TeethAR after a win.
    /// </summary>
    public static int count=0;
    [HideInInspector]
    public GameObject teethClick ;
	GameObject bacteria2;

    void Start()
    {
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        // The hint is loaded from Resources, moved to the "Hide" layer and parented 0.2 above this
        // object.
        teethClick = Instantiate(Resources.Load("zhishi_01")) as GameObject;
        SetAllLayer(teethClick.transform, "Hide");
        teethClick.transform.SetParent(transform);
        teethClick.transform.localPosition = new Vector3(0, 0.2f, 0);
		bacteria2 = GameObject.Find("bacteria_02_02");

		gameObject.transform.Rotate(Vector3.up * Time.deltaTime * 180,180);
		// The same resting position that Update restores on release.
		transform.localPosition = new Vector3(4.816936f,2.456021f,-4.111933f);
    }
    /// <summary>
    /// Depth-first: every object in the subtree gets the layer, children before their parent.
    /// </summary>
    void SetAllLayer(Transform trans,string layer)
    {
        for(int i=0;i<trans.childCount;i++)
        SetAllLayer(trans.GetChild(i),layer);
        trans.gameObject.layer = LayerMask.NameToLayer(layer);

    }
    void Awake()
    {
        _trans = transform;

        toothPasteCamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Unity also runs this coroutine by itself when a press lands on this object's collider, and
    /// Update starts it on every press as well.
    /// </summary>
    IEnumerator OnMouseDown()
    {
        teethClick.SetActive(false);
        _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);	//计算世界坐标到屏幕空间坐标的转换

        _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);    //摄像机的Z值直接使用物体的Z值

        // The offset between the object and the cursor's world point at the same depth keeps the
        // grab point instead of jumping; for example, object (1,2,5) and cursor point (0.8,2,5)
        // give (0.2,0,0), so a later cursor point (1.5,2,5) puts it at (1.7,2,5).
        _vec3Offset = _trans.position - toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);	//获得偏移向量

        // Runs once per physics step until release, keeping the screen depth taken at the press.
        while (Input.GetMouseButton(0))
        {
			if(Input.GetMouseButtonDown(0))
			{
				Debug.Log(_trans.position);
			}
			if(Input.GetMouseButtonUp(0))
			{
				Debug.Log(_trans.position);
			}
			_vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
			_vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;

			_trans.position = _vec3TargetWorldSpace;

			Ray ray = toothPasteCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.collider.gameObject.name.Contains("bacteria_02"))
				{
					Debug.Log("检测到了");
					// A deactivated bacterium no longer blocks raycasts, so later frames do not
					// hit it again.
					hit.collider.gameObject.SetActive(false);
					count++;


				}
			}
					Debug.DrawLine(ray.origin, hit.point, Color.red);
					hit = new RaycastHit();
				
			yield return new WaitForFixedUpdate();
        }

    }
	/// <summary>
	/// Casts from the main camera. A hit on "toothbrush1_02_01" only logs; any other hit, or a
	/// miss, writes the cursor's RenderCamera point at the object's current depth as its local
	/// position.
	/// </summary>
	void Move()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit))
		{
			if (hit.collider.name == "toothbrush1_02_01") 
			{
				Debug.Log("dadda");
			}
			else{
			_vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
			_vec3MouseScreenSpace = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
			_vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
			_vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);

			_trans.localPosition = _vec3TargetWorldSpace;
			}
		}
		else{
			_vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
			_vec3MouseScreenSpace = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
			_vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
			_vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);

			_trans.localPosition = _vec3TargetWorldSpace;
		}			
	}
	IEnumerator Settrue()
	{
		yield return new WaitForSeconds(0.3f);
		teethClick.SetActive(true);
	}
    void Update()
    {
		if(Input.GetMouseButtonDown(0))
		{
			teethClick.SetActive(false);
			Move();
			StartCoroutine("OnMouseDown");
		}
		if(Input.GetMouseButtonUp(0))
		{
			// Release snaps the object back to rest, and Settrue shows the hint again 0.3 s later.
			transform.localPosition = new Vector3(4.816936f,2.456021f,-4.111933f);
			StartCoroutine("Settrue");
		}
		if(bacteria2!=null)
		{
			// Caps Z at the bacterium's world Z; for example, 3.2 against 3.0 becomes 3.0.
			if(transform.position.z>bacteria2.transform.position.z)
			{
						transform.position = new Vector3(transform.position.x,transform.position.y,bacteria2.transform.position.z);
			}
		}
    }
}
