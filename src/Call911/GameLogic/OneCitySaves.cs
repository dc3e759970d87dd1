namespace Call911.GameLogic
{
    /// <summary>
    /// The saves kept per city in single city mode, named by these values.
    /// </summary>
    public enum OneCitySaves
    {
        lastduty,
        checkpoint
    }
}
