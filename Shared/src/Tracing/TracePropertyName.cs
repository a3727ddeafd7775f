namespace Shared.Tracing
{
    /// <summary>
    /// Summary description for TracePropertyName.
    /// </summary>
    public enum TracePropertyName
    {
        /// <summary>
        /// Keys for properties attached to a trace record.
        /// </summary>
        TracePurpose,
        TransactionCorrelationId,
        Priority,
        MemorySize,
        Time,
        ElementCount
    };
}
