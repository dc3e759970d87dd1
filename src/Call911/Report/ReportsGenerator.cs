using System.Collections.Generic;

namespace Call911.Report
{
    /// <summary>
    /// Makes the duty's reports: from the report types database, by popularity, at times between
    /// the level's report times.
    /// </summary>
    public class ReportsGenerator
    {
        public Dictionary<string, ReportType> reportTypes = new Dictionary<string, ReportType>();

        /// <summary>
        /// Sets each type's popularity for the duty.
        /// </summary>
        public void setPopularities()
        {
            // pending #7
        }

        /// <summary>
        /// Takes the popularities set on the types into the draw.
        /// </summary>
        public void updatePopularity()
        {
            // pending #7
        }

        /// <summary>
        /// True when the time for the next report has come.
        /// </summary>
        public bool checkForNewReport()
        {
            // pending #7
            return false;
        }

        public ReportInstance getNewRandomReport()
        {
            // pending #7
            return null;
        }

        public ReportInstance newReportByID(string id)
        {
            return new ReportInstance(reportTypes[id]);
        }

        /// <summary>
        /// Hides the report in one sector of a new search area, whose base is returned.
        /// </summary>
        public ReportBase createSearch(ReportInstance searched)
        {
            // pending #11
            return null;
        }
    }
}
