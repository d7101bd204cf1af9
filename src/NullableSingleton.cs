/*
 * Base for MonoBehaviour singletons whose Instance is only what Awake found and is never created
 * on demand. Awake keeps the first instance found in the scene, destroys later duplicates and,
 * when dontDestroyOnLoad is set, moves the kept object to the scene root so it survives scene
 * loads.
 */
using UnityEngine;

public class NullableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// This is static in a generic class, so each T has its own flag and Instance returns null for
    /// that T once it sees the quit.
    /// </summary>
    protected static bool _applicationIsQuitting = false;
    private static T _instance;
    public bool dontDestroyOnLoad = true;
	
	protected virtual void Awake ()
	{
		if (_instance == null)
		{
			_instance = (T) FindObjectOfType(typeof(T));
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
            if (_applicationIsQuitting)
            {
                return null;
            }
            return _instance;
        }
    }
	
	protected virtual void OnApplicationQuit()
    {
        _applicationIsQuitting = true;
    }
}
