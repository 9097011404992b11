/*
 * Collects every descendant of a GameObject depth-first, with each child followed by its own
 * descendants; the root itself is not included.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GetAllChildren
{
	public static List<GameObject> GetAll(this GameObject obj)
	{
		var allChildren = new List<GameObject>();
		GetChildren(obj, ref allChildren);
		return allChildren;
	}

	public static void GetChildren(GameObject obj, ref List<GameObject> allChildren)
	{
		// This returns obj's own Transform because the search checks the object itself first, so
		// iterating it visits only direct children.
		var children = obj.GetComponentInChildren<Transform>();
		if (children.childCount == 0) { return; }
		foreach (Transform ob in children)
		{
			allChildren.Add(ob.gameObject);
			GetChildren(ob.gameObject, ref allChildren);
		}
			
	}
}
