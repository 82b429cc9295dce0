// Stand-in for the Monobit network engine (the game's server cannot be had): the MonoBehaviour
// base of networked scripts, the MonobitView that identifies a networked object and sends its RPCs
// (to this process, the only client), the MunRPC mark of a remotely callable method, and the local
// client's state.
using System.Linq;
using System.Reflection;

namespace MonobitEngineBase
{
    public partial class MonobitNetwork
    {
        protected MonobitNetwork() { }

        /// <summary>Connected to the server; nothing connects yet.</summary>
        public static bool isConnect { get; protected set; }

        /// <summary>The local client hosts the room it is in.</summary>
        public static bool isHost { get; protected set; }
    }
}

namespace MonobitEngine
{
    public enum MonobitTargets { All }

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

        /// <summary>Calls the [MunRPC] method of that name on this object's scripts.</summary>
        public void RPC(string methodName, MonobitTargets target, params object[] args)
        {
            foreach (var script in GetComponents<UnityEngine.MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetCustomAttribute<MunRPC>() != null);
                method?.Invoke(script, args);
            }
        }
    }
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public sealed class MunRPC : System.Attribute { }
