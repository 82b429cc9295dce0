using UnityEngine;

/// <summary>
/// One instance per scene: Instance finds the scene's object, or makes one. It is not kept across
/// scene loads.
/// </summary>
public class SceneSingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
