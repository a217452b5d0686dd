/*
 * An immutable pair with value equality: Equals compares both parts with their default comparers
 * and GetHashCode mixes both hashes, so equal pairs always hash alike.
 */
using System.Collections.Generic;

namespace Assets.Game.Scripts.Helpers
{
    /// <summary>
    /// Two values compared by value, so a fresh pair finds its dictionary entry.
    /// </summary>
    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }
        public T2 Second { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Pair<T1, T2>;
            return other != null
                && EqualityComparer<T1>.Default.Equals(First, other.First)
                && EqualityComparer<T2>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            // First's hash times 31 plus Second's; with hashes 2 and 5 this gives 2 * 31 + 5 = 67,
            // and a null part adds 0.
            return EqualityComparer<T1>.Default.GetHashCode(First) * 31 + EqualityComparer<T2>.Default.GetHashCode(Second);
        }
    }
}
