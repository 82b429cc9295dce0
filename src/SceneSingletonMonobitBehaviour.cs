/// <summary>
/// SceneSingletonMonoBehaviour for networked scripts: Instance finds the scene's object, or makes
/// one. It is not kept across scene loads.
/// </summary>
public class SceneSingletonMonobitBehaviour<T> : MonobitEngine.MonoBehaviour where T : MonobitEngine.MonoBehaviour
{
    public static T Instance
    {
        get { return SceneSingletonMonoBehaviour<T>.Instance; }
    }
}
