/*
 * Holds a curve through a list of 2D points, with the first and last as endpoints and the points
 * between as control points. It samples each axis separately with MathUtils.GetBezier.
 */
using System.Collections.Generic;
using Dralavia.Utils;
using UnityEngine;

namespace HarborMaster.Spline
{
    public class Curve
    {
        private List<Vector2>   m_nodes         = new List<Vector2>();
        private List<float>     m_ctrlPointsX   = new List<float>();
        private List<float>     m_ctrlPointsY   = new List<float>();

        public Curve(List<Vector2> aNodes)
        {
            // At least two nodes are needed for the two endpoints; with exactly two, the control
            // lists stay empty.
            CDralaviaDebug.Assert(aNodes.Count > 1);

            // n first nodes form a curve
            for (int i = 0; i < aNodes.Count; i++)
            {
                // store all nodes
                m_nodes.Add(aNodes[i]);

                // only store the inbetween nodes as control points (first and last are end points)
                if (i > 0 && i < aNodes.Count - 1)
                {
                    m_ctrlPointsX.Add(aNodes[i].x);
                    m_ctrlPointsY.Add(aNodes[i].y);
                }
            }
        }

        /// <summary>
        /// Returns the live list. Changing it moves the endpoints that Sample uses, but not the
        /// control points, which were copied out in the constructor.
        /// </summary>
        public List<Vector2> nodes
        {
            get
            {
                return m_nodes;
            }
        }
        
        /// <summary>
        /// x and y are each evaluated from their own control list with the same t, between the
        /// first and last node's coordinates.
        /// </summary>
        public Vector2 Sample(float t)
        {
            Vector2 lPosition = default(Vector2);

            Vector2 firstNode = m_nodes[0];
            lPosition.x = MathUtils.GetBezier(
                firstNode.x,
                m_nodes[m_nodes.Count - 1].x,
                t,
                m_ctrlPointsX
                );

            Vector2 firstNodeY = m_nodes[0];
            lPosition.y = MathUtils.GetBezier(
                firstNodeY.y,
                m_nodes[m_nodes.Count - 1].y,
                t,
                m_ctrlPointsY
                );

            return lPosition;
        }
    }
}
