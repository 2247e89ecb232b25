/*
 * Base behaviour for AR scene logic: it holds the lock, lose and talking flags, virtual hooks that
 * subclasses override for reset, skill, show and hide, and recursive helpers that walk a transform
 * hierarchy to switch Coloring3D fix state, rebuild textures or set layers. SetObjFix ties these
 * helpers together. It fixes or unfixes every Coloring3D under the "color mesh" child. On unfix it
 * also schedules CreateFixTexture on the "RealityPlane" object and rebuilds each child's texture.
 * PlayVoice finds the VoiceManager on "ARVoice" the first time it is needed and plays clips on its
 * source 0.
 */
using UnityEngine;

public class ARLogicBase : MonoBehaviour {

    /// <summary>
    /// Shared voice player; PlayVoice fills it on first use, and subclasses such as NotPiddle
    /// assign it themselves in Awake.
    /// </summary>
    protected VoiceManager script;

    //电影开始时间
    [HideInInspector]
    public int moviePosition;
    //电影持续时间
    [HideInInspector]
    public int duration;
    protected bool hasMovie = false;

    protected bool isLock = false;
    /// <summary>
    /// Mirrors the last SetObjFix argument, so IsLose() is true while the model is fixed.
    /// </summary>
    protected bool isLose = false;

    protected string playStr = "";
    protected bool isTalking = false;//对话交互

    public virtual void SetLockCamera(bool lockCamera)
    {
		
    }

    //重置
    public virtual void ResetAll()
    {

    }

    public virtual void Skill()
    {

    }

    public virtual void OnGameShow()
    {

    }
    public virtual void OnGameHide()
    {

    }

    public bool IsLockCamera()
    {
        return isLock;
    }
    public void SetIsLose(bool lose)
    {
        isLose = lose;
    }
    public bool IsLose()
    {
        return isLose;
    }


    //设置FIX
    public void SetScriptFixNew(GameObject obj, bool enabled)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        {
            script.SetFixNew(enabled);
        }
    }

    public void SetScriptFix(GameObject obj, bool enabled)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        { 
            if(enabled)
                script.SetFix();
            else
                script.SetUnFix();
        }
    }

    //设置Fix
    public virtual void SetObjFix(bool fix)
    {
        // Reset before each pass; the Invoke below uses 0.1, then CreateTextureAR adds 0.001
        // before every use, giving 0.101, 0.102, 0.103… in traversal order.
        texTimer = 0.1f;
        Transform model = transform.Find("color mesh");
        if (model)
        {
            SetAllFix(model, fix);
            if (!fix)
            {
                Invoke("CreateFixTexture", texTimer);
                CreateAllTexture(model);
            }
        }
        // Runs even when "color mesh" is missing, so the flag tracks the request regardless.
        SetIsLose(fix);
    }
    //设置所有子物体Layer为指定值
    public void SetAllLayer(Transform trans, string layer)
    {
        // Post-order: children are set before their parent, and the root itself is included.
        for (int i = 0; i < trans.childCount; i++)
            SetAllLayer(trans.GetChild(i), layer);
        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }
    //设置trans及子物体
    public void SetAllFix(Transform trans, bool enabled)
    {
        // Every node in the subtree is visited; nodes without a Coloring3D are skipped inside
        // SetScriptFixNew.
        for (int i = 0; i < trans.childCount; i++)
            SetAllFix(trans.GetChild(i), enabled);
        SetScriptFixNew(trans.gameObject, enabled);
    }
    //更新Coloring3D脚本的贴图
    public void CreateTextureAR(GameObject obj)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        {
            // Pre-increment: the field is raised first and the new value is passed, so each
            // Coloring3D gets a distinct, larger value than the one before it.
            script.CreateTexture(texTimer+=0.001f);
        }
    }
    //设置所有子物体
    public void CreateAllTexture(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
            CreateAllTexture(trans.GetChild(i));
        CreateTextureAR(trans.gameObject);
    }

    float texTimer = 1;
    void CreateFixTexture()
    {
        // Looks the plane up by name on every call and forwards to its CreateARTexture component.
        CreateARTexture script = (CreateARTexture)GameObject.Find("RealityPlane").GetComponent(typeof(CreateARTexture));
        script.CreateFixTexture();
    }

    public void PlayVoice(AudioClip clip)
    {
        if (script == null)
        {
            GameObject go = GameObject.Find("ARVoice");
            if (go)
            {
                script = go.GetComponent<VoiceManager>();
            }
        }
        Debug.Log("PlayVoice:"+clip.name);
        if (script)
        {
            // Always channel 0. playStr and isTalking change only when a VoiceManager was found.
            script.PlayAudioClip(clip, 0);
            playStr = clip.name;
            isTalking = true;
        }
    }
}
