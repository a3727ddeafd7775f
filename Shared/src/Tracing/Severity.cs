namespace Shared.Tracing
{
    /// <summary>
    /// Summary description for Severity.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// The order here is the reverse of LogSeverity, with Fatal as zero.
        /// </summary>
        Fatal,
        Critical,
        Error,
        Warning,
        Status,
        Debug
    }
}
