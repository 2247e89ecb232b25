/*
 * Renders the scene into a render texture through a hidden helper camera placed under
 * RealityPlane, and can copy that texture into a Texture2D snapshot. The camera and both textures
 * are created lazily the first time this object renders. Before that, GetRenderTexture and
 * GetFixTexture return null, and CreateFixTexture must not be called.
 */
using UnityEngine;
using EasyAR;

public class CreateARTexture : MonoBehaviour
{

    public RenderTexture renderTexture;        //current ARframe
    private Texture2D myTexture2D;
    private Camera newCam;
    private GameObject camGo;

    private GameObject realityPlane;
    public Camera rendercamera;

    private float texW;
    private float texH;
    void Awake()
    {
    }
    void Start()
    {
        realityPlane = GameObject.Find("RealityPlane");
        rendercamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
        renderTexture = null;
        myTexture2D = null;
        newCam = null;
        camGo = null;
    }

    void OnWillRenderObject()
    {
        if (newCam == null)
        {
            camGo = new GameObject("__cam");
            camGo.gameObject.AddComponent<Camera>();
            newCam = camGo.GetComponent<Camera>();

            camGo.transform.parent = realityPlane.transform;
            newCam.hideFlags = HideFlags.HideAndDontSave;
            newCam.depth = 0;
            newCam.cullingMask = 0x1f;
        }
        // CopyFrom resets all camera settings from the render camera every frame, so the position,
        // rotation and target texture are set again after it.
        newCam.CopyFrom(rendercamera);
        // The camera is offset along the parent's y axis by the negated local z position of the
        // plane.
        camGo.transform.localPosition = new Vector3(0, -realityPlane.transform.localPosition.z, 0);
        camGo.transform.localRotation = Quaternion.Euler(270, 0, 0);
        if (renderTexture == null)
        {
            CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();

            if (device)
            {
                texW = device.CameraSize.x;
                texH = device.CameraSize.y;
                print("device.CameraSize " + texW + " ; " + texH);
            }
            else
            {
                print("device.CameraSize null");
            }
            // Created once, at the camera size, with a 24-bit depth buffer.
            renderTexture = new RenderTexture((int)texW, (int)texH, 24);
        }

        if (myTexture2D == null)
        {
            myTexture2D = new Texture2D((int)texW, (int)texH);
        }
        newCam.targetTexture = renderTexture;     //in case of destroyed, create new one
    }

    void Update()
    {
    }

    public RenderTexture GetRenderTexture()
    {
        return renderTexture;
    }

    public void CreateFixTexture()
    {
        //save it in new texture2D
        RenderTexture.active = renderTexture;
        // ReadPixels reads from RenderTexture.active, and Apply uploads the pixels so the texture
        // can be drawn.
        myTexture2D.ReadPixels(new Rect(0, 0, texW, texH), 0, 0);
        myTexture2D.Apply();            //防止重新读取与清除
        RenderTexture.active = null;
        print("CreateARTexture CreateFixTexture OK");
    }

    public Texture2D GetFixTexture()
    {
        return myTexture2D;
    }
}
