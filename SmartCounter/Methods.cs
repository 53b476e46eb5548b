/*
 * Two string constants, each equal to its own member name.
 */
using System;

namespace SmartCounter
{
    public class Methods
    {
        #region
        public const string Single = "Single";
        public const string Pairing = "Pairing";
        #endregion
    }
}
