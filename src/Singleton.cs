/*
 * Base for MonoBehaviour singletons whose Instance is found in the scene or, if none exists,
 * created on a new GameObject. Awake keeps the first instance, moves it to the root when
 * dontDestroyOnLoad is set, and destroys later duplicates. The quit flag lives in the non-generic
 * Singleton class and is shared by every T, so after any singleton sees the application quit,
 * every Instance getter returns null.
 */
using UnityEngine;

internal static class Singleton
{
    internal static bool applicationIsQuitting = false;
}

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();
    private static T _instance;
    public bool dontDestroyOnLoad = true;
	
	protected virtual void Awake ()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<T>();
			if (dontDestroyOnLoad)
			{
				_instance.gameObject.transform.SetParent(null, false);
				DontDestroyOnLoad(_instance.gameObject);
			}
		}
		else if (this != _instance)
		{
			Debug.Log("Duplicate Singleton. Remove new " + gameObject);
			DestroyImmediate(gameObject);
		}
		else if (dontDestroyOnLoad)
		{
			transform.SetParent(null, false);
			DontDestroyOnLoad(gameObject);
		}
	}
	
	public static T Instance
    {
        get
        {
            if (Singleton.applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    if ( _instance == null)
                    {
                        // An object created here is always kept across scene loads, whatever the
                        // dontDestroyOnLoad field says.
                        var singletonObject = new GameObject();
                        _instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + "(Singleton)";

                        DontDestroyOnLoad(singletonObject);
                    }
                }

                return _instance;
            }
        }
    }
    
    protected virtual void OnApplicationQuit()
    {
        Singleton.applicationIsQuitting = true;
    }
}
