using UnityEngine;

/// <summary>
/// A line drawn on the map along a path, point by point; lineEnding marks its first point.
/// </summary>
public abstract class RoadScript : MonoBehaviour
{
    public Transform lineEnding;
    public int size;

    public abstract void setRoadSize(int size);

    public abstract void SetLastPosition(Vector3 pos);

    public abstract void SetPosition(int idx, Vector3 pos);
}
