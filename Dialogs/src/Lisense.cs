namespace SqlitePasswordRecovery
{
    /// <summary>
    /// The licence data that the caller hands to the About box; nothing reads it yet.
    /// </summary>
    public class Lisense
    {
    }
}
