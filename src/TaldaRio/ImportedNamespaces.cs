// Namespaces that some files import (ProjectSettings, TalsavikConnection);
// none of their types is part of this build.
namespace TaldaRio.MultithreadingUtils
{
}

namespace TaldaRio.UI.Panel
{
}

namespace TaldaRio.GorillaAccountDemo
{
}

// The SmartFox 1.x client's data namespace (PopupLobbyTutorial, PopupMiniGameWebview)
namespace SmartFoxClientAPI.Data
{
}

// Imported by the lobby (BaseLobbyScene); Prime31 and nway.av are outside plugins
namespace Prime31
{
}

namespace nway.av
{
}

namespace TalsaVik.Async.Coroutines
{
}

namespace TalsaVik.SmartFox
{
}

namespace TaldaRio.UI.Behaviours
{
}

namespace TaldaRio.User
{
}

// Imported by the game scene (BaseGameScene); RSG (RSG Promise) and ModestTree (Zenject) are outside packages
namespace RSG
{
}

namespace ModestTree
{
}
