using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Call911.GameLogic;
using Call911.Managers;

namespace Call911.Map
{
    /// <summary>
    /// The map's layers: units, reports, paths and other objects each under their own node.
    /// </summary>
    public class MapBase : MonoBehaviour
    {
        public Transform PoliceNode;
        public Transform ReportNode;
        public Transform PathsNode;
        public Transform OtherNode;
    }

    /// <summary>
    /// The point of a kind nearest to a place (longitude in x, latitude in y): a point of interest
    /// of that type, or for "spawnpoint" a road's end, where roads leave the map.
    /// </summary>
    public class NearestPoint
    {
        public double lat;
        public double lon;

        public NearestPoint(Vector2 place, string kind)
        {
            CityData city = GameManager.instance.cityData;
            List<MapPoint> candidates;
            if (kind == "spawnpoint")
            {
                candidates = city.ways.Values.SelectMany(way => new[] { way.points[0], way.points[way.points.Count - 1] }).ToList();
            }
            else
            {
                candidates = city.POIs[kind];
            }
            MapPoint nearest = candidates.OrderBy(point => Math.Pow(point.lat - place.y, 2) + Math.Pow(point.lon - place.x, 2)).First();
            lat = nearest.lat;
            lon = nearest.lon;
        }
    }
}
