/*
 * Collects polygon vertices together with one RepresentingPoint per polygon, and offers a comparer
 * that orders polygons along an axis by that point.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class PolygonPointList
    {
        public IList<SKPoint> Points { get; }

        public SKPoint RepresentingPoint { get; set; }

        public PolygonPointList()
        {
            Points = new List<SKPoint>();
        }

        public void Add(SKPoint p)
        {
            Points.Add(p);
        }

        public class PolygonPointListSorter : IComparer<PolygonPointList>
        {
            public SKPoint m_axisIn;
            public SKPoint m_axisOut;

            public PolygonPointListSorter(SKPoint axisIn, SKPoint axisOut)
            {
                m_axisIn = axisIn;
                m_axisOut = axisOut;
            }

            /// <summary>
            /// Projects each RepresentingPoint onto the axis running from m_axisOut toward m_axisIn
            /// by dot product, then compares second against first, so larger projections (points
            /// further toward m_axisIn) sort first. Example: axis out (0,0) and in (10,0), with
            /// points at x 2 and 8, give 20 and 80, so the x=8 polygon comes first. If second is
            /// null, the result is 0.
            /// </summary>
            public int Compare(PolygonPointList first, PolygonPointList second)
            {
                float axisVectorX = m_axisIn.X - m_axisOut.X;
                float axisVectorY = m_axisIn.Y - m_axisOut.Y;

                // first
                float? stationVectorX = first?.RepresentingPoint.X - m_axisOut.X;
                float? stationVectorY = first?.RepresentingPoint.Y - m_axisOut.Y;

                float? dotProduct1 = axisVectorX * stationVectorX + axisVectorY * stationVectorY;

                // second
                float? stationVectorX2 = second?.RepresentingPoint.X - m_axisOut.X;
                float? stationVectorY2 = second?.RepresentingPoint.Y - m_axisOut.Y;

                float? dotProduct2 = axisVectorX * stationVectorX2 + axisVectorY * stationVectorY2;

                return dotProduct2?.CompareTo(dotProduct1) ?? 0;
            }
        }
    }
}
