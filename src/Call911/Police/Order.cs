/*
 * Base order tied to a unit; by default its target is the origin and execute and cancel do
 * nothing.
 */
using UnityEngine;

namespace Call911.Police
{

	public class Order
	{
		protected PoliceBase assignedTo;

		public Order(PoliceBase assignee)
		{
			assignedTo = assignee;
		}

		public virtual Vector3 getTargetPlace()
		{
			return Vector3.zero;
		}

		public virtual void execute()
		{
		}

		public virtual void cancel()
		{
		}
	}
}
