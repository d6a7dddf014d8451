/// <summary>
/// Log level
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// The values are implicit from 0 and ordered by increasing detail. Every call log in
    /// WebServicesClient is written at Verbose.
    /// </summary>
    None,
    Error,
    /// <summary>
    /// Implicit value 2, between Error and Verbose.
    /// </summary>
    Information,
    /// <summary>
    /// The highest value, 3. Reordering these members changes the meaning of any stored or compared
    /// level.
    /// </summary>
    Verbose
}
