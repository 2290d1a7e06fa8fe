// Namespaces that TalsavikConnection imports; none of their types is part of this build.
namespace TaldaRio.GorillaAccountDemo
{
}
