// Namespaces that ProjectSettings imports; none of their types is part of this build.
namespace TaldaRio.MultithreadingUtils
{
}

namespace TaldaRio.UI.Panel
{
}
