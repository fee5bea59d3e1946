/*
 * Compares ints by value and hashes each int to itself, for int-keyed collections.
 */
using System.Collections.Generic;


namespace Revolution.Game.Map
{
    public class IntComparer : IEqualityComparer<int>
    {
        public bool Equals(int x, int y)
        {
            return x == y;
        }

        public int GetHashCode(int obj)
        {
            return obj;
        }
    }
}
