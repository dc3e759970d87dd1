using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Call911.Assets;
using Pathfinding;
using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// A place on the map; a point of interest also names the road it is on.
    /// </summary>
    public class MapPoint
    {
        public double lat;
        public double lon;
        public string name = string.Empty;
        public int wayidx;
    }

    public class Way
    {
        public int id;
        public string name = string.Empty;
        public List<MapPoint> points = new List<MapPoint>();
    }

    /// <summary>
    /// The city built from its map XML: bounds (x is longitude, y latitude), the scale from degrees
    /// to world units, the named roads, the points of interest by type, and the road graph that
    /// units drive on.
    /// </summary>
    public class CityData : MonoBehaviour
    {
        private const double METRES_PER_DEGREE = 111320;

        public double xmin;
        public double xmax;
        public double ymin;
        public double ymax;
        public double latFactor;
        public double lonFactor;
        public Dictionary<int, Way> ways = new Dictionary<int, Way>();
        public Dictionary<string, List<MapPoint>> POIs = new Dictionary<string, List<MapPoint>>();
        public List<GraphNode> roadGraph = new List<GraphNode>();

        /// <summary>
        /// Reads an OSM map: its bounds, nodes, ways with a name tag, and nodes tagged amenity,
        /// leisure or shop as points of interest of that type. One world unit is metresPerUnit
        /// metres.
        /// </summary>
        public void load(XDocument map, double metresPerUnit)
        {
            XElement bounds = map.Root.Element("bounds");
            ymin = (double)bounds.Attribute("minlat");
            ymax = (double)bounds.Attribute("maxlat");
            xmin = (double)bounds.Attribute("minlon");
            xmax = (double)bounds.Attribute("maxlon");
            latFactor = METRES_PER_DEGREE / metresPerUnit;
            lonFactor = latFactor * Math.Cos((ymin + ymax) / 2 * Math.PI / 180);

            Dictionary<string, MapPoint> nodes = map.Root.Elements("node").ToDictionary(node => (string)node.Attribute("id"), node => new MapPoint { lat = (double)node.Attribute("lat"), lon = (double)node.Attribute("lon") });
            Dictionary<MapPoint, GraphNode> graph = new Dictionary<MapPoint, GraphNode>();
            foreach (XElement element in map.Root.Elements("way"))
            {
                Way way = new Way { id = (int)element.Attribute("id"), name = Tag(element, "name") ?? string.Empty };
                way.points = element.Elements("nd").Select(nd => nodes[(string)nd.Attribute("ref")]).ToList();
                ways[way.id] = way;
                GraphNode previous = null;
                foreach (MapPoint point in way.points)
                {
                    if (!graph.TryGetValue(point, out GraphNode node))
                    {
                        node = new GraphNode { position = (Int3)new Vector3((float)((point.lon - xmin) * lonFactor), (float)((point.lat - ymin) * latFactor), 0) };
                        graph[point] = node;
                    }
                    if (previous != null)
                    {
                        previous.connections.Add(node);
                        node.connections.Add(previous);
                    }
                    previous = node;
                }
            }
            roadGraph = graph.Values.ToList();
            AstarPath.graph = roadGraph;

            foreach (XElement element in map.Root.Elements("node"))
            {
                string type = Tag(element, "amenity") ?? Tag(element, "leisure") ?? Tag(element, "shop");
                if (type != null)
                {
                    MapPoint poi = nodes[(string)element.Attribute("id")];
                    poi.name = Tag(element, "name") ?? string.Empty;
                    poi.wayidx = nearestWay(poi.lat, poi.lon).id;
                    if (!POIs.ContainsKey(type))
                    {
                        POIs[type] = new List<MapPoint>();
                    }
                    POIs[type].Add(poi);
                }
            }
        }

        public string getWayNameFor(double lat, double lon)
        {
            return nearestWay(lat, lon).name;
        }

        /// <summary>
        /// One level for every 50 roads.
        /// </summary>
        public int getCityLevel()
        {
            return ways.Count / 50;
        }

        /// <summary>
        /// A line of the given number of points, drawn over the city.
        /// </summary>
        public RoadScript GetNewNewPathLine(int size)
        {
            RoadScript line = PrefabsDatabase.instance.Spawn("PathLine").GetComponent<RoadScript>();
            line.transform.SetParent(transform, false);
            line.setRoadSize(size);
            return line;
        }

        /// <summary>
        /// The way with a stretch nearest to the place, measured in world units.
        /// </summary>
        private Way nearestWay(double lat, double lon)
        {
            return ways.Values.OrderBy(way => Enumerable.Range(0, Math.Max(1, way.points.Count - 1)).Min(i => distanceToStretch(lat, lon, way.points[i], way.points[Math.Min(i + 1, way.points.Count - 1)]))).First();
        }

        private double distanceToStretch(double lat, double lon, MapPoint from, MapPoint to)
        {
            double x = (lon - from.lon) * lonFactor, y = (lat - from.lat) * latFactor;
            double dx = (to.lon - from.lon) * lonFactor, dy = (to.lat - from.lat) * latFactor;
            double along = dx == 0 && dy == 0 ? 0 : Math.Max(0, Math.Min(1, (x * dx + y * dy) / (dx * dx + dy * dy)));
            return Math.Pow(x - along * dx, 2) + Math.Pow(y - along * dy, 2);
        }

        private static string Tag(XElement element, string key)
        {
            return (string)element.Elements("tag").FirstOrDefault(tag => (string)tag.Attribute("k") == key)?.Attribute("v");
        }
    }
}
