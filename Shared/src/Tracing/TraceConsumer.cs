namespace Shared.Tracing
{
    /// <summary>
    /// Summary description for TraceConsumer.
    /// </summary>
    public enum TraceConsumer
    {
        /// <summary>
        /// Who a trace record is meant for.
        /// </summary>
        Profiler,User
    }
}
