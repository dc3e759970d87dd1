using System.Collections.Generic;

namespace Call911.GameLogic
{
    /// <summary>
    /// The career's cities, in order.
    /// </summary>
    public class Campaign
    {
        public List<Scenario> levelList = new List<Scenario>();
    }
}
