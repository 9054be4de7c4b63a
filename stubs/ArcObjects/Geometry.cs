// Stand-in for ArcGIS's ArcObjects geometry (ESRI.ArcGIS.Geometry): points, polylines, rings and
// polygons held in memory. Ring nesting, interior points and distances to a boundary are handed
// on to NetTopologySuite.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryPoint,
        esriGeometryPolyline,
        esriGeometryPolygon
    }

    public enum esriGeometryHitPartType
    {
        esriGeometryPartBoundary
    }

    public interface IGeometry
    {
        bool IsEmpty { get; }
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        void PutCoords(double x, double y);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int index);
        void AddPoint(IPoint inPoint, ref object before, ref object after);
    }

    public interface IPolyline : IGeometry
    {
    }

    public interface IRing : IGeometry
    {
        /// <summary>
        /// True for a clockwise ring.
        /// </summary>
        bool IsExterior { get; }
        void Close();
        void ReverseOrientation();
    }

    public interface IPolygon : IGeometry
    {
    }

    public interface IPolygon4 : IPolygon
    {
        IGeometryBag ExteriorRingBag { get; }
        IGeometryBag get_InteriorRingBag(IRing exteriorRing);
        void SimplifyEx(bool flag1, bool flag2, bool flag3);
    }

    public interface IGeometryCollection
    {
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    public interface IGeometryBag
    {
    }

    public interface IEnumGeometry
    {
        void Reset();
        IGeometry Next();
    }

    public interface IArea
    {
        IPoint LabelPoint { get; }
    }

    public interface IHitTest
    {
        bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide);
    }

    public interface IEnvelope
    {
        double XMin { get; }
        double YMin { get; }
        double XMax { get; }
        double YMax { get; }
    }

    public abstract class GeometryBase : IGeometry
    {
        public ISpatialReference SpatialReference { get; set; }
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// A deep copy, as IFeature.ShapeCopy gives.
        /// </summary>
        internal abstract GeometryBase Copy();

        /// <summary>
        /// Every vertex, for the extent of a feature class.
        /// </summary>
        internal abstract IEnumerable<IPoint> Vertices { get; }
    }

    public class PointClass : GeometryBase, IPoint
    {
        private double m_X = double.NaN;
        private double m_Y = double.NaN;

        public double X
        {
            get { return m_X; }
            set { m_X = value; }
        }

        public double Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }

        public void PutCoords(double x, double y)
        {
            m_X = x;
            m_Y = y;
        }

        public override bool IsEmpty
        {
            get { return double.IsNaN(m_X) || double.IsNaN(m_Y); }
        }

        internal override GeometryBase Copy()
        {
            PointClass pPoint = new PointClass();
            pPoint.PutCoords(m_X, m_Y);
            pPoint.SpatialReference = SpatialReference;
            return pPoint;
        }

        internal override IEnumerable<IPoint> Vertices
        {
            get { return IsEmpty ? new IPoint[0] : new IPoint[] { this }; }
        }
    }

    /// <summary>
    /// A run of vertices: the body of a polyline or a ring.
    /// </summary>
    public abstract class PathBase : GeometryBase, IPointCollection
    {
        protected List<IPoint> m_Points = new List<IPoint>();

        public int PointCount
        {
            get { return m_Points.Count; }
        }

        public IPoint get_Point(int index)
        {
            return (IPoint)((PointClass)m_Points[index]).Copy();
        }

        /// <summary>
        /// Appends a copy of the point; before and after are always Type.Missing in this code.
        /// </summary>
        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            IPoint pPoint = new PointClass();
            pPoint.PutCoords(inPoint.X, inPoint.Y);
            m_Points.Add(pPoint);
        }

        public override bool IsEmpty
        {
            get { return m_Points.Count == 0; }
        }

        internal override IEnumerable<IPoint> Vertices
        {
            get { return m_Points; }
        }

        protected T CopyTo<T>(T pPath) where T : PathBase
        {
            object opt = System.Type.Missing;
            foreach (IPoint pPoint in m_Points)
            {
                pPath.AddPoint(pPoint, ref opt, ref opt);
            }
            pPath.SpatialReference = SpatialReference;
            return pPath;
        }

        /// <summary>
        /// The vertices with the first repeated at the end when the path is not closed.
        /// </summary>
        internal Coordinate[] ClosedCoordinates()
        {
            List<Coordinate> pCoords = m_Points.ConvertAll(p => new Coordinate(p.X, p.Y));
            if (pCoords.Count > 0 && !pCoords[0].Equals2D(pCoords[pCoords.Count - 1]))
            {
                pCoords.Add(pCoords[0].Copy());
            }
            return pCoords.ToArray();
        }
    }

    public class PolylineClass : PathBase, IPolyline
    {
        internal override GeometryBase Copy()
        {
            return CopyTo(new PolylineClass());
        }
    }

    public class RingClass : PathBase, IRing
    {
        public bool IsExterior
        {
            // NetTopologySuite's signed ring area is positive for a clockwise ring.
            get { return Area.OfRingSigned(ClosedCoordinates()) > 0; }
        }

        public void Close()
        {
            if (m_Points.Count > 0)
            {
                IPoint pFirst = m_Points[0];
                IPoint pLast = m_Points[m_Points.Count - 1];
                if (pFirst.X != pLast.X || pFirst.Y != pLast.Y)
                {
                    m_Points.Add((IPoint)((PointClass)pFirst).Copy());
                }
            }
        }

        public void ReverseOrientation()
        {
            m_Points.Reverse();
        }

        internal override GeometryBase Copy()
        {
            return CopyTo(new RingClass());
        }

        internal Polygon ToArea()
        {
            return PolygonClass.m_Factory.CreatePolygon(ClosedCoordinates());
        }
    }

    /// <summary>
    /// Rings in the order added. Clockwise rings are exterior, counter-clockwise ones interior.
    /// </summary>
    public class PolygonClass : GeometryBase, IPolygon4, IGeometryCollection, IArea, IHitTest
    {
        internal static GeometryFactory m_Factory = new GeometryFactory();
        private List<RingClass> m_Rings = new List<RingClass>();

        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            m_Rings.Add((RingClass)inGeometry);
        }

        public override bool IsEmpty
        {
            get { return m_Rings.All(r => r.IsEmpty); }
        }

        public IGeometryBag ExteriorRingBag
        {
            get { return new GeometryBagClass(m_Rings.Where(r => r.IsExterior)); }
        }

        public IGeometryBag get_InteriorRingBag(IRing exteriorRing)
        {
            return new GeometryBagClass(InteriorRings((RingClass)exteriorRing));
        }

        /// <summary>
        /// The counter-clockwise rings that lie inside the given ring.
        /// </summary>
        private IEnumerable<RingClass> InteriorRings(RingClass pExterior)
        {
            Polygon pOuter = pExterior.ToArea();
            return m_Rings.Where(r => !r.IsExterior && pOuter.Contains(r.ToArea())).ToList();
        }

        /// <summary>
        /// Only the ring orientation is mended: a ring that lies inside an even number of the
        /// other rings is made clockwise, the others counter-clockwise. The flags are not used.
        /// </summary>
        public void SimplifyEx(bool flag1, bool flag2, bool flag3)
        {
            List<Polygon> pAreas = m_Rings.ConvertAll(r => r.ToArea());
            for (int i = 0; i < m_Rings.Count; i++)
            {
                int nDepth = pAreas.Where((a, j) => j != i && a.Contains(pAreas[i])).Count();
                if (m_Rings[i].IsExterior != (nDepth % 2 == 0))
                {
                    m_Rings[i].ReverseOrientation();
                }
            }
        }

        /// <summary>
        /// A point inside the polygon: each exterior ring with the holes inside it.
        /// </summary>
        public IPoint LabelPoint
        {
            get
            {
                List<Polygon> pParts = new List<Polygon>();
                foreach (RingClass pExterior in m_Rings.Where(r => r.IsExterior))
                {
                    LinearRing[] pHoles = InteriorRings(pExterior).Select(r => m_Factory.CreateLinearRing(r.ClosedCoordinates())).ToArray();
                    pParts.Add(m_Factory.CreatePolygon(m_Factory.CreateLinearRing(pExterior.ClosedCoordinates()), pHoles));
                }
                NetTopologySuite.Geometries.Point pInterior = m_Factory.CreateMultiPolygon(pParts.ToArray()).InteriorPoint;
                IPoint pLabel = new PointClass();
                pLabel.PutCoords(pInterior.X, pInterior.Y);
                return pLabel;
            }
        }

        /// <summary>
        /// Finds the ring boundary nearest to the query point. On a hit within the search radius
        /// it gives the distance, the ring's index, the segment's index and the nearest point;
        /// on a miss the ref values are left as they are.
        /// </summary>
        public bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide)
        {
            Coordinate pQuery = new Coordinate(queryPoint.X, queryPoint.Y);
            double dMin = double.MaxValue;
            int nPart = -1;
            int nSegment = -1;
            LineSegment pNearest = null;
            for (int i = 0; i < m_Rings.Count; i++)
            {
                Coordinate[] pCoords = m_Rings[i].ClosedCoordinates();
                for (int j = 0; j + 1 < pCoords.Length; j++)
                {
                    LineSegment pSegment = new LineSegment(pCoords[j], pCoords[j + 1]);
                    double dDistance = pSegment.Distance(pQuery);
                    if (dDistance < dMin)
                    {
                        dMin = dDistance;
                        nPart = i;
                        nSegment = j;
                        pNearest = pSegment;
                    }
                }
            }
            if (nPart == -1 || dMin > searchRadius)
            {
                return false;
            }
            Coordinate pHit = pNearest.ClosestPoint(pQuery);
            hitPoint.PutCoords(pHit.X, pHit.Y);
            hitDistance = dMin;
            hitPartIndex = nPart;
            hitSegmentIndex = nSegment;
            return true;
        }

        internal override GeometryBase Copy()
        {
            PolygonClass pPolygon = new PolygonClass();
            pPolygon.m_Rings = m_Rings.ConvertAll(r => (RingClass)r.Copy());
            pPolygon.SpatialReference = SpatialReference;
            return pPolygon;
        }

        internal override IEnumerable<IPoint> Vertices
        {
            get { return m_Rings.SelectMany(r => r.Vertices); }
        }
    }

    /// <summary>
    /// A bag of geometries that is enumerated in the order given.
    /// </summary>
    public class GeometryBagClass : IGeometryBag, IEnumGeometry
    {
        private List<IGeometry> m_Geometries;
        private int m_Next;

        public GeometryBagClass(IEnumerable<IGeometry> geometries)
        {
            m_Geometries = geometries.ToList();
        }

        public void Reset()
        {
            m_Next = 0;
        }

        public IGeometry Next()
        {
            return m_Next < m_Geometries.Count ? m_Geometries[m_Next++] : null;
        }
    }

    public class EnvelopeClass : IEnvelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
    }
}
