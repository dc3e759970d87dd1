// Stand-in for the Vectrosity line-drawing plug-in (Vectrosity): a line keeps its points and
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorObject2D : MonoBehaviour
    {
        public VectorLine vectorLine = new VectorLine();
    }

    public class VectorLine
    {
        public List<Vector2> points2 = new List<Vector2>();

        /// <summary>
        /// Nothing is rendered.
        /// </summary>
        public void Draw()
        {
        }
    }
}
