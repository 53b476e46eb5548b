/*
 * Lowercase string constants asc and desc, each matching its member name.
 */
namespace SmartCounter
{
    public class Sorts
    {
        #region
        public const string asc = "asc";
        public const string desc = "desc";
        #endregion
    }
}
