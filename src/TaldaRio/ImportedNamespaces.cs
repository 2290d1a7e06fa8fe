// Namespaces that joined files import (ProjectSettings, TalsavikConnection, StoreControllerInitializedEvent);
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

namespace TaldaRio.PaymentSystem.Interface
{
}

// Imported by the lobby (BaseLobbyScene)
namespace TalsaVik.Async.Coroutines
{
}

namespace TalsaVik.SmartFox
{
}

namespace TaldaRio.UI.Widgets
{
}

namespace TaldaRio.UI.Behaviours
{
}

namespace TaldaRio.User
{
}
