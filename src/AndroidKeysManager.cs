using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack of back-key handlers. As a component in the scene it calls the last one pushed when the
/// back key (Escape) is pressed.
/// </summary>
public class AndroidKeysManager : MonoBehaviour
{
	private static List<Action> s_methods = new List<Action>();

	public static void PushMethod(Action method)
	{
		s_methods.Add(method);
	}

	public static void RemoveMethod(Action method)
	{
		s_methods.Remove(method);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && s_methods.Count > 0)
			s_methods[s_methods.Count - 1]();
	}
}
