/*
 * Holds .NET date format patterns: day-first with slashes, year-first with hyphens, and day-first
 * with 24-hour time.
 */
namespace SmartCounter
{
    public class Dates
    {
        #region
        public const string ddMMyyyy = "dd/MM/yyyy";
        public const string yyyyMMdd = "yyyy-MM-dd";
        public const string ddMMyyyyHHmmss = "dd/MM/yyyy HH:mm:ss";
        #endregion
    }
}
