/*
 * Maps the rendered AR frame onto this object's material. The four corners of the parent image
 * target are projected into the render camera's viewport and passed to the material as p0 to p3,
 * and the main texture comes from the render texture of the RealityPlane's CreateARTexture. While
 * fix is false, OnWillRenderObject refreshes the corners and the texture on every render. SetFix
 * copies the current frame into a Texture2D and stops the refresh. CreateTexture or
 * CreateTextureAtOnce saves the corners into fixPos and takes CreateARTexture's snapshot, which
 * SetFixNew(true) applies later.
 */
using UnityEngine;
using EasyAR;

public class Coloring3D : MonoBehaviour
{

    private GameObject realityPlane;
    public Camera rendercamera;
    public Material cubeMat = null;
    private bool needCreate = false;

    /// <summary>
    /// Corner offsets of the image target in its XZ plane, each half the target size, in the order
    /// Init builds them: (-x,-z), (+x,-z), (-x,+z), (+x,+z).
    /// </summary>
    private Vector3[] marks;
    private Vector2 sizeVector2;
    private Vector2 webcamTex2ScreenScale;
    private ImageTargetBaseBehaviour imageTargetBehaviour;
    private bool fix;
    private Vector3[] screenPos;
    private RenderTexture renderTexture;
    private Texture2D myTexture2D;
    private Camera newCam;
    private GameObject camGo;
    private Vector4[] fixPos;

