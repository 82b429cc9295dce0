// Stand-ins for outside namespaces that the game's files name only in using lines.
namespace MiniJSON { }
namespace mun.net { }
namespace UnityEngine.UI.Extensions { }
namespace UDBase.Controllers.EventSystem { }
