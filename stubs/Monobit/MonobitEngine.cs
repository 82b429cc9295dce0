// Stand-in for the Monobit network engine (the game's server cannot be had): the MonoBehaviour
// base of networked scripts, the MonobitView that identifies a networked object and sends its RPCs
// (to this process, the only client), the MunRPC mark of a remotely callable method, and the local
// client's state; Instantiate and InstantiateSceneObject load a Resources prefab and give its view a
// new viewID, its owner and the instantiation data before the copy wakes; Destroy.
using System.Linq;
using System.Reflection;

namespace MonobitEngineBase
{
    public partial class MonobitNetwork
    {
        protected MonobitNetwork() { }

        /// <summary>The local client's player id (1 before it connects); scene objects belong to the room (owner 0).</summary>
        static int LocalPlayerId => player?.ID ?? 1;
        static int lastViewID;

        /// <summary>Connected to the server; nothing connects yet.</summary>
        public static bool isConnect { get; protected set; }

        /// <summary>The local client hosts the room it is in.</summary>
        public static bool isHost { get; protected set; }

        /// <summary>A copy of the prefab owned by the local client.</summary>
        public static UnityEngine.GameObject Instantiate(string path, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, int group, object[] instantiationData) =>
            Spawn(path, position, rotation, instantiationData, LocalPlayerId, true);

        /// <summary>A copy of the prefab owned by the room, run by the host.</summary>
        public static UnityEngine.GameObject InstantiateSceneObject(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, int group, object[] data) =>
            Spawn(prefabName, position, rotation, data, 0, isHost);

        public static void Destroy(UnityEngine.GameObject go) => UnityEngine.Object.Destroy(go);

        static UnityEngine.GameObject Spawn(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, object[] data, int ownerId, bool isMine)
        {
            var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>(prefabName);
            if (prefab == null)
            {
                UnityEngine.Debug.LogError("MonobitNetwork.Instantiate: no prefab " + prefabName);
                return null;
            }
            UnityEngine.GameObject go = null;
            // The view carries its id, owner and data before the copy's Awake runs, as the engine's does.
            UnityEngine.PlayerLoop.Build(() =>
            {
                go = UnityEngine.Object.Instantiate(prefab, position, rotation);
                var view = go.GetComponent<MonobitEngine.MonobitView>();
                view.viewID = ++lastViewID;
                view.ownerId = ownerId;
                view.isMine = isMine;
                view.instantiationData = data;
            });
            return go;
        }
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
        // Not serialized: a plain copy of the prefab has none (null), as in the engine.
        [System.NonSerialized] public object[] instantiationData;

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
