// Stand-in for the Monobit network engine (the game's server cannot be had): the MonoBehaviour
// base of networked scripts, the MonobitView that identifies a networked object, and the MunRPC
// mark of a remotely callable method.
namespace MonobitEngine
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public MonobitView monobitView => GetComponent<MonobitView>();
    }

    public class MonobitView : UnityEngine.MonoBehaviour
    {
        public int viewID;
        public int ownerId;
        public bool isMine = true;
        public object[] instantiationData;
    }
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public sealed class MunRPC : System.Attribute { }
