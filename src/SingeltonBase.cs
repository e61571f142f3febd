/*
 * Generic singleton base: Instance returns the stored T, or else finds one in the scene, or else
 * creates a hidden, unsaved GameObject holding a new T. Awake claims the slot only when it is
 * empty.
 */
using UnityEngine;

public class SingeltonBase<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if(_instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent(typeof(T)) as T;
                }
            }
            return _instance;
        }
    }

    public virtual void Awake()
    {
        if(_instance == null)
        {
            _instance = this as T;
        }
    }
}
