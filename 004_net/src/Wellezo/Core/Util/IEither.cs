/*
 * A two-sided value whose Match runs exactly one of two handlers, depending on which side it
 * holds.
 */
using System;

namespace Wellezo.Core.Util
{
    public interface IEither<TLeft, TRight>
    {
        /// <summary>
        /// The generic form returns the handler's result; the void form only runs an action.
        /// </summary>
        TOut Match<TOut>(Func<TLeft, TOut> funcLeft, Func<TRight, TOut> funcRight);
        void Match(Action<TLeft> actionLeft, Action<TRight> actionRight);
    }
}
