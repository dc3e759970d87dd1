using System.Collections.Generic;

namespace Call911.GameLogic
{
    /// <summary>
    /// The career's cities, in order.
    /// </summary>
    public class Campaign
    {
        public List<Scenario> levelList = new List<Scenario>();

        /// <summary>
        /// The number of chapters of the single city career.
        /// </summary>
        public int GetChaptersCount
        {
            get
            {
                // pending #13
                return 0;
            }
        }

        public LevelData getChapterByNumber(int number)
        {
            // pending #13
            return null;
        }
    }
}
