/*
 * Clamps an index to an array's last slot: a length of 3 with index 5 gives 2, and a null or empty
 * array gives -1.
 */
using UnityEngine;

namespace TDCore
{
    public static class Utilities
    {
        public static int Index(System.Array someArray, int index)
        {
            if (someArray == null || someArray.Length == 0) return -1;
            return someArray.Length > index ? index : someArray.Length - 1;
        }
    }
}
