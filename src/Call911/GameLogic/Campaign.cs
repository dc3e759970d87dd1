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
        /// The number of chapters of the single city career: one per city of the career.
        /// </summary>
        public int GetChaptersCount
        {
            get
            {
                return levelList.Count;
            }
        }

        /// <summary>
        /// The level data of the chapter, counted from 1: that of the career's city in its place.
        /// </summary>
        public LevelData getChapterByNumber(int number)
        {
            return LevelData.fromResources(levelList[number - 1].cityId);
        }
    }
}
