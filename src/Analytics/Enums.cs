namespace Analytics
{
    #region Public enums

    /// <summary>
    /// Represents gender of user
    /// </summary>
    /// <remarks>
    /// If gender is not setting, it default to UserGender.None
    /// </remarks>
    public enum UserGender
    {
        /// <summary>
        /// No gender selected
        /// </summary>
        None,
        /// <summary>
        /// Male
        /// </summary>
        Male,
        /// <summary>
        /// Female
        /// </summary>
        Female
    }
    /// <summary>
    /// Represents log levels that Analytics console and file can support
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Nothing to log to console, no File system operations
        /// </summary>
        None,
        /// <summary>
        /// Log essential messages
        /// </summary>
        CriticalOnly,
        /// <summary>
        /// For Developers
        /// </summary>
        Debug,
        /// <summary>
        /// Get complete log
        /// </summary>
        All
    }
    /// <summary>
    /// Represents EventRecord status
    /// </summary>
    public enum EventRecordStatus
    {
        /// <summary>
        /// Failed to record event record
        /// </summary>
        Failed,
        /// <summary>
        /// Successfully recorded event, event sent to server
        /// </summary>
        Recorded,
        /// <summary>
        /// Unique Event Count exceeded, so request discarded
        /// </summary>
        UniqueCountExceeded,
        /// <summary>
        /// Param Count exceeded, so request discarded
        /// </summary>
        ParamsCountExceeded,
        /// <summary>
        /// Log count exceeded, so request discarded
        /// </summary>
        LogCountExceeded,
        /// <summary>
        /// Set delay between HTTP requests, consecutive logging requests are discarded for sometime (which is to be specified by you)
        /// </summary>
        LoggingDelayed
    }

    #endregion
}
