using UnityEngine;
using Call911.GameLogic;

namespace Call911.GameLogic
{
	/**
     * class describing a squad of fire brigades
     */
	public class FireSquad
	{

		/// <summary>
		/// Holds no fields; instances carry no squad data.
		/// </summary>
		public FireSquad ()
		{
		
		}
	}
}
