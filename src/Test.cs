/*
 * Defines a plain class whose test method returns a fixed string.
 */
using UnityEngine;

public class MyClass
{
	public MyClass ()
	{
	}
	public string test(){
		return "MyClass DLL!!!!";
	}
}
