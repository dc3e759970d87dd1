/*
 * Order toward a report. The target place tracks the report's current position, or the assigned
 * unit's own position when the report is null.
 */
using Call911.Managers;
using Call911.Report;
using Call911.Victim;
using UnityEngine;

namespace Call911.Police
{

	public class OrderGoToReport : Order
	{
		public ReportBase targetReport;

		public OrderGoToReport(ReportBase report, PoliceBase assignee)
			: base(assignee)
		{
			targetReport = report;
		}

		public override Vector3 getTargetPlace()
		{
			if (targetReport == null)
			{
				return assignedTo.transform.position;
			}
			return targetReport.transform.position;
		}

		public override void execute()
		{
		}
	}
}
