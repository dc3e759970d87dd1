/*
 * Maps each career city to the id used in its map file names: KAPOLEI gives "150921582", so
 * getMaps copies 150921582.xml. The static constructor fills the table once, and a lookup for any
 * city without an entry throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapsIds
{
	public static Dictionary<CAREER_MAPS, string> toCareerMapsId;

	public enum CAREER_MAPS
	{
		KAPOLEI,
		MIAMI,
		ALBUQUERQUE,
		ANCHORAGE,
		CHICAGO,
		DETROIT,
		SAN_FRANCISCO,
		NEW_YORK,
		BOSTON,
		WASHINGTON
	}

	static MapsIds()
	{
		toCareerMapsId = new Dictionary<CAREER_MAPS, string> ();
		toCareerMapsId.Add (CAREER_MAPS.KAPOLEI, "150921582");
		toCareerMapsId.Add (CAREER_MAPS.MIAMI, "campaign_miami");
		toCareerMapsId.Add (CAREER_MAPS.ALBUQUERQUE, "151364049");
		toCareerMapsId.Add (CAREER_MAPS.ANCHORAGE, "150921144");
		toCareerMapsId.Add (CAREER_MAPS.CHICAGO, "153388690");
		toCareerMapsId.Add (CAREER_MAPS.DETROIT, "campaign_detroit");
		toCareerMapsId.Add (CAREER_MAPS.SAN_FRANCISCO, "26819236");
		toCareerMapsId.Add (CAREER_MAPS.NEW_YORK, "61785451");
		toCareerMapsId.Add (CAREER_MAPS.BOSTON, "158809705");
		toCareerMapsId.Add (CAREER_MAPS.WASHINGTON, "158368533");
	}
}
