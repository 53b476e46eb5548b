/*
 * Three string constants; Vao holds the accented text Vào, and Ra holds Ra.
 */
namespace SmartCounter
{
    public class Ways
    {
        #region
        public const string None = "";
        public const string Vao = "Vào";
        public const string Ra = "Ra";
        #endregion
    }
}
