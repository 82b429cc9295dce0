/// <summary>
/// The game's side of the network: whether the client is online.
/// </summary>
public class NetworkService : MonobitEngine.MonoBehaviour
{
    public static bool isConnect
    {
        get { return MonobitEngineBase.MonobitNetwork.isConnect; }
    }
}
