/*
 * Maps four numeric DLC IDs to their DLC enum values.
 */
using System.Collections.Generic;

public class DLCIds
{

	public enum DLC { FR, SR, ELM, SAR };

	public static Dictionary<uint, DLC> toDLC = new Dictionary<uint, DLC>()
	{
		{ 606970, DLC.FR },
		{ 580730, DLC.SR },
		{ 580731, DLC.ELM },
		{ 606971, DLC.SAR }

	};
}
