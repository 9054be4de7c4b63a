/*
 * Holds records read from a VCT file, namely layer and field definitions, points, lines, polygons
 * and annotations, and turns some of them into ArcObjects objects. ToESRIField builds an IField,
 * ToESRIPoint an IPoint and ToESRIPolyline a polyline from its points. An unread coordinate is
 * NaN, and a point holding one is dropped rather than built. Polygons keep only line identifiers
 * and a label point, so their shapes must be assembled from the lines they name.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace UpdateVCT
{
    /// <summary>
    /// 图层定义，读自VCT要素代码段
    /// </summary>
    public class ClsLayerBase
    {
        public string m_LayerName;
        public string m_AttriName;
        public string m_FeatureCode;
        /// <summary>
        /// Held upper-cased: POINT, LINE, POLYGON or ANNOTATION, as ReadTableAttribute and
        /// CreateShapeField match it.
        /// </summary>
        public string m_GeomType;
        public IFeatureClass m_FeatureClass;

        public ClsLayerBase(string layerName, string attriTable, string featureCode, string geomType)
        {
            m_LayerName = layerName;
            m_AttriName = attriTable;
            m_FeatureCode = featureCode;
            // ToUpper throws on a null geomType.
            m_GeomType = geomType.ToUpper();
        }
    }

    /// <summary>
    /// 字段定义，读自VCT表结构段
    /// </summary>
    public class MyField
    {
        public string FieldName;
        public esriFieldType FieldType;
        /// <summary>
        /// -1 when the width was not given.
        /// </summary>
        public int FieldLength;
        /// <summary>
        /// A negative value leaves Scale unset in ToESRIField; zero is still written as a scale of
        /// 0.
        /// </summary>
        private int m_Decimals;

        public MyField(string name, int width, int decimals, esriFieldType type)
        {
            FieldName = name;
            FieldLength = width;
            m_Decimals = decimals;
            FieldType = type;
        }

        /// <summary>
        /// The width of text, and the width and decimals of doubles, are set when given.
        /// </summary>
        public IField ToESRIField()
        {
            IField pField = new FieldClass();
            IFieldEdit pFieldEdit = (IFieldEdit)pField;
            pFieldEdit.Name_2 = FieldName;
            pFieldEdit.Type_2 = FieldType;
            // Only strings and doubles get sizes: an integer or date field keeps the FieldClass
            // defaults whatever width was read, and a string with width 0 or -1 keeps the default
            // length.
            if (FieldType == esriFieldType.esriFieldTypeString && FieldLength > 0)
            {
                pFieldEdit.Length_2 = FieldLength;
            }
            else if (FieldType == esriFieldType.esriFieldTypeDouble)
            {
                if (FieldLength > 0)
                {
                    // The VCT width becomes the precision and the decimals the scale; for example,
                    // width 15 and decimals 2 give Precision 15 and Scale 2.
                    pFieldEdit.Precision_2 = FieldLength;
                }
                if (m_Decimals >= 0)
                {
                    pFieldEdit.Scale_2 = m_Decimals;
                }
            }
            return pField;
        }
    }

    /// <summary>
    /// VCT中的坐标点：VCTWriter的SystemPoint，可转为ESRI点
    /// </summary>
    public class SimplePoint : VCTWriter.SystemPoint
    {
        public SimplePoint(double x, double y) : base(x, y)
        {
        }

        /// <summary>
        /// Null when a coordinate could not be read (NaN).
        /// </summary>
        public IPoint ToESRIPoint()
        {
            if (double.IsNaN(X) || double.IsNaN(Y))
            {
                return null;
            }
            IPoint pPoint = new PointClass();
            pPoint.PutCoords(X, Y);
            return pPoint;
        }
    }

    /// <summary>
    /// Adds nothing to SimplePoint, but MyLine.Add takes only this type, while PointList itself
    /// accepts any SimplePoint.
    /// </summary>
    public class MyPoint : SimplePoint
    {
        public MyPoint(double x, double y) : base(x, y)
        {
        }
    }

    /// <summary>
    /// 注记点：坐标和旋转角
    /// </summary>
    public class AnnoPoint : SimplePoint
    {
        public double Angle;

        public AnnoPoint(double x, double y, double angle) : base(x, y)
        {
            Angle = angle;
        }
    }

    /// <summary>
    /// VCT线要素：要素代码和点串
    /// </summary>
    public class MyLine
    {
        public string YSDM = string.Empty;
        public IList<SimplePoint> PointList = new List<SimplePoint>();

        public void Add(MyPoint point)
        {
            PointList.Add(point);
        }

        /// <summary>
        /// Null when no vertex can be made.
        /// </summary>
        public IPolyline ToESRIPolyline()
        {
            // Type.Missing fills AddPoint's optional before and after arguments, so each point is
            // appended at the end.
            object opt = System.Type.Missing;
            IPolyline pPolyline = new PolylineClass();
            IPointCollection pPointCol = pPolyline as IPointCollection;
            IPoint pPoint = null;
            // Unreadable points are skipped, not kept as gaps: points A, (NaN, 2), B give a
            // two-vertex line from A to B.
            foreach (SimplePoint vPoint in PointList)
            {
                pPoint = vPoint.ToESRIPoint();
                if (pPoint != null)
                {
                    pPointCol.AddPoint(pPoint, ref opt, ref opt);
                }
            }
            // Only zero vertices give null; a single usable point still yields a one-vertex
            // polyline.
            return pPointCol.PointCount > 0 ? pPolyline : null;
        }
    }

    /// <summary>
    /// VCT面要素：组成面的线标识码（0分隔各环，负值表示反向）和标识点
    /// </summary>
    public class MyPolygon
    {
        public IList<int> BsmList;
        public MyPoint Label;

        public MyPolygon(IList<int> lineIds, MyPoint label)
        {
            // The list is stored, not copied, so later changes to it by the caller show here.
            BsmList = lineIds;
            Label = label;
        }
    }

    /// <summary>
    /// VCT注记要素
    /// </summary>
    public class MyAnno
    {
        public string Text;
        public string Font;
        public string Align;
        public double Size;
        /// <summary>
        /// This angle and Point.Angle are separate values; nothing here keeps them equal.
        /// </summary>
        public double Angle;
        public string Flag;
        public AnnoPoint Point;

        public MyAnno(string text, string font, string align, double size, double angle, string flag, AnnoPoint point)
        {
            Text = text;
            Font = font;
            Align = align;
            Size = size;
            Angle = angle;
            Flag = flag;
            Point = point;
        }
    }
}
