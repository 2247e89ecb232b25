using UnityEngine;

//地球课程: Tree 读 doTreeEffct, 为真时树做旋转效果
public class EarthAR : ARLogicBase {
	/// <summary>
	/// Defaults to false, so trees stay still until set true.
	/// </summary>
	public bool doTreeEffct = false;
}
