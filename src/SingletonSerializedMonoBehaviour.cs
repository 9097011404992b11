/*
 * The same lazy lookup for Odin SerializedMonoBehaviour types. Instance searches the scene on
 * first use or once the cached object has been destroyed, and logs an error when no T is found.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SingletonSerializedMonoBehaviour<T>: SerializedMonoBehaviour where T : SerializedMonoBehaviour {
	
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
