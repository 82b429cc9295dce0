// Stand-in for the Monobit room the client is in, only as far as the machines read it: its player
// count. Not connected, there is no room.
namespace MonobitEngineBase
{
    public partial class MonobitNetwork
    {
        public static MonobitEngine.Room room { get; protected set; }
    }
}

namespace MonobitEngine
{
    public class Room
    {
        public int playerCount;
    }
}
