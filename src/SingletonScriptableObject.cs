/*
 * Lazily finds and caches the first loaded asset of type T. If none is loaded, it logs an error,
 * returns null and searches again on the next access.
 */
using UnityEngine;

public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
	static T _instance;

	public static T Instance
	{
	   get
	   {
			if(_instance == null)
			{
				T[] singletonList = Resources.FindObjectsOfTypeAll<T>();
				
				if(singletonList.Length > 0)
				{
					_instance = singletonList[0];
				}
				else
				{
					Debug.LogError("There is no assets of type " + typeof(T).FullName);
				}
			}
			
			return _instance;
		}
	}
}
