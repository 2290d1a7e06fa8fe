/*
 * Holds the names of the easing functions; Circ is the only one.
 */
namespace TaldaRio
{
    public class Tweener
    {
        public enum EasingFunction
        {
            Circ,
        }
    }
}
