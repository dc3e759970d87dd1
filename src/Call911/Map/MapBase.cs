using UnityEngine;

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
    /// The point of a kind nearest to a place (longitude in x, latitude in y); a spawn point is
    /// where the map's roads leave it.
    /// </summary>
    public class NearestPoint
    {
        public double lat;
        public double lon;

        public NearestPoint(Vector2 place, string kind)
        {
            // pending #8
            lat = place.y;
            lon = place.x;
        }
    }
}
