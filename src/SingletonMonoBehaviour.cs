/*
 * Lazy singleton accessor. The first read of Instance searches the scene for a T and caches it; if
 * none exists, an error is logged and null is returned.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T>: MonoBehaviour where T : MonoBehaviour {
	
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
                    Debug.LogError(typeof(T) + "is nothing");
				}
			}

			return instance;
		}
	}
}
