using UnityEngine;

/// <summary>
/// A behaviour with one live instance in the scenes, reached through Instance.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    protected virtual void Awake()
    {
        s_instance = this as T;
    }

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }
}
