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
