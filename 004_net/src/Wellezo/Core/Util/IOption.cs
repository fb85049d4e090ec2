/*
 * Optional value exposed as a non-generic sequence, with IsEmpty telling whether it holds
 * anything.
 */
using System.Collections;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
    public interface IOption : IEnumerable
    {
        bool IsEmpty { get; }
    }
}
