/*
 * Lets a type hand back a copy of itself through GenerateCopy.
 */
namespace TaldaRio
{
    public interface ICopyable<T>
    {
        T GenerateCopy();
    }
}
