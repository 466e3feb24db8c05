/*
 * Singleton base for MonoBehaviours. Instance reuses a component of type T already in the scene,
 * or creates a new object holding one, and marks it to survive scene loads. Awake claims the slot
 * for whichever instance wakes first, so either path gives one shared component. Init and Release
 * are empty hooks for subclasses.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour, IManager where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                T[] tmpGos = FindObjectsOfType<T>();
                // Extra copies are only logged, and the first one found is used.
                if (tmpGos.Length > 1)
                {
                    MDebug.LogError("MonoSingleton " + typeof(T).Name + " Should Never Be More Than 1 In Scene");
                }
                if (tmpGos.Length != 0)
                {
                    // Its own Awake now finds the instance taken, so it is kept across loads here.
                    instance = tmpGos[0];
                    DontDestroyOnLoad(instance.gameObject);
                    return instance;
                }
                GameObject tmpGo = new GameObject(typeof(T).Name);
                instance = tmpGo.AddComponent<T>();
                DontDestroyOnLoad(tmpGo);
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        if (instance == null)
        {
            instance = GetComponent<T>();
            DontDestroyOnLoad(gameObject);
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Release()
    {
    }
}
