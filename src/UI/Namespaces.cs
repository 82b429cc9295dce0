// The game's own namespaces that its files name only in using lines.
namespace UI.Sound { }
namespace UI.UIWaitingRoom { }
