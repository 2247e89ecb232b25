/*
 * On its first click, the object rises 2 local units in one second. It then flies for a second to
 * the DumpAR found on itself or a parent, and hides. Finally DumpAR.isRight jumps to 0.8 alpha and
 * fades to transparent over three seconds.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 垃圾点击后先上移, 再移进垃圾桶 (DumpAR 所在处) 并隐藏, 显示 DumpAR.isRight
/// </summary>
public class GarbageMove : MonoBehaviour {

    bool isMove = false;

    void OnMouseDown()
    {
        // Set and never cleared, so every later click does nothing.
        if (isMove) return;
        isMove = true;
        Transform dump = GetComponentInParent<DumpAR>().transform;
        transform.DOLocalMove(transform.localPosition + new Vector3(0, 2, 0), 1).OnComplete(() => {
            transform.DOMove(dump.position, 1).OnComplete(() => {
                gameObject.SetActive(false);
                DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                DumpAR.isRight.DOColor(new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0.8f), 3).From();
            });
        });
    }
}
