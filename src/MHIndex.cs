/*
 * Pairs a display name with a key; converting to text shows only the name.
 */
using System;

namespace IxneFen.Classes
{
    public struct MHIndex
    {
        public String Name;
        public String Key;
        public override string ToString()
        {
            return Name;
        }
    }
}
