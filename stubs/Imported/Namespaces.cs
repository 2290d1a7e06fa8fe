// Stands in for outside packages that joined files import but use no type of: RSG (RSG Promise), ModestTree (Zenject).
namespace RSG
{
}

namespace ModestTree
{
}
