using System.Xml.Linq;
using UnityEngine;
using Call911.GameLogic;

/// <summary>
/// The city loader: builds the city from a map XML.
/// </summary>
public partial class MapDownloader
{
    public enum size
    {
        fullMap,
        previewMap
    }

    public enum PlayerDistrict
    {
        all
    }

    /// <summary>
    /// The city built last.
    /// </summary>
    public CityData city;

    /// <summary>
    /// Replaces the city built before. The full map has a world unit of 10 m, the preview one of
    /// 100 m; with drawRoads each road is drawn as a line.
    /// </summary>
    public CityData GetCity(string xmlPath, size mapSize, bool drawRoads, PlayerDistrict district, string cityId)
    {
        if (city != null)
        {
            Destroy(city.gameObject);
        }
        city = new GameObject(cityId + " " + mapSize).AddComponent<CityData>();
        city.load(XDocument.Load(xmlPath), mapSize == size.fullMap ? 10 : 100);
        if (drawRoads)
        {
            foreach (Way way in city.ways.Values)
            {
                RoadScript line = city.GetNewNewPathLine(way.points.Count);
                for (int i = 0; i < way.points.Count; i++)
                {
                    line.SetPosition(i, new Vector3((float)((way.points[i].lon - city.xmin) * city.lonFactor), (float)((way.points[i].lat - city.ymin) * city.latFactor), 0));
                }
            }
        }
        return city;
    }
}
