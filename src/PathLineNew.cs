using System;
using Vectrosity;
using UnityEngine;
using System.Linq;
/// <summary>
/// This script draws a straight path line with Vectrosity.
/// </summary>
public class PathLineNew : RoadScript
{
    public VectorObject2D newline; //line object that we will use to draw the path
    void Start()
    {
    }
    
    /// <summary>
    /// Pads with zero vectors or trims to size, e.g. 5 points and size 3 removes 2. A negative size
    /// is stored but leaves the points unchanged.
    /// </summary>
    public override void setRoadSize(int size)
    {
        this.size = size;
        if (newline.vectorLine.points2.Count < size)
        {
            for (int i = newline.vectorLine.points2.Count; i < size; i++)
            {
                newline.vectorLine.points2.Add(new Vector2());
            }
        }
        else if(newline.vectorLine.points2.Count > size && size > -1)
        {
            newline.vectorLine.points2.RemoveRange(size, newline.vectorLine.points2.Count - size);
        }
        newline.vectorLine.Draw();
    }

    //Function to update the position of the last point of the line
    public override void SetLastPosition(Vector3 pos)
    {
        // With size 0 this passes -1, which SetPosition skips.
        SetPosition(size - 1, pos);
    }

    public override void SetPosition(int idx, Vector3 pos)
    {
        // Point 0 also moves lineEnding.
        if (idx == 0)
        {
            lineEnding.position = pos;
        }
        if(idx > -1)
        {
            // Only x and y are kept; z is dropped.
            newline.vectorLine.points2[idx] = new Vector2(pos.x, pos.y);
        }
        
        newline.vectorLine.Draw();
    }
}
