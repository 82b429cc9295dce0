// The game's own namespaces that its files name only in using lines.
namespace Extention { }
namespace UI.Sound { }
namespace UI.UIWaitingRoom { }
namespace CharacterDataSystem { }
namespace DesignPattern { }
namespace FrameWork { }
namespace GameEvent { }
namespace Profile { }
namespace GamePlay { }