    private float texW;
    private float texH;
    void Awake()
    {
        renderTexture = null;
        myTexture2D = null;
        newCam = null;
        camGo = null;
        fix = false;
        fixPos = new Vector4[4];
        screenPos = new Vector3[4];
        marks = new Vector3[4];
        sizeVector2 = new Vector2();

        Init();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {
        // Init depends on scene objects named RealityPlane and CameraDevice and on an
        // ImageTargetBaseBehaviour in a parent; if any of them is missing, the chained calls throw
        // a NullReferenceException.
        realityPlane = GameObject.Find("RealityPlane");
        rendercamera = realityPlane.GetComponent<CreateARTexture>().rendercamera;
        imageTargetBehaviour = transform.GetComponentInParent<ImageTargetBaseBehaviour>();
        print(imageTargetBehaviour);
        sizeVector2 = imageTargetBehaviour.Size;
        for (int i = 0; i < marks.Length; i++)
        {
            float w = -1;
            float h = -1;
            if ((i + 1) % 2 == 0) w = 1;
            else w = -1;
            if (i < 2) h = -1;
            else h = 1;
            // For a target Size of (0.2, 0.1), i=0 gives (-0.1, 0, -0.05), i=1 gives (0.1, 0,
            // -0.05), i=2 gives (-0.1, 0, 0.05) and i=3 gives (0.1, 0, 0.05).
            marks[i] = new Vector3((sizeVector2.x / 2 * w), 0, sizeVector2.y / 2 * h);
        }
        SkinnedMeshRenderer sm = transform.GetComponent<SkinnedMeshRenderer>();
        // Without an assigned material, the SkinnedMeshRenderer on this object is used, or else
        // the first MeshRenderer found in the children; reading .material gives that renderer its
        // own material instance.
        if (cubeMat == null)
        {
            if (sm != null)
            {
                cubeMat = sm.material;
            }
            else {
                cubeMat = transform.GetComponentInChildren<MeshRenderer>().material;
            }
        }

        CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();
        if (device)
        {
            texW = device.CameraSize.x;
            texH = device.CameraSize.y;
        }
    }

    private void SetupScale()
    {
        Texture texture = realityPlane.GetComponent<Renderer>().material.GetTexture("_MainTex");

        CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();
        if (device)
        {
            texW = device.CameraSize.x;
            texH = device.CameraSize.y;
        }

        cubeMat.mainTexture = texture;

        // This is the factor that makes the camera image cover the screen: for a 1920x1080 screen
        // and a 640x480 image, max(3, 2.25) = 3, giving 1920x1440.
        float scale = Mathf.Max((float)Screen.width / texW, (float)Screen.height / texH);
        float scaleScreenSizeX = texW * scale;
        float scaleScreenSizeY = texH * scale;

        webcamTex2ScreenScale.x = 1.0f;
        webcamTex2ScreenScale.y = 1.0f;

        for (int i = 0; i < marks.Length; ++i)
        {
            // The corner offset is added to the target's world position as it is, and the sum is
            // projected through the render camera into viewport space.
            Vector3 mark = marks[i] + imageTargetBehaviour.transform.position;
            Vector4 reuslt = AdjustUV(rendercamera.WorldToViewportPoint(mark));
            string name = string.Format("p{0}", i);
            cubeMat.SetVector(name, reuslt);

            screenPos[i] = reuslt;
        }

    }

    private Vector4 AdjustUV(Vector3 v)
    {
        float xShow = FixWebcamTextureToScreenUV(v.x, webcamTex2ScreenScale.x);
        float yShow = FixWebcamTextureToScreenUV(v.y, webcamTex2ScreenScale.y);

        // x and the flipped y are multiplied by the viewport depth z, which is kept in the third
        // component; for v = (0.25, 0.75, 2) the result is (0.5, 0.5, 2, 1).
        Vector4 result = new Vector4(xShow * v.z, (1f - yShow) * v.z, v.z, 1.0f);
        return result;
    }

    private float FixWebcamTextureToScreenUV(float value, float scale)
    {
        return (1.0f - scale) * 0.5f + value * (scale);
    }

    void OnWillRenderObject()
    {
        if (imageTargetBehaviour == null || !imageTargetBehaviour.isActiveAndEnabled) return;
        if (!fix) onFix();
    }

    private void SetFixPos()
    {
        webcamTex2ScreenScale.x = 1.0f;
        webcamTex2ScreenScale.y = 1.0f;
        if (marks == null) return;
        for (int i = 0; i < marks.Length; ++i)
        {
            Vector3 mark = marks[i] + imageTargetBehaviour.transform.position;
            Vector4 reuslt = AdjustUV(rendercamera.WorldToViewportPoint(mark));
            string name = string.Format("p{0}", i);
            cubeMat.SetVector(name, reuslt);

            // fixPos is written only between the point where needCreate is set and the point where
            // DoCreate clears it, so per-frame calls in that window also overwrite it.
            if(needCreate)fixPos[i] = reuslt; 
        }
    }

    private void onFix()
    {
        SetFixPos();

        if (renderTexture == null)
        {
            CreateARTexture createARTex = GameObject.Find("RealityPlane").GetComponent<CreateARTexture>(); ;
            if (createARTex == null)
            {
                print("no CreateARTexture");
            }
            else {
                renderTexture = createARTex.GetRenderTexture();
            }
        }
        if (fix)
        {
            if (myTexture2D == null) myTexture2D = new Texture2D((int)texW, (int)texH);

            //save it in new texture2D
            RenderTexture.active = renderTexture;
            // ReadPixels copies from RenderTexture.active, so the render texture is bound just
            // before the copy and unbound after it; the area read is the camera size taken in
            // Init.
            myTexture2D.ReadPixels(new Rect(0, 0, texW, texH), 0, 0);
            myTexture2D.Apply();            //防止重新读取与清除
            RenderTexture.active = null;

            if (cubeMat != null) cubeMat.mainTexture = myTexture2D;
        }
        else {
            if (cubeMat != null) cubeMat.mainTexture = renderTexture;
        }
    }

    public void DoCreate()
    {
        SetFixPos();

        CreateARTexture createARTex = GameObject.Find("RealityPlane").GetComponent<CreateARTexture>(); ;
        // This is the same Texture2D object that CreateARTexture fills in CreateFixTexture, so a
        // later CreateFixTexture call changes what this material shows once the texture is
        // applied.
        myTexture2D = createARTex.GetFixTexture();
        needCreate = false;
        print("CreateTexture OK");
    }

    public void CreateTexture(float timer)
    {
        needCreate = true;
        Invoke("DoCreate", timer);
    }

    public void CreateTextureAtOnce()
    {
        needCreate = true;
        DoCreate();
    }

    public void SetFixNew(bool value)
    {
        fix = value;

        if (fix)
        {
            // Nothing is applied until a snapshot exists, and with fix true, OnWillRenderObject no
            // longer overwrites these values.
            if (cubeMat != null && myTexture2D != null)
            {
                for (int i = 0; i < marks.Length; ++i)
                {
                    string name = string.Format("p{0}", i);
                    cubeMat.SetVector(name, fixPos[i]);
                }
                cubeMat.mainTexture = myTexture2D;
            }
        }
    }

    public Vector4[] GetFixPos()
    {
        return fixPos;
    }
    public void SetFixPos(Vector4[] pos)
    {
        for (int i = 0; i < marks.Length; ++i)
        {
            fixPos[i] = pos[i];
        }
    }

    public void SetFix()
    {
        fix = true;
        // fix is set before onFix so that onFix takes the snapshot branch instead of binding the
        // live texture.
        onFix();
    }

    public void SetUnFix()
    {
        fix = false;
    }

    void OnDestroy()
    {
        if (newCam)
        {
            DestroyImmediate(newCam.gameObject);
        }
        if (camGo)
        {
            DestroyImmediate(camGo);
        }
    }

}
