/*
 * Lets a call return a failure or a success in one value, read only through Match, which runs the
 * callback of the side that was set.
 */
using System;

namespace TaldaRio
{
    /// <summary>
    /// Result that holds either a left value (the failure) or a right value (the success)
    /// </summary>
    public class Either<TLeft, TRight>
    {
        private readonly TLeft left;
        private readonly TRight right;
        /// <summary>
        /// Tells the sides apart, since a default or null value on either side cannot.
        /// </summary>
        private readonly bool isRight;

        /// <summary>
        /// Private, so Left and Right are the only ways to build one.
        /// </summary>
        private Either(TLeft left, TRight right, bool isRight)
        {
            this.left = left;
            this.right = right;
            this.isRight = isRight;
        }

        public static Either<TLeft, TRight> Left(TLeft value)
        {
            return new Either<TLeft, TRight>(value, default(TRight), false);
        }

        public static Either<TLeft, TRight> Right(TRight value)
        {
            return new Either<TLeft, TRight>(default(TLeft), value, true);
        }

        public void Match(Action<TLeft> onLeft, Action<TRight> onRight)
        {
            if (isRight)
                onRight(right);
            else
                onLeft(left);
        }
    }
}
