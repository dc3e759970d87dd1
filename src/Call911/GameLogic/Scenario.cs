namespace Call911.GameLogic
{
    /// <summary>
    /// A campaign city.
    /// </summary>
    public class Scenario
    {
        // pending #4
    }
}
