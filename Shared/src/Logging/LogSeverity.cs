namespace Shared.Logging
{
    /// <summary>
    /// Summary description for LogSeverity.
    /// </summary>
    public enum LogSeverity
    {
        /// <summary>
        /// Values rise with severity, from 1 for Debug to 7 for Fatal.
        /// </summary>
        Debug       = 1,
        Info        = 2,
        Status      = 3,
        Warning     = 4,
        Error       = 5,
        Critical    = 6,
        Fatal       = 7,
    }
}
