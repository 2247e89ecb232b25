/*
 * Mirrors the left-moving car script for cars heading right. While RoadAR allows driving, the car
 * loops across the road; touching another car halts both. A car halted away from the left edge
 * spawns car_01, or car_03 when rightNum is 3, at x = -6. The new car gets its textures, fix
 * position and fix flag the same way, and rightNum is counted up, which RoadAR watches.
 */
using UnityEngine;

public class MoveRight : MonoBehaviour {


    [HideInInspector]
    public bool isStop = false;

    //汽车往右边移动
	// Update is called once per frame
	void Update () {
	    if (RoadAR.GetInstance.isDrive)
	    {
            if (isStop) return;
            // In state 0 the car moves 3 units per second and wraps from x > 6 to -6; in any other
            // state it moves 2 units per second and stops at 6.
            if (RoadAR.GetInstance.state == 0)
	        {
	            Vector3 pos = transform.position;
	            pos.x += 1*Time.deltaTime*3;
	            if (pos.x > 6)
	                pos.x = -6;
	            transform.position = pos;
	        }
	        else
	        {
	            Vector3 pos = transform.position;
	            pos.x += 1 * Time.deltaTime*2;
	            if (pos.x > 6)
	                pos.x = 6;
	            transform.position = pos;
	        }
	    }
	}

    void OnTriggerEnter(Collider collider)
    {
        if (isStop) return;
        if (collider.gameObject.name.IndexOf("car") > -1)
        {
            isStop = true;
            Vector3 pos = transform.position;
            // A car at x <= -5.9, such as a replacement just placed at -6, spawns nothing, which
            // keeps spawns from chaining at the entry edge.
            if (pos.x > -5.9f)
            {
                GameObject clean;
                if (RoadAR.GetInstance.rightNum == 3)
                    clean = (GameObject)Resources.Load("AR/car_03");
                else
                    clean = (GameObject)Resources.Load("AR/car_01");
                GameObject temp = Instantiate(clean);
                pos.x = -6;
                temp.transform.position = pos;
                GameObject root = GameObject.Find("color mesh");
                temp.transform.parent = root.transform;
                CreateAllTexture(temp.transform);
                SetFixPos(temp.transform);
                SetAllFix(temp.transform, RoadAR.GetInstance.IsLose());
                // Counted after every spawn. RoadAR plays a voice when this reaches 2 in state 1,
                // and the third spawn here picks car_03; ResetAll sets it back to 0.
                RoadAR.GetInstance.rightNum++;
            }
            MoveRight right = collider.GetComponent<MoveRight>();
            if (right)
                right.isStop = true;
        }
    }

    public void CreateAllTexture(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Coloring3D coloring = trans.GetChild(i).GetComponent<Coloring3D>();
            if (coloring != null)
            {
                coloring.Init();
                coloring.CreateTextureAtOnce();
            }
        }
    }
    public void SetAllFix(Transform trans, bool enabled)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Coloring3D coloring = trans.GetChild(i).GetComponent<Coloring3D>();
            if (coloring != null)
            {
                coloring.SetFixNew(enabled);
            }
        }
    }

    /// <summary>
    /// Only the first direct child with a Coloring3D takes tree_01's fix position, and nothing is
    /// set when tree_01 is absent.
    /// </summary>
    public void SetFixPos(Transform trans)
    {
        Coloring3D father = null;
        GameObject fatherobj = GameObject.Find("tree_01");
        if (fatherobj != null)
        {
            father = fatherobj.GetComponent<Coloring3D>();
            for (int i = 0; i < trans.childCount; i++)
            {
                Coloring3D coloring = trans.GetChild(i).GetComponent<Coloring3D>();
                if (coloring != null)
                {
                    coloring.SetFixPos(father.GetFixPos());
                    return;
                }
            }
        }
    }
}
