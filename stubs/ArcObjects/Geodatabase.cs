// Stand-in for ArcGIS's ArcObjects geodatabase (ESRI.ArcGIS.Geodatabase): workspaces, feature
// datasets, feature classes, fields and cursors held in memory. Nothing is written to disk. Where
// clauses are the caller's SQL and are evaluated by System.Data.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger,
        esriFieldTypeInteger,
        esriFieldTypeSingle,
        esriFieldTypeDouble,
        esriFieldTypeString,
        esriFieldTypeDate,
        esriFieldTypeOID,
        esriFieldTypeGeometry
    }

    public enum esriFeatureType
    {
        esriFTSimple
    }

    public enum esriWorkspaceType
    {
        esriFileSystemWorkspace,
        esriLocalDatabaseWorkspace,
        esriRemoteDatabaseWorkspace
    }

    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IPropertySet ConnectionProperties { get; }
    }

    public interface IWorkspaceName
    {
    }

    public interface IWorkspaceFactory
    {
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }

    public interface IWorkspaceEdit
    {
        bool IsBeingEdited();
        void StartEditing(bool withUndoRedo);
        void StartEditOperation();
        void StopEditOperation();
        void StopEditing(bool saveEdits);
    }

    public interface IWorkspaceEdit2 : IWorkspaceEdit
    {
        bool IsInEditOperation { get; }
    }

    public interface IDataset
    {
        string Name { get; }
        IWorkspace Workspace { get; }
        void Delete();
    }

    public interface IFeatureDataset : IDataset
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IGeoDataset
    {
        IEnvelope Extent { get; }
        ISpatialReference SpatialReference { get; }
    }

    public interface IFeatureClass
    {
        IFields Fields { get; }
        IFeatureDataset FeatureDataset { get; }
        int FindField(string name);
        IFeatureBuffer CreateFeatureBuffer();
        IFeatureCursor Insert(bool useBuffering);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        int FeatureCount(IQueryFilter filter);
    }

    public interface IFeatureBuffer
    {
        IGeometry Shape { get; set; }
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
    }

    public interface IFeature
    {
        int OID { get; }
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        void Delete();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
        void InsertFeature(IFeatureBuffer buffer);
        void Flush();
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
        int Length { get; }
        int Precision { get; }
        int Scale { get; }
        IGeometryDef GeometryDef { get; }
    }

    public interface IFieldEdit
    {
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public class FieldClass : IField, IFieldEdit
    {
        public string Name { get; private set; }
        public esriFieldType Type { get; private set; }
        public int Length { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public IGeometryDef GeometryDef { get; private set; }

        public string Name_2 { set { Name = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public int Length_2 { set { Length = value; } }
        public int Precision_2 { set { Precision = value; } }
        public int Scale_2 { set { Scale = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    public interface IFieldsEdit
    {
        void AddField(IField field);
    }

    public class FieldsClass : IFields, IFieldsEdit
    {
        private List<IField> m_Fields = new List<IField>();

        public int FieldCount
        {
            get { return m_Fields.Count; }
        }

        public IField get_Field(int index)
        {
            return m_Fields[index];
        }

        /// <summary>
        /// Case is ignored; -1 when there is no such field.
        /// </summary>
        public int FindField(string name)
        {
            return m_Fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddField(IField field)
        {
            m_Fields.Add(field);
        }
    }

    public interface IGeometryDef
    {
        ISpatialReference SpatialReference { get; }
    }

    public interface IGeometryDefEdit
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        int GridCount_2 { set; }
        void set_GridSize(int index, double size);
    }

    public class GeometryDef : IGeometryDef, IGeometryDefEdit
    {
        private esriGeometryType m_GeometryType;

        public ISpatialReference SpatialReference { get; private set; }

        public esriGeometryType GeometryType_2 { set { m_GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }

        /// <summary>
        /// The in-memory store keeps no spatial index, so the grid is not kept either.
        /// </summary>
        public int GridCount_2 { set { } }

        public void set_GridSize(int index, double size)
        {
        }
    }

    /// <summary>
    /// Opens a new, empty in-memory workspace each time.
    /// </summary>
    public class WorkspaceName : IWorkspaceName, IName
    {
        private string m_PathName;
        private esriWorkspaceType m_Type;
        private IPropertySet m_ConnectionProperties;

        public WorkspaceName(string pathName, esriWorkspaceType type, IPropertySet connectionProperties)
        {
            m_PathName = pathName;
            m_Type = type;
            m_ConnectionProperties = connectionProperties;
        }

        public object Open()
        {
            return new Workspace(m_PathName, m_Type, m_ConnectionProperties);
        }
    }

    /// <summary>
    /// Feature classes and datasets by name, case ignored. Editing is plain state: every edit
    /// applies at once.
    /// </summary>
    public class Workspace : IWorkspace, IFeatureWorkspace, IWorkspaceEdit2
    {
        internal IDictionary<string, FeatureClass> m_Classes = new Dictionary<string, FeatureClass>(StringComparer.OrdinalIgnoreCase);
        internal IDictionary<string, FeatureDataset> m_Datasets = new Dictionary<string, FeatureDataset>(StringComparer.OrdinalIgnoreCase);
        private bool m_IsBeingEdited;

        public Workspace(string pathName, esriWorkspaceType type, IPropertySet connectionProperties)
        {
            PathName = pathName;
            Type = type;
            ConnectionProperties = connectionProperties;
        }

        public string PathName { get; private set; }
        public esriWorkspaceType Type { get; private set; }
        public IPropertySet ConnectionProperties { get; private set; }
        public bool IsInEditOperation { get; private set; }

        public IFeatureClass OpenFeatureClass(string name)
        {
            if (!m_Classes.ContainsKey(name))
            {
                throw new COMException("Feature class not found: " + name);
            }
            return m_Classes[name];
        }

        public IFeatureDataset OpenFeatureDataset(string name)
        {
            if (!m_Datasets.ContainsKey(name))
            {
                throw new COMException("Feature dataset not found: " + name);
            }
            return m_Datasets[name];
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            return AddClass(new FeatureClass(this, null, name, fields, shapeFieldName));
        }

        /// <summary>
        /// The spatialReference argument is dropped and the dataset keeps none, whereas ArcObjects
        /// gives the new dataset that spatial reference.
        /// </summary>
        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            if (m_Datasets.ContainsKey(name))
            {
                throw new COMException("Feature dataset already exists: " + name);
            }
            FeatureDataset pDataset = new FeatureDataset(this, name);
            m_Datasets.Add(name, pDataset);
            return pDataset;
        }

        internal FeatureClass AddClass(FeatureClass pClass)
        {
            if (m_Classes.ContainsKey(pClass.Name))
            {
                throw new COMException("Feature class already exists: " + pClass.Name);
            }
            m_Classes.Add(pClass.Name, pClass);
            return pClass;
        }

        public bool IsBeingEdited()
        {
            return m_IsBeingEdited;
        }

        public void StartEditing(bool withUndoRedo)
        {
            m_IsBeingEdited = true;
        }

        public void StartEditOperation()
        {
            IsInEditOperation = true;
        }

        public void StopEditOperation()
        {
            IsInEditOperation = false;
        }

        /// <summary>
        /// saveEdits is ignored: edits made before StopEditing(false) stay, whereas ArcObjects
        /// discards the session's unsaved edits.
        /// </summary>
        public void StopEditing(bool saveEdits)
        {
            m_IsBeingEdited = false;
        }
    }

    public class FeatureDataset : IFeatureDataset
    {
        private Workspace m_Workspace;

        public FeatureDataset(Workspace workspace, string name)
        {
            m_Workspace = workspace;
            Name = name;
        }

        public string Name { get; private set; }

        public IWorkspace Workspace
        {
            get { return m_Workspace; }
        }

        /// <summary>
        /// The class is found by the workspace's OpenFeatureClass too.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            return m_Workspace.AddClass(new FeatureClass(m_Workspace, this, name, fields, shapeFieldName));
        }

        /// <summary>
        /// Only the dataset is dropped; its feature classes stay in the workspace and can still be
        /// opened, whereas deleting a feature dataset in ArcObjects deletes the classes in it.
        /// </summary>
        public void Delete()
        {
            m_Workspace.m_Datasets.Remove(Name);
        }
    }

    /// <summary>
    /// Rows in insertion order. The OID field gives each row's OID and the shape field its shape.
    /// </summary>
    public class FeatureClass : IFeatureClass, IDataset, IGeoDataset
    {
        private Workspace m_Workspace;
        internal List<Feature> m_Rows = new List<Feature>();
        internal int m_OIDIndex;
        internal int m_ShapeIndex;
        private int m_NextOID = 1;

        public FeatureClass(Workspace workspace, IFeatureDataset dataset, string name, IFields fields, string shapeFieldName)
        {
            m_Workspace = workspace;
            FeatureDataset = dataset;
            Name = name;
            Fields = fields;
            m_ShapeIndex = fields.FindField(shapeFieldName);
            m_OIDIndex = -1;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeOID)
                {
                    m_OIDIndex = i;
                }
            }
        }

        public string Name { get; private set; }
        public IFields Fields { get; private set; }
        public IFeatureDataset FeatureDataset { get; private set; }

        public IWorkspace Workspace
        {
            get { return m_Workspace; }
        }

        public int FindField(string name)
        {
            return Fields.FindField(name);
        }

        public IFeatureBuffer CreateFeatureBuffer()
        {
            return new Feature(this);
        }

        /// <summary>
        /// useBuffering is ignored, and rows always wait in the cursor until Flush. ArcObjects
        /// writes unbuffered inserts at once and flushes a buffered cursor when it is released, so
        /// rows inserted here without a Flush never reach the class.
        /// </summary>
        public IFeatureCursor Insert(bool useBuffering)
        {
            return new FeatureCursor(this, null);
        }

        /// <summary>
        /// recycling is ignored: each NextFeature returns the stored row itself, not a reused
        /// object as ArcObjects gives with recycling true.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling)
        {
            return new FeatureCursor(this, Select(filter));
        }

        public int FeatureCount(IQueryFilter filter)
        {
            return Select(filter).Count;
        }

        public void Delete()
        {
            m_Workspace.m_Classes.Remove(Name);
        }

        public ISpatialReference SpatialReference
        {
            get { return m_ShapeIndex == -1 ? null : Fields.get_Field(m_ShapeIndex).GeometryDef.SpatialReference; }
        }

        /// <summary>
        /// Spans every vertex of every shape; NaN when there is none.
        /// </summary>
        public IEnvelope Extent
        {
            get
            {
                List<IPoint> pVertices = m_Rows.Where(f => f.Shape != null).SelectMany(f => ((GeometryBase)f.Shape).Vertices).ToList();
                EnvelopeClass pEnvelope = new EnvelopeClass { XMin = double.NaN, YMin = double.NaN, XMax = double.NaN, YMax = double.NaN };
                if (pVertices.Count > 0)
                {
                    pEnvelope.XMin = pVertices.Min(p => p.X);
                    pEnvelope.YMin = pVertices.Min(p => p.Y);
                    pEnvelope.XMax = pVertices.Max(p => p.X);
                    pEnvelope.YMax = pVertices.Max(p => p.Y);
                }
                return pEnvelope;
            }
        }

        internal void Add(Feature pFeature)
        {
            pFeature.OID = m_NextOID++;
            m_Rows.Add(pFeature);
        }

        /// <summary>
        /// The rows that the filter's where clause matches; every row when it has none. The clause
        /// is evaluated by DataTable.Select over the rows' field values.
        /// </summary>
        private List<Feature> Select(IQueryFilter filter)
        {
            if (filter == null || string.IsNullOrEmpty(filter.WhereClause) || filter.WhereClause.Trim().Length == 0)
            {
                return new List<Feature>(m_Rows);
            }
            DataTable pTable = new DataTable();
            IList<int> pColumns = new List<int>();
            for (int i = 0; i < Fields.FieldCount; i++)
            {
                IField pField = Fields.get_Field(i);
                if (i != m_ShapeIndex)
                {
                    pTable.Columns.Add(pField.Name, ColumnType(pField.Type));
                    pColumns.Add(i);
                }
            }
            IDictionary<DataRow, Feature> pRowFeatures = new Dictionary<DataRow, Feature>();
            foreach (Feature pFeature in m_Rows)
            {
                pRowFeatures.Add(pTable.Rows.Add(pColumns.Select(i => pFeature.get_Value(i)).ToArray()), pFeature);
            }
            return pTable.Select(filter.WhereClause).Select(r => pRowFeatures[r]).ToList();
        }

        private static Type ColumnType(esriFieldType type)
        {
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID:
                    return typeof(int);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                    return typeof(double);
                case esriFieldType.esriFieldTypeDate:
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }
    }

    /// <summary>
    /// A row of a feature class, or a feature buffer before it is inserted. Annotation elements
    /// are kept beside the values, as an annotation class keeps them.
    /// </summary>
    public class Feature : IFeature, IFeatureBuffer, IAnnotationFeature
    {
        private FeatureClass m_Class;
        private object[] m_Values;
        internal bool m_Deleted;

        public Feature(FeatureClass featureClass)
        {
            m_Class = featureClass;
            m_Values = new object[featureClass.Fields.FieldCount];
            OID = -1;
        }

        public int OID { get; internal set; }
        public IElement Annotation { get; set; }

        public IFields Fields
        {
            get { return m_Class.Fields; }
        }

        public IGeometry Shape
        {
            get { return m_Class.m_ShapeIndex == -1 ? null : (IGeometry)m_Values[m_Class.m_ShapeIndex]; }
            set { m_Values[m_Class.m_ShapeIndex] = value; }
        }

        public IGeometry ShapeCopy
        {
            get { return Shape == null ? null : ((GeometryBase)Shape).Copy(); }
        }

        /// <summary>
        /// An unset value is DBNull; an index out of range, -1 among them, throws.
        /// </summary>
        public object get_Value(int index)
        {
            if (index == m_Class.m_OIDIndex)
            {
                return OID;
            }
            return m_Values[index] ?? DBNull.Value;
        }

        /// <summary>
        /// The value goes straight into the stored row, so a change to a searched feature takes
        /// effect at once; ArcObjects writes a feature's changes only when Store is called, which
        /// this stub has no counterpart for.
        /// </summary>
        public void set_Value(int index, object value)
        {
            m_Values[index] = value;
        }

        public void Delete()
        {
            m_Deleted = true;
            m_Class.m_Rows.Remove(this);
        }

        /// <summary>
        /// A new row with a copy of this buffer's values, shape and annotation.
        /// </summary>
        internal Feature CopyRow()
        {
            Feature pRow = new Feature(m_Class);
            pRow.m_Values = (object[])m_Values.Clone();
            if (Shape != null)
            {
                pRow.Shape = ShapeCopy;
            }
            pRow.Annotation = Annotation;
            return pRow;
        }
    }

    /// <summary>
    /// A search cursor over the rows matched when it was opened, or an insert cursor that queues
    /// rows until Flush.
    /// </summary>
    public class FeatureCursor : IFeatureCursor
    {
        private FeatureClass m_Class;
        private IList<Feature> m_Rows;
        private int m_Next;
        private IList<Feature> m_Queued = new List<Feature>();

        public FeatureCursor(FeatureClass featureClass, IList<Feature> rows)
        {
            m_Class = featureClass;
            m_Rows = rows;
        }

        /// <summary>
        /// Rows deleted since the search began are passed over.
        /// </summary>
        public IFeature NextFeature()
        {
            while (m_Next < m_Rows.Count)
            {
                Feature pFeature = m_Rows[m_Next++];
                if (!pFeature.m_Deleted)
                {
                    return pFeature;
                }
            }
            return null;
        }

        /// <summary>
        /// This returns nothing, whereas the ArcObjects InsertFeature returns the new row's OID.
        /// </summary>
        public void InsertFeature(IFeatureBuffer buffer)
        {
            m_Queued.Add(((Feature)buffer).CopyRow());
        }

        public void Flush()
        {
            foreach (Feature pFeature in m_Queued)
            {
                m_Class.Add(pFeature);
            }
            m_Queued.Clear();
        }
    }
}
