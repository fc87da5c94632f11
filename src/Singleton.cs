using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    // The one in the scene, set when it wakes
    public static T Instance { get; private set; }

    //------------------------------------------------------------------------------------------
    protected void Awake()
    {
        Instance = this as T;
    }
} // class Singleton
