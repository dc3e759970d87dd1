/*
 * Order toward a fixed world position set at construction; execute does nothing.
 */
using Call911.Police;
using Call911.Report;
using UnityEngine;

namespace Call911.Police
{

	public class OrderGoToPlace : Order
	{
		private Vector3 target;

		public OrderGoToPlace(Vector3 target, PoliceBase assignee)
			: base(assignee)
		{
			this.target = target;
		}

		public override Vector3 getTargetPlace()
		{
			return target;
		}

		public override void execute()
		{
		}
	}
}
