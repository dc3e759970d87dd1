/*
 * Gives each of the six demo cities in DEMO_MAPS a map ID string; every enum value has an entry,
 * so indexing toMapId with any of them succeeds.
 */
using System.Collections.Generic;

public class DemoMapsIds
{

	public enum DEMO_MAPS { KAPOLEI, WARSAW, NEW_YORK, LONDON, BERLIN, PARIS };

	public static Dictionary<DEMO_MAPS, string> toMapId = new Dictionary<DEMO_MAPS, string>()
	{
		{ DEMO_MAPS.KAPOLEI, "150921582" },
		{ DEMO_MAPS.WARSAW, "428339515" },
		{ DEMO_MAPS.NEW_YORK, "61785451" },
		{ DEMO_MAPS.LONDON, "107775" },
		{ DEMO_MAPS.BERLIN, "240109189" },
		{ DEMO_MAPS.PARIS, "17807753" }

	};
}
