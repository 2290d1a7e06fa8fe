// Namespaces that joined files import (ProjectSettings, TalsavikConnection);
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
