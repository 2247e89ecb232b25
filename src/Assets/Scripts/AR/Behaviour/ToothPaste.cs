/*
 * Lets this object be dragged with the mouse through the "RenderCamera" camera. Unity starts
 * OnMouseDown when a press lands on the object's collider. The coroutine records the offset
 * between object and cursor at the object's screen depth. Then, on each physics step, it moves the
 * object to the cursor plus that offset until the button is released.
 */
using UnityEngine;
using System.Collections;

public class ToothPaste : MonoBehaviour
{
    private Vector3 _vec3TargetScreenSpace;							//目标物体的屏幕空间坐标

    private Vector3 _vec3TargetWorldSpace;							//目标物体的世界空间坐标

    private Transform _trans;										//目标物体的变换组件

    private Vector3 _vec3MouseScreenSpace;							//当前鼠标的屏幕空间坐标

    private Vector3 _vec3Offset;									//偏移量

    private Camera toothPasteCamera;									//带有额外的摄像机组件

	void Start () 
	{
		
	}
    void Awake()
    {
        _trans = transform;

        // Requires an active object named "RenderCamera" that has a Camera.
        toothPasteCamera = GameObject.Find("RenderCamera").GetComponent<Camera>();

    }

    IEnumerator OnMouseDown()
    {
		
        _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);	//计算世界坐标到屏幕空间坐标的转换

        _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);    //摄像机的Z值直接使用物体的Z值

        _vec3Offset = _trans.position - toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);	//获得偏移向量

        while (Input.GetMouseButton(0))
        {
			_vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);

			_vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;
			_trans.position = _vec3TargetWorldSpace;

			yield return new WaitForFixedUpdate();
        }

    }

	// Update is called once per frame
	void Update () 
	{
		
	}
}
