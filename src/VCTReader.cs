/*
 * Imports a VCT exchange text file into an ArcGIS feature workspace. ExecuteImport reads one
 * shared StreamReader forward through fixed sections in order: header, feature codes, table
 * structures, points, lines, polygons and annotations. Geometry goes into dictionaries keyed by
 * each record's identifier, while coordinate zone prefixes and polygon-to-line code mismatches are
 * tallied along the way. From those tallies and the header it builds a spatial reference and
 * optionally opens or creates a feature dataset. It then reads the attribute section, where each
 * table creates or reopens a feature class and its rows are joined by identifier to the stored
 * geometry and inserted. ClearResource drops the reader and dictionaries, while the zone counts
 * and topology tallies survive for RecError's final report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF;


namespace UpdateVCT
{
    /// <summary>
    /// Holds the parse state for one import. Each section reader starts where the previous one left
    /// the stream. DicDH, Errors and the topology tallies are never reset, so a second
    /// ExecuteImport on the same instance adds to them.
    /// </summary>
    public class VCTReader
    {
        /// <summary>
        /// Splits header lines into key and value. A value that holds another colon splits into
        /// more than two parts and draws a format warning.
        /// </summary>
        private const char m_HeadDelimiter = ':';
        /// <summary>
        /// Insert cursors are flushed after every 5000 inserted features, and once more at the end
        /// of each table.
        /// </summary>
        private const int m_FlushCount = 5000;

        /// <summary>
        /// Receives every message already prefixed by LogMsg with its type and "||".
        /// </summary>
        public delegate void LogMessageHandler(string msg);

        public event LogMessageHandler eventLogMsg;

        /// <summary>
        /// Target workspace from the constructor. Init fails when it is null, and StartEditing and
        /// StopEditing edit it.
        /// </summary>
        private IFeatureWorkspace m_FeatWork;
        /// <summary>
        /// Built by ExecuteImport after all geometry sections have been read. Used for the feature
        /// dataset, every Shape field and every constructed polygon; it is null until then.
        /// </summary>
        private ISpatialReference m_SpatialRef;
        /// <summary>
        /// Opened in Init and shared by every section reader, so the order of calls decides which
        /// section each one sees.
        /// </summary>
        private StreamReader m_StreamReader;
        private string m_VctPath = string.Empty;
        /// <summary>
        /// Central meridian from the header, truncated to an integer. It stays -1 when the header
        /// has none, and any value missing from ExportSpatialReference's tables gives an unknown
        /// coordinate system.
        /// </summary>
        private int m_Meridinan = -1;
        /// <summary>
        /// Separator for every section after the header. The header's SEPARATOR key replaces it
        /// with the first character of its value.
        /// </summary>
        private char m_Delimiter = ',';
        /// <summary>
        /// Whether x coordinates carry a zone prefix, decided once from the line section. Example:
        /// 39512345.6 has 8 digits before the point, so true; 512345.6 has 6, so false. Other
        /// lengths keep the default true.
        /// </summary>
        private bool m_bHasZoneNum = true;
        private double m_MaxX = double.MinValue;
        private double m_MinX = double.MinValue;
        private double m_MinY = double.MinValue;
        private double m_MaxY = double.MinValue;
        /// <summary>
        /// Set from the header UNIT key. Decimal degrees make ExportSpatialReference return a
        /// geographic system instead of a projected one.
        /// </summary>
        private esriUnits m_Unit = esriUnits.esriMeters;
        /// <summary>
        /// Header scale. In ExportSpatialReference, 50000 selects the 6-degree zone table and any
        /// other value the 3-degree table.
        /// </summary>
        private double m_Scale = 10000;

        /// <summary>
        /// Optional renaming from layer name to target feature class name, applied in
        /// CreateFeatureClass.
        /// </summary>
        private NameMap m_NameMap;
        /// <summary>
        /// When non-empty, the dataset of this name is opened or created and new feature classes go
        /// inside it. When empty, they are created directly in the workspace.
        /// </summary>
        public string FeatureDataset = string.Empty;
        /// <summary>
        /// Decides what happens when the target feature class already exists. True deletes its
        /// features and appends into it; false skips that whole table.
        /// </summary>
        public bool DelExist ;
        private IFeatureDataset m_FeatDataset;
        /// <summary>
        /// When set, each table's inserts run inside a workspace edit operation, and deletions of
        /// existing features are wrapped the same way.
        /// </summary>
        public bool InEditingSession;
        /// <summary>
        /// Filled by RecError with the zone mismatch messages.
        /// </summary>
        public List<ErrorObj> Errors = new List<ErrorObj>();//数据入库之前发现的数据错误
        /// <summary>
        /// Counts of recorded x coordinates per zone key. The key is the first two digits of an
        /// 8-digit integer part, or the empty string for any other length. RecDH fills it while
        /// geometry is read.
        /// </summary>
        public Dictionary<string, long> DicDH = new Dictionary<string, long>();//保留带号，方便比较后给出提示
        /// <summary>
        /// 是否简化融合后的图斑
        /// </summary>
        public bool Simplify;

        /// <summary>
        /// Standard layer definitions loaded by Init from dbstructure.xml. The feature-code reader
        /// uses them to turn a layer name into its standard name.
        /// </summary>
        private valralia.XMLConfig.StdLyr.LayerStruct LayerStructGX;
        /// <summary>
        /// Keyed by standard layer name from the feature-code section. The attribute section looks
        /// layers up here by its upper-cased table name.
        /// </summary>
        private IDictionary<string, ClsLayerBase> m_DicLayers;//图层名和图层定义信息
        /// <summary>
        /// Keyed by table name as written in the table-structure section. The list order is the
        /// order of values in each attribute row.
        /// </summary>
        private IDictionary<string, IList<MyField>> m_DicLayerFields;//属性表（要素类）和对应的字段定义
        /// <summary>
        /// Geometry dictionaries are keyed by record identifier. A repeated identifier keeps the
        /// first record read.
        /// </summary>
        private IDictionary<int, MyPoint> m_DicPoints;//点要素信息
        private IDictionary<int, MyLine> m_DicLines;//线要素信息
        private IDictionary<int, MyPolygon> m_DicPolygons;//面要素信息
        private IDictionary<int, MyAnno> m_DicAnnos;//注记要素信息
        /// <summary>
        /// Set once the line reader has inspected a coordinate, so zone detection runs only once.
        /// </summary>
        private bool m_flagKnownZoneNum = false;//已知道带号
        /// <summary>
        /// Set by ExportSpatialReference whenever the meridian matches one of its cases, and
        /// compared by RecError with the zone key found in the data. It stays 0 if no case ever
        /// matched.
        /// </summary>
        private int m_ZoneNum;//得到vct的带号

        /// <summary>
        /// Per polygon class label, the number of polygons found with at least one boundary line of
        /// the wrong code.
        /// </summary>
        private Dictionary<string, long> DicTopo1Err = new Dictionary<string, long>();//标识码中出现#的记录
        /// <summary>
        /// Per polygon class label, up to MaxTopoErrBSMCount polygon identifiers to list in the
        /// report.
        /// </summary>
        private Dictionary<string, List<int>> DicTopo1BSM = new Dictionary<string, List<int>>();
        private int MaxTopoErrBSMCount = 10;

        /// <summary>
        /// Scratch text reused by RecDH.
        /// </summary>
        private string strN = "";
        /// <summary>
        /// Only stores the path and workspace. The file is opened later in Init.
        /// </summary>
        public VCTReader(string vctfile, IFeatureWorkspace pFWS)
        {
            m_VctPath = vctfile;
            m_FeatWork = pFWS;
        }

        /// <summary>
        /// 导入VCT
        /// </summary>
        /// <returns></returns>
        public bool ExecuteImport()
        {
            // Returns false as soon as any step fails, and every failure after Init also releases
            // the reader and dictionaries. The section readers must run in this order because each
            // scans forward from where the previous one stopped. The polygon reader also needs the
            // lines already loaded for its topology check.
            if (!Init())
            {
                return false;
            }
            DateTime pStart = DateTime.Now;
            // Sent only through eventLogMsg, so nothing appears without a subscriber.
            LogMsg("正在读取VCT文件",enumReportType.rtInform);

            if (!ReadVCTHead())
            {
                ClearResource();
                return false;
            }
           
            if (!ReadVCTFeatureCode())
            {
                ClearResource();
                return false;
            }
           
            if (!ReadVCTTableStruct())
            {
                ClearResource();
                return false;
            }
           
            if (!ReadVCTPoint())
            {
                ClearResource();
                return false;
            }
            if (!ReadVCTLine())
            {
                ClearResource();
                return false;
            }
            if (!ReadVCTPolygon())
            {
                ClearResource();
                return false;
            }
            if (!ReadVCTAnnotation())
            {
                ClearResource();
                return false;
            }
            // Picks the spatial reference from the zone keys. A key from 12 to 23 is treated as a
            // 6-degree zone with meridian 6*n-3 (20 → 117), and 25 to 45 as a 3-degree zone with
            // meridian 3*n (39 → 117). The loop stops at the first key in range whatever the
            // result. bGS stays true when no key is in range or the result is an unknown
            // coordinate system.
            bool bGS = true;
            foreach (string key in DicDH.Keys)
            {
                if (key != "")
                {
                    int nZoneNum=0;
                    int.TryParse(key,out nZoneNum);
                    // Scale 50000 forces ExportSpatialReference into its 6-degree table, and true
                    // selects the zone-numbered projections.
                    if (nZoneNum>11 && nZoneNum<24)
                    {
                        //6度带
                        m_SpatialRef = ExportSpatialReference(esriUnits.esriMeters, 50000, 6 * nZoneNum - 3, true);
                        bGS = (m_SpatialRef is IUnknownCoordinateSystem);
                        break;
                    }
                    // Scale 10000 is anything but 50000, so ExportSpatialReference uses its
                    // 3-degree table.
                    if (nZoneNum>24 && nZoneNum<46)
                    {
                        //3度带,空间参考的m_ZoneNum在此转换后得到
                        m_SpatialRef = ExportSpatialReference(esriUnits.esriMeters, 10000, 3 * nZoneNum, true);
                        bGS = (m_SpatialRef is IUnknownCoordinateSystem);
                        break;
                    }
                }
            }
            // If no zone key gives a matching projection, fall back to the unit, scale and
            // meridian read from the header, and to the zone-number flag taken from the first
            // line.
            if (bGS)
            {
                m_SpatialRef = ExportSpatialReference(m_Unit, m_Scale, m_Meridinan, m_bHasZoneNum);
            }
            // The dataset comes after the spatial reference because a newly created dataset takes
            // it.
            if (FeatureDataset.Length > 0)
            {
                // If opening and creating both fail this stays null, and feature classes are then
                // created in the workspace itself.
                m_FeatDataset = CreateFeatureDataset(m_FeatWork, FeatureDataset, m_SpatialRef);//创建要素数据集
            }
            // Attributes come last. Each table creates its feature class with m_SpatialRef and
            // joins its rows to the geometry read above.
            if (!ReadVCTAttribute())
            {
                ClearResource();
                return false;
            }
          
            // Runs before RecError. DicDH, the topology tallies and Errors are separate fields and
            // stay filled.
            ClearResource();
            
            // Only hours, minutes and seconds of the span are reported.
            TimeSpan pTimeSpan = DateTime.Now - pStart;
            RecError();
            LogMsg("-------------------------------------------------------------------------------", enumReportType.rtInform);
            LogMsg(string.Format("导入完成,总耗时:{0}小时{1}分{2}秒\r\n", pTimeSpan.Hours, pTimeSpan.Minutes, pTimeSpan.Seconds), enumReportType.rtInform);
           
            return true;
        }

        /// <summary>
        /// Must be set before ExecuteImport to take effect, because CreateFeatureClass reads it
        /// while the attribute section is processed.
        /// </summary>
        public NameMap LayerNameMap
        {
            get
            {
                return m_NameMap;
            }
            set
            {
                m_NameMap = value;
            }
        }

        /// <summary>
        /// Opens the VCT as GB2312 text and creates the geometry and definition dictionaries. It
        /// loads the layer standard from Template\dbstructure.xml under the application folder, or
        /// from dbstructure.xml there if the template copy is absent. Any exception, such as a
        /// missing VCT file, is logged and gives false.
        /// </summary>
        private bool Init()
        {
            try
            {
                if (m_FeatWork == null)
                {
                    LogMsg("获取导入数据库失败", enumReportType.rtError);
                    return false;
                }
                m_StreamReader = new StreamReader(m_VctPath, Encoding.GetEncoding("GB2312"));
                m_DicLayerFields = new Dictionary<string, IList<MyField>>();
                m_DicLayers = new Dictionary<string, ClsLayerBase>();
                m_DicPoints = new Dictionary<int, MyPoint>();
                m_DicLines = new Dictionary<int, MyLine>();
                m_DicPolygons = new Dictionary<int, MyPolygon>();
                m_DicAnnos = new Dictionary<int, MyAnno>();

                LayerStructGX = new valralia.XMLConfig.StdLyr.LayerStruct();
                string sPath=Application.StartupPath;
                string xmlFile=Path.Combine(sPath,"Template\\dbstructure.xml");
                if (!File.Exists(xmlFile))
                {
                    xmlFile = Path.Combine(sPath, "dbstructure.xml");
                }
                LayerStructGX.InitFromXML(xmlFile);
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("初始化导入引擎失败:" + ee.Message, enumReportType.rtError);
                return false;
            }
        }

        /// <summary>
        /// 读取VCT头文件段
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTHead()
        {
            // Skips to HEADBEGIN, then reads key:value lines until HEADEND, comparing trimmed,
            // upper-cased keys and values. Unsupported values mostly only warn and keep the
            // defaults; only a TOPO value other than 1 stops the import. Reaching the end of the
            // file without HEADEND still returns true.
            try
            {
                bool bFlag;
                string sLine;
                bFlag = false;
                // Lines before the marker are discarded. ReadLine has already trimmed them and
                // dropped blank ones.
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "HEADBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("HeadBegin部分丢失", enumReportType.rtError);
                    return false;
                }

                string sBuf;
                string sBuf2;
                IList<string> strList = new List<string>();
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "HEADEND")
                    {
                        break;
                    }
                    // The reused list is cleared and refilled for each line.
                    GetSubString(sLine, m_HeadDelimiter, strList);
                    // A malformed header line is only reported here. Its value, empty without a
                    // colon, is still read below.
                    if (strList.Count != 2)
                    {
                        LogMsg("格式不正确:" + sLine, enumReportType.rtWarning);
                    }
                    sBuf = strList[0].Trim();
                    sBuf2 = strList.Count > 1 ? strList[1].Trim() : "";
                    sBuf = sBuf.ToUpper();
                    sBuf2 = sBuf2.ToUpper();
                    // Unknown data marks and versions only warn; reading continues with the same
                    // defaults.
                    if (sBuf == "DATAMARK")
                    {
                        if (sBuf2 != "LANDUSE.VCT")
                        {
                            LogMsg("文件格式不正确:" + sBuf2, enumReportType.rtWarning);
                        }
                    }
                    else if (sBuf == "VERSION")
                    {
                        if (sBuf2 != "2.0")
                        {
                            LogMsg("版本格式不正确:" + sBuf2, enumReportType.rtWarning);
                        }
                    }
                    else if (sBuf == "UNIT")
                    {
                        // Any unit other than M or D keeps the meters default.
                        if (sBuf2 == "M")
                        {
                            m_Unit = esriUnits.esriMeters;
                        }
                        else if (sBuf2 == "D")
                        {
                            m_Unit = esriUnits.esriDecimalDegrees;
                        }
                        else
                        {
                            LogMsg("不支持的单位:" + sBuf2, enumReportType.rtWarning);
                        }
                    }
                    else if (sBuf == "DIM")
                    {
                        if (sBuf2 != "2" && sBuf2 != "3")
                        {
                            LogMsg("不支持的维度:" + sBuf2, enumReportType.rtWarning);
                        }
                    }
                    else if (sBuf == "TOPO")
                    {
                        // Only topology type 1 is accepted. Returning false here makes
                        // ExecuteImport release resources and stop.
                        if (sBuf2 != "1")
                        {
                            LogMsg("不支持的拓扑关系:" + sBuf2, enumReportType.rtError);
                            return false;
                        }
                    }
                    else if (sBuf == "COORDINATE")
                    {
                        if (sBuf2 != "G" && sBuf2 != "M")
                        {
                            LogMsg("不支持的坐标格式:" + sBuf2, enumReportType.rtWarning);
                        }
                    }
                    else if ((sBuf == "PROJECTION") || (sBuf == "PARAMETERS"))
                    {

                    }
                    else if ((sBuf == "MERIDINAN") || (sBuf == "MERIDIAN"))
                    {
                        // The cast truncates, for example 117.8 becomes 117. Both MERIDINAN and
                        // MERIDIAN are accepted as the key.
                        m_Meridinan = (int)ToDouble(sBuf2);
                    }
                    else if (sBuf == "SPHEROID")
                    {

                    }
                    else if (sBuf == "MINX")
                    {
                        m_MinX = ToDouble(sBuf2);
                    }
                    else if (sBuf == "MINY")
                    {
                        m_MinY = ToDouble(sBuf2);
                    }
                    else if (sBuf == "MAXX")
                    {
                        m_MaxX = ToDouble(sBuf2);
                    }
                    else if (sBuf == "MAXY")
                    {
                        m_MaxY = ToDouble(sBuf2);
                    }
                    else if (sBuf == "SEPARATOR")
                    {
                        // Only the first character counts. An empty value keeps the comma.
                        m_Delimiter = sBuf2.Length > 0 ? sBuf2[0] : ',';
                    }
                    else if (sBuf == "DATE")
                    {

                    }
                    else if (sBuf == "SCALE")
                    {
                        // An unparsable scale comes back as NaN and leaves the default 10000.
                        double scale = ToDouble(sBuf2);
                        if (!double.IsNaN(scale))
                        {
                            m_Scale = scale;
                        }
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Head部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT特征码段
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTFeatureCode()
        {
            // Between FEATURECODEBEGIN and FEATURECODEEND, each line describes one layer: field 0
            // is the identifier code, 1 the layer name, 2 the geometry type and 6 the attribute
            // table name. Lines with fewer than seven fields, image layers and names the layer
            // standard does not know are logged or skipped without failing the section.
            try
            {
                string sLine;
                IList<string> strList = new List<string>();
                bool bFlag = false;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "FEATURECODEBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("FeatureCodeBegin部分丢失", enumReportType.rtError);
                    return false;
                }
                string sBuf = string.Empty;
                string sBuf2 = string.Empty;
                string sBSM = string.Empty;
                string sName = string.Empty;
                string sGeomType = string.Empty;
                string sCorrespondingAttriTable = string.Empty;
                ClsLayerBase pLayerDef;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "FEATURECODEEND")
                    {
                        break;
                    }
                    // Uses the separator taken from the header, so the header must be read first.
                    GetSubString(sLine, m_Delimiter, strList);
                    if (strList.Count < 7)
                    {
                        LogMsg("VCT文件格式错误：" + sLine, enumReportType.rtError);
                        continue;
                    }
                    sBSM = strList[0];
                    sBuf = strList[1];
                    sGeomType = strList[2];//要素类型
                    sGeomType = sGeomType.ToLower();
                    // The comparison is on the lower-cased type, so IMAGE in any case is skipped.
                    if (sGeomType == "image")
                    {
                        //跳过影像
                        continue;
                    }
                    else if (LayerStructGX.IsStandardLayer(sBuf, ref sBuf2, ref sName))
                    {
                        sBuf = sBuf2;//中文名称反改为标准名称
                    }
                    else
                    {
                        LogMsg("不识别的要素名称：" + sBuf, enumReportType.rtWarning);
                        continue;
                    }

                    sCorrespondingAttriTable = strList[6];//属性表名，即表结构描述的表大类名称
                    // The layer is stored under the standard name from IsStandardLayer, so the
                    // attribute section must name its table by that standard name to find it.
                    pLayerDef = new ClsLayerBase(sBuf, sCorrespondingAttriTable, sBSM, sGeomType);
                    // A layer name seen twice keeps its first definition.
                    if (!m_DicLayers.ContainsKey(sBuf))
                    {
                        m_DicLayers.Add(sBuf, pLayerDef);
                    }

                }
            }
            catch (System.Exception ee)
            {
                LogMsg("FeatureCode部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT表结构段
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTTableStruct()
        {
            // Each table entry is a header line "name, field count" followed by exactly that many
            // field lines "name, type[, width[, decimals]]". Width and decimals are -1 when absent
            // or unparsable. A field count that is not an integer throws and fails the section.
            try
            {
                bool bFlag = false;
                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLESTRUCTUREBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("TableStructureBegin部分丢失", enumReportType.rtError);
                    return false;
                }

                IList<string> strList = new List<string>();
                string sBuf;
                string sFieldName;
                string sFieldType;
                int nFieldCount;
                int nFieldWidth;
                int nFieldDotLength;
                esriFieldType eFieldType = esriFieldType.esriFieldTypeString;
                MyField vMyField;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLESTRUCTUREEND")
                    {
                        break;
                    }
                    GetSubString(sLine, m_Delimiter, strList);
                    sBuf = strList[0];//属性表名字
                    // Convert.ToInt32 throws on a non-integer count, unlike ToInteger32, which
                    // would return -1.
                    nFieldCount = Convert.ToInt32(strList[1]);
                    IList<MyField> vFields = new List<MyField>();
                    for (int I = 0; I < nFieldCount; I++)
                    {
                        // The count alone decides how many following lines are taken as field
                        // definitions.
                        ReadLine(out sLine);//字段行
                        GetSubString(sLine, m_Delimiter, strList);
                        sFieldName = strList[0].Trim();
                        sFieldType = strList[1].Trim();
                        nFieldWidth = -1;
                        nFieldDotLength = -1;
                        // Three parts give a width only; four or more give width and decimals, and
                        // parts beyond the fourth are ignored.
                        if (strList.Count == 3)
                        {
                            nFieldWidth = ToInteger32(strList[2].Trim());
                        }
                        else if (strList.Count > 3)
                        {
                            nFieldWidth = ToInteger32(strList[2].Trim());
                            nFieldDotLength = ToInteger32(strList[3].Trim());
                        }
                        sFieldType = sFieldType.ToUpper();
                        // Types map as: INT or INTEGER to integer, CHAR or VARCHAR to string,
                        // FLOAT to double, DATE or TIME to date.
                        if (sFieldType == "INT" || sFieldType == "INTEGER")
                        {
                            eFieldType = esriFieldType.esriFieldTypeInteger;
                        }
                        else if (sFieldType == "CHAR" || sFieldType == "VARCHAR")
                        {
                            eFieldType = esriFieldType.esriFieldTypeString;
                        }
                        else if (sFieldType == "FLOAT")
                        {
                            eFieldType = esriFieldType.esriFieldTypeDouble;
                        }
                        else if (sFieldType == "DATE" || sFieldType == "TIME")
                        {
                            eFieldType = esriFieldType.esriFieldTypeDate;
                        }//可能存在VARBIN，文档中无定义
                        else if (sFieldType == "VARBIN")
                        {
                            // VARBIN is stored as text with a fixed width of 255.
                            eFieldType = esriFieldType.esriFieldTypeString;
                            nFieldWidth = 255;
                        }
                        vMyField = new MyField(sFieldName, nFieldWidth, nFieldDotLength, eFieldType);
                        vFields.Add(vMyField);
                    }
                    // A table name seen twice keeps its first field list.
                    if (!m_DicLayerFields.ContainsKey(sBuf))
                    {
                        m_DicLayerFields.Add(sBuf, vFields);
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("TableStructure部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT点文件
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTPoint()
        {
            // Each record starts with an integer identifier. The fourth line after it is parsed as
            // "x, y", and the three lines in between are skipped. A coordinate line with fewer
            // than two values throws and fails the whole section.
            try
            {
                bool bFlag = false;

                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "POINTBEGIN")
                    {
                        bFlag = true; break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("PointBegin部分丢失", enumReportType.rtError);
                    return false;
                }
                int nIndex = -1;
                double x = 0; double y = 0;
                IList<double> xys = new List<double>();
                MyPoint vPoint;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "POINTEND")
                    {
                        break;
                    }
                    // A non-numeric identifier becomes -1 through ToInteger32.
                    nIndex = ToInteger32(sLine);//Bsm
                    ReadLine(out sLine);//Ysdm
                    ReadLine(out sLine);//fwmc
                    ReadLine(out sLine);//nobj
                    ReadLine(out sLine);//npnt
                    // Values that do not parse become NaN, not an error.
                    GetSubDouble(sLine, m_Delimiter, xys);
                    x = xys[0];
                    y = xys[1];
                    RecDH(ref x);
                    vPoint = new MyPoint(x, y);
                    // A duplicate identifier keeps the first point.
                    if (!m_DicPoints.ContainsKey(nIndex))
                    {
                        m_DicPoints.Add(nIndex, vPoint);
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Point部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT线文件
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTLine()
        {
            // Record layout read here: identifier, feature code, two skipped lines, vertex count,
            // then that many "x, y" lines. The feature code stays on the line for the polygon
            // topology check, and every vertex x is counted in DicDH.
            try
            {
                bool bFlag = false;
                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "LINEBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("LineBegin部分丢失", enumReportType.rtError);
                    return false;
                }

                int nIndex = 0;
                string sFWMC = string.Empty;
                int nNPnt = 0;

                IList<double> xys = new List<double>();
                MyLine vLine;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "LINEEND")
                    {
                        break;
                    }
                    // A non-numeric identifier becomes -1.
                    nIndex = ToInteger32(sLine);//bsm
                    ReadLine(out sLine);//ysdm
                    // This is the feature code line, the first line after the identifier.
                    sFWMC = sLine;
                    ReadLine(out sLine);//fwmc
                    ReadLine(out sLine);//nObj
                    ReadLine(out sLine);//npnt
                    // An unparsable count gives -1, and the vertex loop then does not run.
                    nNPnt = ToInteger32(sLine);
                    vLine = new MyLine();
                    vLine.YSDM = sFWMC;
                    // A vertex line with fewer than two values throws and fails the section.
                    for (int i = 0; i < nNPnt; i++)
                    {
                        ReadLine(out sLine);//点坐标
                        GetSubDouble(sLine, m_Delimiter, xys);
                        vLine.Add(new MyPoint(xys[0], xys[1]));
                        double x = xys[0];
                        RecDH(ref x);
                    }
                    //带号判断
                    if (!m_flagKnownZoneNum)
                    {
                        // Runs only until one line has been inspected. If xys is still empty the
                        // index throws, the catch leaves the flag unset, and the next line
                        // retries.
                        try
                        {
                            // xys now holds the last vertex read.
                            string sX = xys[0].ToString();
                            int nDot = sX.IndexOf('.');
                            // Counts the characters before the decimal point. A whole number has
                            // no point, so its full length is used.
                            if (nDot == -1) { nDot = sX.Length; }
                            // Lengths other than 6 and 8 keep the current m_bHasZoneNum but still
                            // end detection.
                            if (nDot == 6) { m_bHasZoneNum = false; }
                            else if (nDot == 8) { m_bHasZoneNum = true; }
                            m_flagKnownZoneNum = true;
                        }
                        catch
                        {

                        }
                    }
                    if (!m_DicLines.ContainsKey(nIndex))
                    {
                        m_DicLines.Add(nIndex, vLine);
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Line部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT面文件
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTPolygon()
        {
            // Record layout: identifier, feature code, name line, label point "x, y", reference
            // count, then the line-identifier lines. A negative identifier means the line is
            // walked in reverse, and 0 separates rings, as ConstructPolygon reads them. Lines must
            // already be loaded for RecTopo1, which the call order in ExecuteImport ensures.
            try
            {
                bool bFlag = false;
                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "POLYGONBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("PolygonBegin部分丢失", enumReportType.rtError);
                    return false;
                }
                int BSM = -1;
                string YSDM = string.Empty;
                string FWMC = string.Empty;
                int nNPnt = -1;
                IList<double> xys = new List<double>();
                IList<string> strList = new List<string>();
                double x = 0;
                bool bIsGC = false;
                MyPoint polyLabel;
                IList<int> polyBsm;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "POLYGONEND")
                    {
                        break;
                    }
                    BSM = ToInteger32(sLine);//bsm
                    ReadLine(out sLine);//ysdm
                    YSDM = sLine;
                    ReadLine(out sLine);//fwmc
                    FWMC = sLine;
                    // Polygons whose name line contains 过程 or ends with GC are not checked by
                    // RecTopo1.
                    bIsGC = FWMC.Contains("过程") || FWMC.EndsWith("GC");
                    ReadLine(out sLine);
                    // Only the first two values are used as the label point, and only its x is
                    // counted in DicDH.
                    GetSubDouble(sLine, m_Delimiter, xys);

                    polyLabel = new MyPoint(xys[0], xys[1]);
                    x = polyLabel.X;
                    RecDH(ref x);

                    polyBsm = new List<int>();
                    ReadLine(out sLine);//nobj
                    nNPnt = ToInteger32(sLine);//npnt

                    int lineBSM = -1;
                    // (nNPnt + 7) / 8 rounds up to whole lines of eight references: 10 references
                    // → 2 lines, 8 → 1, 0 → none. Every entry on each of these lines is kept,
                    // however many there are.
                    for (int j = 0; j < (nNPnt + 7) / 8; j++)
                    {
                        ReadLine(out sLine);//点标识串，分割
                        GetSubString(sLine, m_Delimiter, strList);
                        for (int i = 0; i < strList.Count; i++)
                        {
                            // Unparsable entries become -1.
                            lineBSM = ToInteger32(strList[i]);

                            polyBsm.Add(lineBSM);
                            if (!bIsGC)
                            {
                                RecTopo1(BSM, YSDM, lineBSM);
                            }
                        }
                    }
                    // The polygon keeps only references and its label. Its vertices are assembled
                    // later by ConstructPolygon from m_DicLines.
                    MyPolygon vSrfc = new MyPolygon(polyBsm, polyLabel);
                    if (!m_DicPolygons.ContainsKey(BSM))
                    {
                        m_DicPolygons.Add(BSM, vSrfc);
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Polygon部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取VCT注记文件
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTAnnotation()
        {
            // Record layout read here: identifier, two skipped lines, text, font, alignment,
            // height, rotation angle, flag, one skipped line, then a point line whose first three
            // values go to AnnoPoint. Height and angle become NaN when unparsable. A point line
            // with fewer than three values throws and fails the section.
            try
            {
                bool bFlag = false;
                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "ANNOTATIONBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("AnnotationBegin部分丢失", enumReportType.rtError);
                    return false;
                }
                int nIndex = -1;
                string sText = string.Empty;
                string sFont = string.Empty;
                string sAlign = string.Empty;
                double size = 0;
                double ang = 0;
                string sFlag = string.Empty;
                double x = 0;
                IList<double> xys = new List<double>();
                AnnoPoint pAnnoPnt;
                MyAnno myAnno;

                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "ANNOTATIONEND")
                    {
                        break;
                    }
                    nIndex = ToInteger32(sLine);//bsm
                    ReadLine(out sLine);//ysdm
                    ReadLine(out sLine);//fwmc
                    ReadLine(out sLine);//fwbs
                    // The text is the third line after the identifier.
                    sText = sLine;//文本
                    ReadLine(out sLine);//字体
                    sFont = sLine;
                    ReadLine(out sLine);//对齐方式
                    sAlign = sLine;
                    ReadLine(out sLine);//地理字高
                    size = ToDouble(sLine);
                    ReadLine(out sLine);//旋转角
                    ang = ToDouble(sLine);
                    ReadLine(out sLine);//ZJFLAGE
                    sFlag = sLine;
                    ReadLine(out sLine);//nobj
                    ReadLine(out sLine);//xyd 注记点信息
                    GetSubDouble(sLine, m_Delimiter, xys);

                    // Only the first value, taken as x, is counted in DicDH.
                    pAnnoPnt = new AnnoPoint(xys[0], xys[1], xys[2]);
                    x = pAnnoPnt.X;
                    RecDH(ref x);
                    myAnno = new MyAnno(sText, sFont, sAlign, size, ang, sFlag, pAnnoPnt);
                    // A duplicate identifier keeps the first annotation.
                    if (!m_DicAnnos.ContainsKey(nIndex))
                    {
                        m_DicAnnos.Add(nIndex, myAnno);
                    }

                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Annotation部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取属性
        /// </summary>
        /// <returns></returns>
        private bool ReadVCTAttribute()
        {
            // After ATTRIBUTEBEGIN, each line reached until ATTRIBUTEEND is read as a table name.
            // The handler for that name consumes the table's rows through TABLEEND, so that the
            // next line read is again a table name.
            try
            {
                bool bFlag = false;
                string sLine = string.Empty;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "ATTRIBUTEBEGIN")
                    {
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    LogMsg("AttributeBegin部分丢失", enumReportType.rtError);
                    return false;
                }
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "ATTRIBUTEEND")
                    {
                        break;
                    }
                    // ZJ tables are read through TABLEEND and nothing is written.
                    if (sLine.ToUpper() == "ZJ")
                    {
                        ReadAnnoAttribute();
                    }
                    else
                    {
                        // The upper-cased name is the exact key for m_DicLayers and
                        // m_DicLayerFields, so a table is found only when those keys are stored in
                        // upper case.
                        ReadTableAttribute(sLine.ToUpper());//tabName已经转为大写
                    }
                }
            }
            catch (System.Exception ee)
            {
                LogMsg("Attribute部分错误:" + ee.Message, enumReportType.rtError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Discards lines up to and including the next TABLEEND, or to the end of the file.
        /// </summary>
        private void ReadAnnoAttribute()
        {
            string sLine = string.Empty;
            while (ReadLine(out sLine))
            {
                if (sLine.ToUpper() == "TABLEEND")
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 读取一类属性表，表大类
        /// </summary>
        /// <param name="tableName">属性表名,一定要大写</param>
        private void ReadTableAttribute(string tableName)
        {
            // Finds the layer keyed by the table name, creates or reopens its feature class, and
            // hands the stream to the exporter for its geometry type. Unknown layers, classes that
            // could not be created and other geometry types are read through TABLEEND instead, so
            // the stream stays on the next table name.
            try
            {
                string sLine = string.Empty;
                IFeatureClass pFeatureClass = null;
                // Null when the feature-code section had no layer with exactly this name.
                ClsLayerBase pLyr = GetLayerFromAttriTableName(tableName);
                // Called before the null check on pLyr; CreateFeatureClass returns null for a null
                // layer on its own.
                pFeatureClass = CreateFeatureClass(pLyr, m_FeatWork, m_FeatDataset);//创建要素类
                if (pLyr == null)
                {
                    ReadToTableEnd();
                    return;
                }
                if (pFeatureClass == null)
                {
                    ReadToTableEnd();
                    return;
                }
                // The geometry type comes from the feature-code section. ClsLayerBase holds it
                // upper-cased, as ReadTableAttribute matches it against upper-case names.
                switch (pLyr.m_GeomType)
                {
                    case "POINT":
                        ExportPoint(pFeatureClass, tableName);
                        break;
                    case "LINE":
                        ExportLine(tableName, pFeatureClass);
                        break;
                    case "POLYGON":
                        ExportPoly(tableName, pFeatureClass);
                        break;
                    case "ANNOTATION":
                        //注记不再处理
                        while (ReadLine(out sLine))
                        {
                            if (sLine.ToUpper() == "TABLEEND")
                            {
                                break;
                            }
                        }
                        break;
                    default:
                        while (ReadLine(out sLine))
                        {
                            if (sLine.ToUpper() == "TABLEEND")
                            {
                                break;
                            }
                        }
                        break;

                }
            }
            catch (System.Exception ee)
            {
                LogMsg("读取" + tableName + "属性错误" + ee.Message, enumReportType.rtError);
            }
        }

        /// <summary>
        /// Each row's first value is the polygon identifier. Rows with no stored polygon, or whose
        /// polygon cannot be built, are skipped and not counted. Value i goes to the i-th
        /// table-structure field, at the index FindField found for its name. Blank values are left
        /// unset here, unlike in the line and point exporters.
        /// </summary>
        private bool ExportPoly(string attriTable, IFeatureClass pFeatureClass)
        {
            try
            {
                if (pFeatureClass == null)
                {
                    LogMsg(attriTable + "图层可能创建失败", enumReportType.rtError);
                    ReadToTableEnd();
                    return false;
                }
                DateTime pStart = DateTime.Now;

                LogMsg("正在导入" + attriTable, enumReportType.rtInform);
                IList<string> strList = new List<string>();
                IList<int> lhList = new List<int>();
                // Throws when the table has no structure entry, and the catch below then reports
                // the failure.
                IList<MyField> vFields = m_DicLayerFields[attriTable];
                int FieldCount = vFields.Count;
                for (int i = 0; i < FieldCount; i++)
                {
                    // FindField gives -1 for a name the class lacks. set_Value on -1 throws, and
                    // that value is skipped in the row loop.
                    lhList.Add(pFeatureClass.FindField(vFields[i].FieldName));
                }
                // Each table gets its own edit operation, which StopEditing saves after the rows.
                if (InEditingSession) { StartEditing(); }
                IPolygon pPoly = null;
                int iCount = 0;
                int nFieldCount = -1;
                string sFieldValue = string.Empty;
                string sLine = string.Empty;
                int nIndex = 0;
                MyPolygon vMyPoly = null;

                // Insert(true) opens a buffered insert cursor that may hold features until Flush.
                // It is therefore flushed periodically and once more before release.
                IFeatureCursor pFCursor = pFeatureClass.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLEEND")
                    {
                        break;
                    }
                    // The reused list is cleared for each row. Its first value is also written to
                    // the first field if that field exists in the class.
                    GetSubString(sLine, m_Delimiter, strList);
                    nIndex = ToInteger32(strList[0]);//Bsm
                    if (m_DicPolygons.ContainsKey(nIndex))
                    {
                        vMyPoly = m_DicPolygons[nIndex];
                        // Built from the line dictionary, so a polygon referencing missing lines
                        // yields fewer or no rings.
                        pPoly = ConstructPolygon(vMyPoly);
                        if (pPoly != null)
                        {
                            pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                            try
                            {
                                // A shape the buffer rejects is ignored, and the row is still
                                // inserted with its attributes.
                                pFeatureBuffer.Shape = pPoly;
                            }
                            catch
                            {
                            }
                            // Writes min(field count, value count) values: a short row leaves
                            // later fields unset, and extra values are ignored.
                            nFieldCount = Math.Min(FieldCount, strList.Count);
                            for (int i = 0; i < nFieldCount; i++)
                            {
                                sFieldValue = strList[i];
                                // Whitespace-only values are skipped so the field keeps its
                                // default.
                                if (sFieldValue.Trim().Length > 0)
                                {
                                    try
                                    {
                                        pFeatureBuffer.set_Value(lhList[i], String2Object(sFieldValue, vFields[i]));
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            pFCursor.InsertFeature(pFeatureBuffer);
                            iCount++;
                            // With m_FlushCount at 5000, flushes happen after features 5000, 10000
                            // and so on.
                            if (iCount % m_FlushCount == 0)
                            {
                                pFCursor.Flush();
                            }

                        }
                    }
                }
                // Writes the remainder of the buffer, for example the last 2345 features of 12345.
                pFCursor.Flush();//刷新缓存
                ComReleaser.ReleaseCOMObject(pFCursor);
                pFCursor = null;
                if (InEditingSession)
                {
                    StopEditing();
                }
                TimeSpan pTimeSpan = DateTime.Now - pStart;

                LogMsg(string.Format("导入" + attriTable + "结束,成功导入{3}要素,耗时:{0}小时{1}分{2}秒", pTimeSpan.Hours, pTimeSpan.Minutes, pTimeSpan.Seconds, iCount), enumReportType.rtInform);
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("导入" + attriTable + "失败:" + ee.Message, enumReportType.rtError);
                return false;
            }

        }

        /// <summary>
        /// 根据塑像构建面
        /// </summary>
        /// <param name="myPoly"></param>
        /// <returns></returns>
        private IPolygon ConstructPolygon(MyPolygon myPoly)
        {
            // Builds one ring for each run of references between zeros, walking a line forward for
            // a positive identifier or backward for a negative one. Every line after the first in
            // a ring drops the vertex it shares with the previous line's end. The first ring added
            // is made exterior and later rings interior. It returns null for an empty reference
            // list or on any exception, and skips missing lines.
            try
            {
                int BsmCount = myPoly.BsmList.Count;
                // A polygon with no references produces no geometry, and ExportPoly skips its row.
                if (BsmCount == 0)
                {
                    return null;
                }
                int i = 0;
                int bsm = -1;
                //用来记录面中包含的线
                //一个面中，可能含内环
                IDictionary<int, int> ringInfo = new Dictionary<int, int>();
                // Maps each ring's first index to its last. Example: [5, -7, 0, 9] gives {0→1,
                // 3→3}, so indices 0–1 form the first ring and index 3 the second.
                ringInfo.Add(0, BsmCount - 1);
                int nDot = 0;
                for (i = 0; i < BsmCount; i++)
                {
                    bsm = myPoly.BsmList[i];
                    // A zero closes the open range just before it and starts a new range after it,
                    // running to the end until another zero. A trailing zero creates a start past
                    // the end, whose empty range yields no ring.
                    if (bsm == 0)
                    {
                        ringInfo[nDot] = i - 1;
                        ringInfo.Add(i + 1, BsmCount - 1);
                        nDot = i + 1;
                    }
                }
                object opt = Type.Missing;
                int dot = 0;
                IList<SimplePoint> pList = null;
                IPolygon pPoly = new PolygonClass();
                IGeometryCollection pGeomCol = pPoly as IGeometryCollection;
                ESRI.ArcGIS.Geometry.IPoint tmpPoint = null;

                foreach (KeyValuePair<int, int> kP in ringInfo)
                {
                    IRing pRing = new RingClass();
                    IPointCollection pointC = pRing as IPointCollection;
                    bool isFirstLine = true;
                    //自第一个元素读取到最后，闭合
                    for (i = kP.Key; i <= kP.Value; i++)
                    {
                        bsm = myPoly.BsmList[i];
                        // A negative reference uses the line with the sign removed, walked from
                        // its end toward its start.
                        if (bsm < 0)
                        {
                            bsm = bsm * (-1);
                            if (m_DicLines.ContainsKey(bsm))
                            {
                                pList = m_DicLines[bsm].PointList;
                                int nCount = pList.Count;
                                // Going backward, the line's last vertex is skipped unless this is
                                // the ring's first line. Example: the previous line ends at C and
                                // this line is (A, D, C), so reversed from index 1 it adds D then
                                // A.
                                int nBegin = nCount - 2;
                                if (isFirstLine)
                                {
                                    nBegin = nCount - 1;
                                    isFirstLine = false;
                                }
                                for (int j = nBegin; j >= 0; j--)
                                {
                                    tmpPoint = pList[j].ToESRIPoint();
                                    if (tmpPoint != null)
                                    {
                                        pointC.AddPoint(tmpPoint, ref opt, ref opt);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (m_DicLines.ContainsKey(bsm))
                            {
                                pList = m_DicLines[bsm].PointList;
                                int nCount = pList.Count;
                                // Going forward, the line's first vertex is skipped unless this is
                                // the ring's first line, since it repeats the previous line's last
                                // vertex.
                                int nBegin = 1;
                                if (isFirstLine)
                                {
                                    nBegin = 0;
                                    isFirstLine = false;
                                }
                                for (int j = nBegin; j < nCount; j++)
                                {
                                    tmpPoint = pList[j].ToESRIPoint();
                                    if (tmpPoint != null)
                                    {
                                        pointC.AddPoint(tmpPoint, ref opt, ref opt);
                                    }
                                }
                            }
                        }
                    }
                    // Rings with no vertices, from missing lines or empty ranges, are dropped and
                    // do not count for orientation.
                    if (pointC.PointCount > 0)
                    {
                        pRing.Close();
                        // dot counts rings already added. The first must be exterior and the rest
                        // interior, so a ring with the other orientation is reversed.
                        if ((!pRing.IsExterior && dot == 0) || (pRing.IsExterior && dot > 0))
                        {
                            pRing.ReverseOrientation();
                        }
                        pGeomCol.AddGeometry(pRing, ref opt, ref opt);
                        dot++;
                    }
                }
                // Assigned after the rings so the polygon carries the same reference as its Shape
                // field.
                if (m_SpatialRef != null)
                {
                    pPoly.SpatialReference = m_SpatialRef;
                }
                // Controlled by the public Simplify flag.
                if (Simplify)
                {
                    SimplifyEx(ref pPoly);
                }
                return pPoly;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Simplifies the polygon in place through IPolygon4.SimplifyEx. Any failure leaves it as
        /// built.
        /// </summary>
        private void SimplifyEx(ref IPolygon pPoly)
        {
            try
            {
                //simplify
                IPolygon4 pPoly4 = pPoly as IPolygon4;
                pPoly4.SimplifyEx(false, false, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 导出线文件
        /// </summary>
        /// <param name="attriTable"></param>
        /// <param name="pFeatureClass"></param>
        private bool ExportLine(string attriTable, IFeatureClass pFeatureClass)
        {
            // Same row handling as ExportPoly, but the geometry comes from MyLine.ToESRIPolyline.
            // Every value, blank or not, goes through String2Object, so blank numbers are written
            // as null and blank text as an empty string.
            try
            {
                if (pFeatureClass == null)
                {
                    LogMsg(attriTable + "图层可能创建失败", enumReportType.rtError);
                    ReadToTableEnd();
                    return false;
                }
                DateTime pStart = DateTime.Now;

                LogMsg("正在导入" + attriTable, enumReportType.rtInform);
                IList<string> strList = new List<string>();
                IList<int> lhList = new List<int>();

                IList<MyField> vFields = m_DicLayerFields[attriTable];
                int FieldCount = vFields.Count;
                for (int i = 0; i < FieldCount; i++)
                {
                    lhList.Add(pFeatureClass.FindField(vFields[i].FieldName));
                }
                if (InEditingSession) { StartEditing(); }
                int nFieldCount = -1;
                IFeatureCursor pFCursor = pFeatureClass.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                IPolyline polyline = null;
                int iCount = 0;
                string sFieldValue = string.Empty;
                string sLine = string.Empty;
                int nIndex = 0;
                MyLine vMyLine = null;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLEEND")
                    {
                        break;
                    }
                    GetSubString(sLine, m_Delimiter, strList);
                    nIndex = ToInteger32(strList[0]);//bsm
                    // Rows whose identifier has no stored line are skipped and not counted.
                    if (m_DicLines.ContainsKey(nIndex))
                    {
                        vMyLine = m_DicLines[nIndex];
                        polyline = vMyLine.ToESRIPolyline();
                        if (polyline != null)
                        {
                            pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                            try
                            {
                                pFeatureBuffer.Shape = polyline;
                            }
                            catch
                            {
                            }

                            // Writes min(field count, value count) values, by position.
                            nFieldCount = Math.Min(FieldCount, strList.Count);
                            for (int i = 0; i < nFieldCount; i++)
                            {
                                sFieldValue = strList[i];
                                // A value the class cannot take, including a field FindField did
                                // not find, is ignored.
                                try
                                {
                                    pFeatureBuffer.set_Value(lhList[i], String2Object(sFieldValue, vFields[i]));
                                }
                                catch
                                {
                                }
                            }
                            pFCursor.InsertFeature(pFeatureBuffer);
                            iCount++;
                            if (iCount % m_FlushCount == 0)
                            {
                                pFCursor.Flush();
                            }
                        }
                    }
                }
                pFCursor.Flush();
                ComReleaser.ReleaseCOMObject(pFCursor);
                pFCursor = null;
                if (InEditingSession)
                {
                    StopEditing();
                }
                TimeSpan pTimeSpan = DateTime.Now - pStart;
                LogMsg(string.Format("导入" + attriTable + "结束,成功导入{3}要素,耗时:{0}小时{1}分{2}秒", pTimeSpan.Hours, pTimeSpan.Minutes, pTimeSpan.Seconds, iCount), enumReportType.rtInform);
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("导入" + attriTable + "出错:" + ee.Message, enumReportType.rtError);
                return false;
            }
        }

        /// <summary>
        /// 导出点文件
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <param name="attriTable"></param>
        private bool ExportPoint(IFeatureClass pFeatureClass, string attriTable)
        {
            // Same row handling as ExportLine, but the geometry is the stored point and the edit
            // operation is stopped after the completion message.
            try
            {
                bool bFlag = true;
                if (pFeatureClass == null)
                {
                    LogMsg(attriTable + "图层可能创建失败", enumReportType.rtError);
                    ReadToTableEnd();
                    return false;
                }
                DateTime pStart = DateTime.Now;

                LogMsg("正在导入" + attriTable, enumReportType.rtInform);
                IList<string> strList = new List<string>();
                IList<int> lhList = new List<int>();

                IList<MyField> vFields = m_DicLayerFields[attriTable];
                int FieldCount = vFields.Count;
                for (int i = 0; i < FieldCount; i++)
                {
                    lhList.Add(pFeatureClass.FindField(vFields[i].FieldName));
                }
                if (InEditingSession) { StartEditing(); }
                int nFieldCount = -1;
                IFeatureCursor pFCursor = pFeatureClass.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                ESRI.ArcGIS.Geometry.IPoint pPoint = null;
                int iCount = 0;
                string sFieldValue = string.Empty;
                string sLine = string.Empty;
                MyPoint vMyPoint = null;
                int nIndex = -1;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLEEND")
                    {
                        break;
                    }
                    // bFlag is set to true above and not changed, so every row is processed.
                    if (bFlag)
                    {
                        GetSubString(sLine, m_Delimiter, strList);
                        nIndex = ToInteger32(strList[0]);//bsm
                        // Rows whose identifier has no stored point are skipped and not counted.
                        if (m_DicPoints.ContainsKey(nIndex))
                        {
                            vMyPoint = m_DicPoints[nIndex];
                            pPoint = vMyPoint.ToESRIPoint();
                            if (pPoint != null)
                            {
                                pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                                nFieldCount = Math.Min(FieldCount, strList.Count);
                                try
                                {
                                    pFeatureBuffer.Shape = pPoint;
                                }
                                catch
                                {
                                }
                                for (int i = 0; i < nFieldCount; i++)
                                {
                                    sFieldValue = strList[i];
                                    try
                                    {
                                        pFeatureBuffer.set_Value(lhList[i], String2Object(sFieldValue, vFields[i]));
                                    }
                                    catch
                                    {
                                    }
                                }
                                pFCursor.InsertFeature(pFeatureBuffer);
                                iCount++;
                                if (iCount % m_FlushCount == 0)
                                {
                                    pFCursor.Flush();
                                }
                            }
                        }
                    }
                }
                pFCursor.Flush();
                ComReleaser.ReleaseCOMObject(pFCursor);
                pFCursor = null;
                TimeSpan pTimeSpan = DateTime.Now - pStart;

                LogMsg(string.Format("导入" + attriTable + "结束,成功导入{3}要素,耗时:{0}小时{1}分{2}秒", pTimeSpan.Hours, pTimeSpan.Minutes, pTimeSpan.Seconds, iCount), enumReportType.rtInform);
                // Saves the table's inserts when an edit session was started for it.
                if (InEditingSession)
                {
                    StopEditing();
                }
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("导入" + attriTable + "出错:" + ee.Message, enumReportType.rtError);
                return false;
            }
            
        }
        /// <summary>
        /// 读取到表尾
        /// </summary>
        private void ReadToTableEnd()
        {
            // Discards lines through the next TABLEEND, or to the end of the file. Read errors are
            // ignored.
            try
            {
                string sLine;
                while (ReadLine(out sLine))
                {
                    if (sLine.ToUpper() == "TABLEEND")
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 根据字段定义中的类型转换值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private object String2Object(string value, MyField field)
        {
            // Converts one attribute text by the field's type. Text is cut to the field width when
            // one is given, for example "ABCDE" with width 3 gives "ABC". Blank integers and
            // doubles give DBNull, as does any other field type. Any conversion failure, such as
            // non-numeric text or an invalid day, also returns DBNull.
            try
            {
                object rValue = DBNull.Value;
                switch (field.FieldType)
                {
                    case esriFieldType.esriFieldTypeString:
                        rValue = value;
                        // Text longer than a given field width is cut to the width.
                        if (field.FieldLength > 0 && value.Length > field.FieldLength)
                        {
                            rValue = value.Substring(0, field.FieldLength);
                        }
                        break;
                    case esriFieldType.esriFieldTypeInteger:
                        // Convert.ToInt32 rejects decimals, so "12.5" throws here and the catch
                        // returns DBNull.
                        if (value.Trim() != "")
                        {
                            rValue = Convert.ToInt32(value);
                        }
                        else
                        {
                            rValue = DBNull.Value;
                        }
                        break;
                    case esriFieldType.esriFieldTypeDouble:
                        if (value.Trim() != "")
                        {
                            rValue = Convert.ToDouble(value);
                        }
                        else
                        {
                            rValue = DBNull.Value;
                        }

                        break;
                    case esriFieldType.esriFieldTypeDate:
                        int nYear = 0;
                        int nMonth = 0;
                        int nDay = 0;
                        // Eight characters are read as year 0–3, month 4–5, day 6–7. Ten
                        // characters are read as year 0–3, month 5–6, day 8–9, whatever separators
                        // sit at 4 and 7. Other lengths leave the parts at 0.
                        if (value.Length == 8)
                        {
                            nYear = Convert.ToInt32(value.Substring(0, 4));
                            nMonth = Convert.ToInt32(value.Substring(4, 2));
                            nDay = Convert.ToInt32(value.Substring(6, 2));
                        }
                        else if (value.Length == 10)
                        {
                            nYear = Convert.ToInt32(value.Substring(0, 4));
                            nMonth = Convert.ToInt32(value.Substring(5, 2));
                            nDay = Convert.ToInt32(value.Substring(8, 2));
                        }
                        // A zero part keeps DBNull. A part out of range, such as month 13, makes
                        // the DateTime constructor throw and the catch returns DBNull.
                        if (nYear > 0 && nMonth > 0 && nDay > 0)
                        {
                            rValue = new DateTime(nYear, nMonth, nDay);
                        }
                        break;
                }
                return rValue;
            }
            catch
            {
                return DBNull.Value;
            }
        }
        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="pFWS"></param>
        /// <param name="pFDS"></param>
        /// <returns></returns>
        private IFeatureClass CreateFeatureClass(ClsLayerBase layer, IFeatureWorkspace pFWS, IFeatureDataset pFDS)
        {
            // Builds the field set and maps the layer name through LayerNameMap. It then opens the
            // class of that name if it exists: the class is emptied and reused when DelExist is
            // set, and otherwise skipped by returning null. When OpenFeatureClass throws, the
            // class is created in the dataset or the workspace. A table name missing from
            // m_DicLayerFields throws, and the outer catch returns null.
            try
            {
                if (layer == null) { return null; }
                string sTableName = string.Empty;
                IFeatureClass pFeatureClass = null;

                string attriTable = layer.m_AttriName;
                IList<MyField> FieldDefs = this.m_DicLayerFields[attriTable];
                string featureClass = layer.m_LayerName;
                LogMsg("正在创建图层:" + featureClass, enumReportType.rtInform);
                IFields pFields = ExportFields(layer);//导出字段
                if (pFields == null)
                {
                    LogMsg("创建图层:" + featureClass + " 失败,请检查VCT TableStructBegin描述部分", enumReportType.rtError);
                    return null;
                }
                try
                {
                    sTableName = layer.m_LayerName;
                    // Without a map, or for a name the map lacks, the layer name itself is the
                    // class name.
                    if (this.m_NameMap != null)
                    {
                        if (this.m_NameMap.Contains(sTableName))
                        {
                            sTableName = m_NameMap[sTableName];
                        }
                    }
                    bool bOpen = false;
                    try
                    {
                        // OpenFeatureClass throws for a missing class. That leaves bOpen false and
                        // leads to creation below.
                        pFeatureClass = m_FeatWork.OpenFeatureClass(sTableName);//打开已经有的要素类
                        bOpen = true;
                        if (DelExist)
                        {
                            // The reused class keeps its own schema, because the fields built
                            // above are used only when creating.
                            DeleteAllFeatures(pFeatureClass, InEditingSession);
                        }
                        else
                        {
                            LogMsg("图层已经存在：" + sTableName, enumReportType.rtInform);
                            // Returning null makes ReadTableAttribute skip this table's rows.
                            return null;
                        }
                    }
                    catch
                    {
                    }
                    // A create failure is logged in CreateFeatureClass and gives null, which
                    // ReadTableAttribute treats like a skipped table.
                    if (!bOpen)
                    {
                        pFeatureClass = this.CreateFeatureClass(pFWS, pFDS, pFields, sTableName, "Shape", "");//创建要素类
                    }
                    // Stores the class on the layer definition for later use.
                    layer.m_FeatureClass = pFeatureClass;
                }
                catch (System.Exception ee)
                {
                    LogMsg("创建图层:" + featureClass + " 失败:" + ee.Message, enumReportType.rtError);
                }
                return pFeatureClass;
            }
            catch (System.Exception ee)
            {
                LogMsg("创建图层:" + layer.m_LayerName + " 失败:" + ee.Message, enumReportType.rtError);
                return null;
            }
        }

        /// <summary>
        /// Deletes every feature of pFC through a search cursor. With inEditingSession it starts an
        /// edit session if none is running, wraps the deletes in one edit operation and then saves
        /// and stops the session. If starting fails, the error is logged and the deletes still run.
        /// </summary>
        private void DeleteAllFeatures(IFeatureClass pFC, bool inEditingSession)
        {
            try
            {
                if (pFC == null) { return; }
                IWorkspaceEdit pWSEdit = null;
                bool bStart = false;
                //开始编辑
                try
                {
                    if (inEditingSession)
                    {
                        IDataset pDataset = pFC as IDataset;
                        pWSEdit = pDataset.Workspace as IWorkspaceEdit;
                        // An already running session is reused rather than started again.
                        if (!pWSEdit.IsBeingEdited())
                        {
                            pWSEdit.StartEditing(false);
                        }
                        pWSEdit.StartEditOperation();
                        bStart = true;
                    }
                }
                catch (System.Exception ee)
                {
                    LogMsg("开始编辑会话失败：" + ee.Message, enumReportType.rtError);
                }
                //删除所有要素
                IFeatureCursor pFCur = pFC.Search(null, false);
                IFeature pF = null;
                // The cursor comes from a null filter, which matches every feature. Each feature
                // is deleted as it is fetched.
                while ((pF = pFCur.NextFeature()) != null)
                {
                    pF.Delete();
                }
                ComReleaser.ReleaseCOMObject(pFCur);
                pFCur = null;

                //结束编辑会话
                try
                {
                    // Stops only what this method started. StopEditing(true) saves the deletions.
                    if (inEditingSession)
                    {
                        if (bStart)
                        {
                            pWSEdit.StopEditOperation();
                            pWSEdit.StopEditing(true);
                        }
                    }
                }
                catch (System.Exception ee)
                {
                    LogMsg("结束编辑会话失败：" + ee.Message, enumReportType.rtError);
                }
            }
            catch (System.Runtime.InteropServices.COMException comex)
            {
                LogMsg("删除图层要素失败:" + comex.Message + " 错误代码:" + comex.ErrorCode, enumReportType.rtError);
            }
            catch (System.Exception ee)
            {
                LogMsg("删除图层要素失败:" + ee.Message, enumReportType.rtError);
            }
        }

        /// <summary>
        /// 导出字段
        /// </summary>
        /// <param name="lyr"></param>
        /// <returns></returns>
        private IFields ExportFields(ClsLayerBase lyr)
        {
            // Field order is OBJECTID, then Shape with m_SpatialRef, then the table-structure
            // fields in file order. It returns null when the Shape field cannot be made, for
            // example for an unrecognized geometry type, and CreateFeatureClass then logs the
            // failure.
            try
            {
                if (lyr == null) { return null; }

                string attriTable = lyr.m_AttriName;
                string sType = lyr.m_GeomType;
                IFields pFields = new FieldsClass();
                IFieldsEdit pFieldsEdit = (IFieldsEdit)pFields;
                IField pField = null;
                //生成OID字段
                pField = CreateOIDField("OBJECTID");
                if (pField == null)
                {
                    return null;
                }
                pFieldsEdit.AddField(pField);
                //生成SHAPE字段
                pField = CreateShapeField("Shape", sType, m_SpatialRef);
                if (pField == null)
                {
                    return null;
                }
                pFieldsEdit.AddField(pField);
                // A layer whose table has no structure entry gets only the OBJECTID and Shape
                // fields here.
                if (m_DicLayerFields.ContainsKey(attriTable))
                {
                    foreach (MyField myField in m_DicLayerFields[attriTable])
                    {
                        // Fields whose conversion returns null are left out.
                        pField = myField.ToESRIField();
                        if (pField != null)
                        {
                            pFieldsEdit.AddField(pField);
                        }
                    }
                }
                return pFields;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 创建ObjectID字段类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private IField CreateOIDField(string name)
        {
            // Creates an object-ID field with the given name, or returns null on failure.
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = (IFieldEdit)pField;
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                pFieldEdit.Name_2 = name;

                return pField;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 构建几何类型字段
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="pSR"></param>
        /// <returns></returns>
        private IField CreateShapeField(string name, string type, ISpatialReference pSR)
        {
            // Sets the geometry type from the layer's type text: POINT gives point, LINE polyline,
            // and POLYGON and ANNOTATION polygon. Any other text returns null.
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = (IFieldEdit)pField;
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                IGeometryDef pGDef = new GeometryDef();
                IGeometryDefEdit pGDefEdit = (IGeometryDefEdit)pGDef;
                // The Shape field carries the spatial reference passed in, which is m_SpatialRef
                // for every layer.
                pGDefEdit.SpatialReference_2 = pSR;
                pGDefEdit.GridCount_2 = 1;
                pGDefEdit.set_GridSize(0, 0);
                pFieldEdit.GeometryDef_2 = pGDef;
                switch (type)
                {
                    case "POINT":
                        pGDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                        break;
                    case "LINE":
                        pGDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
                        break;
                    case "POLYGON":
                        pGDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                    case "ANNOTATION":
                        pGDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                    default:
                        return null;
                }
                pFieldEdit.Name_2 = name;
                return pField;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="pFWS"></param>
        /// <param name="pFDS"></param>
        /// <param name="pFields"></param>
        /// <param name="FCName"></param>
        /// <param name="GeomFieldName"></param>
        /// <param name="ConfigKeyWords"></param>
        /// <returns></returns>
        private IFeatureClass CreateFeatureClass(IFeatureWorkspace pFWS, IFeatureDataset pFDS, IFields pFields, string FCName, string GeomFieldName, string ConfigKeyWords)
        {
            // Creates a simple feature class in the dataset when one is given, otherwise in the
            // workspace. A failure is logged and gives null.
            try
            {
                if (pFDS != null)
                {
                    return pFDS.CreateFeatureClass(FCName, pFields, null, null, esriFeatureType.esriFTSimple, GeomFieldName, ConfigKeyWords);
                }
                else
                {
                    return pFWS.CreateFeatureClass(FCName, pFields, null, null, esriFeatureType.esriFTSimple, GeomFieldName, ConfigKeyWords);
                }
            }
            catch (System.Exception ee)
            {
                LogMsg(FCName + "创建失败：" + ee.Message, enumReportType.rtError);
                return null;
            }
        }
        /// <summary>
        /// 创建要素数据集
        /// </summary>
        /// <param name="pFWS"></param>
        /// <param name="sFeatureDatasetName"></param>
        /// <param name="pSR"></param>
        /// <returns></returns>
        private IFeatureDataset CreateFeatureDataset(IFeatureWorkspace pFWS, string sFeatureDatasetName, ISpatialReference pSR)
        {
            // Opens the named dataset, or creates it with pSR when opening throws. An existing
            // dataset keeps its own spatial reference.
            try
            {
                IFeatureDataset pDataset = null;
                try
                {
                    pDataset = pFWS.OpenFeatureDataset(sFeatureDatasetName);
                }
                catch
                {
                    // A create failure falls through to the outer catch, which logs and returns
                    // null.
                    pDataset = pFWS.CreateFeatureDataset(sFeatureDatasetName, pSR);
                }
                return pDataset;
            }
            catch (System.Exception ee)
            {
                LogMsg(ee.Message, enumReportType.rtError);
                return null;
            }
        }
        /// <summary>
        /// 导出空间参考
        /// </summary>
        /// <param name="coordUnit"></param>
        /// <param name="scale"></param>
        /// <param name="Meridinan"></param>
        /// <param name="hasZoneNum"></param>
        /// <returns></returns>
        private ISpatialReference ExportSpatialReference(esriUnits coordUnit, double scale, int Meridinan, bool hasZoneNum)
        {
            // Decimal degrees give a Xian 1980 geographic system. Otherwise scale 50000 uses the
            // 6-degree table, where meridian m is zone (m + 3) / 6 (117 → 20), and any other scale
            // uses the 3-degree table, where m is zone m / 3 (117 → 39). hasZoneNum chooses the
            // zone-numbered system over the central-meridian one. A matched case also sets
            // m_ZoneNum, and an unmatched meridian gives an unknown coordinate system.
            bool unknownProj = false;
            ISpatialReference pSpatialRef = null;
            ISpatialReferenceFactory pSRFac = new SpatialReferenceEnvironment();
            // Every matched case replaces this value, and unmatched meridians never use it.
            esriSRProjCS4Type projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_102E;
            // The geographic branch does not touch m_ZoneNum.
            if (coordUnit == esriUnits.esriDecimalDegrees)
            {
                pSpatialRef = pSRFac.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Xian1980);
            }
            else
            {
                if (scale == 50000)
                {
                    //6度带
                    {
                        // Meridians 75 to 135 in steps of 6 are matched, to zones 13 to 23.
                        switch (Meridinan)
                        {
                            case 75:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_13;//2327
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_75E;//2338
                                }
                                m_ZoneNum = 13;
                                break;
                            case 81:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_14;//2328
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_81E;//2339
                                }
                                m_ZoneNum = 14;
                                break;
                            case 87:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_15;//2329
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_87E;//2340
                                }
                                m_ZoneNum = 15;
                                break;
                            case 93:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_16;//2330
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_93E;//2341
                                }
                                m_ZoneNum = 16;
                                break;
                            case 99:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_17;//2331
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_99E;//2342
                                }
                                m_ZoneNum = 17;
                                break;
                            case 105:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_18;//2332
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_105E;//2343
                                }
                                m_ZoneNum = 18;
                                break;
                            case 111:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_19;//2333
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_111E;//2344
                                }
                                m_ZoneNum = 19;
                                break;
                            case 117:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_20;//2334
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_117E;//2345
                                }
                                m_ZoneNum = 20;
                                break;
                            case 123:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_21;//2335
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_123E;//2346
                                }
                                m_ZoneNum = 21;
                                break;
                            case 129:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_22;//2336
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_129E;//2347
                                }
                                m_ZoneNum = 22;
                                break;
                            case 135:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_Zone_23;//2337
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_GK_CM_135E;//2348
                                }
                                m_ZoneNum = 23;
                                break;
                            default:
                                unknownProj = true;
                                break;
                        }
                    }
                }
                else
                {
                    //3度带
                    {
                        // Meridians 75 to 135 in steps of 3 are matched, to zones 25 to 45.
                        switch (Meridinan)
                        {
                            case 75:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_25;//2349
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_75E;//2370
                                }
                                m_ZoneNum = 25;
                                break;
                            case 78:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_26;//2350
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_78E;//2371
                                }
                                m_ZoneNum = 26;
                                break;
                            case 81:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_27;//2351
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_81E;//2372
                                }
                                m_ZoneNum = 27;
                                break;
                            case 84:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_28;//2352
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_84E;//2373
                                }
                                m_ZoneNum = 28;
                                break;
                            case 87:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_29;//2353
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_87E;//2374
                                }
                                m_ZoneNum = 29;
                                break;
                            case 90:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_30;//2354
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_90E;//2375
                                }
                                m_ZoneNum = 30;
                                break;
                            case 93:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_31;//2355
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_93E;//2376
                                }
                                m_ZoneNum = 31;
                                break;
                            case 96:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_32;//2356
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_96E;//2377
                                }
                                m_ZoneNum = 32;
                                break;
                            case 99:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_33;//2357
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_99E;//2378
                                }
                                m_ZoneNum = 33;
                                break;
                            case 102:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_34;//2358
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_102E;//2379
                                }
                                m_ZoneNum = 34;
                                break;
                            case 105:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_35;//2359
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_105E;//2380
                                }
                                m_ZoneNum = 35;
                                break;
                            case 108:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_36;//2360
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_108E;//2381
                                }
                                m_ZoneNum = 36;
                                break;
                            case 111:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_37;//2361
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_111E;//2382
                                }
                                m_ZoneNum = 37;
                                break;
                            case 114:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_38;//2362
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_114E;//2383
                                }
                                m_ZoneNum = 38;
                                break;
                            case 117:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_39;//2363
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_117E;//2384
                                }
                                m_ZoneNum = 39;
                                break;
                            case 120:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_40;//2364
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_120E;//2385
                                }
                                m_ZoneNum = 40;
                                break;
                            case 123:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_41;//2365
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_123E;//2386
                                }
                                m_ZoneNum = 41;
                                break;
                            case 126:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_42;//2366
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_126E;//2387
                                }
                                m_ZoneNum = 42;
                                break;
                            case 129:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_43;//2367
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_129E;//2388
                                }
                                m_ZoneNum = 43;
                                break;
                            case 132:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_44;//2368
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_132E;//2389
                                }
                                m_ZoneNum = 44;
                                break;
                            case 135:
                                if (hasZoneNum)
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_Zone_45;//2369
                                }
                                else
                                {
                                    projCS = esriSRProjCS4Type.esriSRProjCS_Xian1980_3_Degree_GK_CM_135E;//2390
                                }
                                m_ZoneNum = 45;
                                break;
                            default:
                                unknownProj = true;
                                break;
                        }
                    }
                }
                // ExecuteImport checks for this type to decide whether to fall back to the header
                // values.
                if (unknownProj)
                {
                    pSpatialRef = new UnknownCoordinateSystem();
                }
                else
                {
                    pSpatialRef = pSRFac.CreateProjectedCoordinateSystem((int)projCS);
                }
            }
            // Every result, geographic, projected or unknown, gets high precision, XY resolution
            // 1e-6 and tolerance 1e-5.
            IControlPrecision2 pCP = pSpatialRef as IControlPrecision2;
            pCP.IsHighPrecision = true;
            ISpatialReferenceResolution pSRResolution = pSpatialRef as ISpatialReferenceResolution;
            pSRResolution.set_XYResolution(true, 1e-06);
            ISpatialReferenceTolerance pSRTolerance = pSpatialRef as ISpatialReferenceTolerance;
            pSRTolerance.XYTolerance = 1e-05;
            return pSpatialRef;
        }

        /// <summary>
        /// Exact, case-sensitive lookup by layer name. Returns null when absent.
        /// </summary>
        private ClsLayerBase GetLayerFromAttriTableName(string sAttriTable)
        {
            if (m_DicLayers.ContainsKey(sAttriTable))
            {
                return m_DicLayers[sAttriTable];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Selects the prefix LogMsg puts on a message.
        /// </summary>
        private enum enumReportType
        {
            rtInform,
            rtError,
            rtWarning
        };

        /// <summary>
        /// Prefixes the type, so an error "x" goes out as "错误||x". With no subscriber the message
        /// is dropped.
        /// </summary>
        private void LogMsg(string msg, enumReportType type)
        {
            if (eventLogMsg != null)
            {
                if (type == enumReportType.rtError)
                {
                    eventLogMsg("错误||" + msg);
                }
                else if (type == enumReportType.rtInform)
                {
                    eventLogMsg("消息||" + msg);
                }
                else if (type == enumReportType.rtWarning)
                {
                    eventLogMsg("警告||" + msg);
                }
            }
        }

        /// <summary>
        /// Returns the next non-blank line, trimmed. At the end of the file it returns false and
        /// line is null.
        /// </summary>
        private bool ReadLine(out string line)
        {
            while ((line = m_StreamReader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private double ToDouble(string str)
        {
            try
            {
                return Convert.ToDouble(str);
            }
            catch
            {
                return Double.NaN;
            }
        }

        /// <summary>
        /// Clears and refills the caller's reused list with trimmed pieces, for example "a, b,,c"
        /// gives ["a", "b", "", "c"]. An empty string gives one empty piece.
        /// </summary>
        private void GetSubString(string str, char delimiter, IList<string> strList)
        {
            strList.Clear();
            string[] SubStrArry = str.Split(delimiter);
            int nCount = SubStrArry.GetLength(0);
            for (int i = 0; i < nCount; i++)
            {
                strList.Add(SubStrArry[i].Trim());
            }
        }

        /// <summary>
        /// Same split as GetSubString, but the pieces are returned untrimmed in a new array.
        /// </summary>
        private string[] GetSubString1(string str, char delimiter)
        {
            string[] SubStrArry = str.Split(delimiter);
            return SubStrArry;
        }


        /// <summary>
        /// Clears and refills the caller's reused list with one number per piece, using NaN where a
        /// piece does not parse.
        /// </summary>
        private void GetSubDouble(string str, char delimiter, IList<double> dblList)
        {
            dblList.Clear();
            string[] SubStrArry = str.Split(delimiter);
            int nCount = SubStrArry.GetLength(0);
            for (int i = 0; i < nCount; i++)
            {
                dblList.Add(ToDouble(SubStrArry[i]));
            }
        }

        /// <summary>
        /// Returns -1 for text that is not a whole number, for example "12.5" or "abc".
        /// </summary>
        private int ToInteger32(string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        private void ClearResource()
        {
            // Closes the file, empties and drops every geometry and definition dictionary, and
            // forces a garbage collection. DicDH, the topology tallies and Errors are left in
            // place for RecError. Any failure here is ignored.
            try
            {
                if (m_StreamReader != null)
                {
                    m_StreamReader.Close();
                    m_StreamReader.Dispose();
                    m_StreamReader = null;
                }

                m_DicLayers.Clear();
                m_DicLayers = null;
                m_DicLayerFields.Clear();
                m_DicLayerFields = null;
                m_DicPoints.Clear();
                m_DicPoints = null;
                m_DicLines.Clear();
                m_DicLines = null;
                m_DicPolygons.Clear();
                m_DicPolygons = null;
                m_DicAnnos.Clear();
                m_DicAnnos = null;
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 开始编辑会话，调入工作空间
        /// </summary>
        private bool StartEditing()
        {
            // Starts a non-undo edit session on the workspace if none is running, closes any open
            // edit operation, and opens a fresh one. A failure is logged and the inserts then run
            // without it.
            try
            {
                IWorkspaceEdit2 pWSEdit2 = m_FeatWork as IWorkspaceEdit2;
                if (!pWSEdit2.IsBeingEdited())
                {
                    pWSEdit2.StartEditing(false);
                }
                // Ending an open operation first lets a new one begin for this table.
                if (pWSEdit2.IsInEditOperation)
                {
                    pWSEdit2.StopEditOperation();
                }
                pWSEdit2.StartEditOperation();
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("开始编辑会话失败：" + ee.Message, enumReportType.rtError);
                return false;
            }
        }

        /// <summary>
        /// 停止编辑会话
        /// </summary>
        private bool StopEditing()
        {
            // Ends the open edit operation and then saves and stops the session. A failure is
            // logged and returns false.
            try
            {
                IWorkspaceEdit2 pWSEdit2 = m_FeatWork as IWorkspaceEdit2;

                if (pWSEdit2.IsInEditOperation)
                {
                    pWSEdit2.StopEditOperation();
                }
                if (pWSEdit2.IsBeingEdited())
                {
                    pWSEdit2.StopEditing(true);
                }
                return true;
            }
            catch (System.Exception ee)
            {
                LogMsg("结束编辑会话失败：" + ee.Message, enumReportType.rtError);
                return false;
            }
        }

        /// <summary>
        /// 记录vct的带号
        /// </summary>
        /// <param name="x">x坐标</param>
        private void RecDH(ref double x)
        {
            // Truncates x and counts it under its zone key. 39512345.7 gives "39512345" and key
            // "39"; 512345.7 gives "512345" and key "". Any integer part whose text is not 8
            // characters long goes under "".
            strN = ((int)x).ToString();
            if (strN.Length == 8)
            {
                strN = strN.Substring(0, 2);
            }
            else
            {
                strN = "";
            }
            // The first occurrence creates the key at 0, so the increment below makes it 1.
            if (!DicDH.ContainsKey(strN))
            {
                DicDH.Add(strN, 0);
            }
            DicDH[strN]++;
        }

        #region 带编号的要素分类处理

        /// <summary>
        /// 记录拓扑1不满足情况
        /// </summary>
        /// <param name="polyBSM">面标识码</param>
        /// <param name="polyYSDM">面代码</param>
        /// <param name="lineBSM">线标识码</param>
        private void RecTopo1(int polyBSM, string polyYSDM, int lineBSM)
        {
            // For three polygon codes, checks that each referenced line carries the matching line
            // code: 2001010100 needs 2001040000, 1000600100 needs 1000600200, and 2006010100 needs
            // 2006020100. Separators (0), reversed references and unknown lines are not checked,
            // and other polygon codes are ignored. Exceptions are swallowed.
            try
            {
                string lineYSDM = string.Empty;
                // Lines must already be in m_DicLines, which holds because ReadVCTLine runs before
                // ReadVCTPolygon.
                if ((lineBSM <= 0) || (!m_DicLines.ContainsKey(lineBSM)))
                {
                    return;
                }
                lineYSDM = m_DicLines[lineBSM].YSDM;//线的要素代码

                //拓扑要求：一个面的要素代码为2001010100，组成该面的线的要素代码为2001040000
                string sFeaCode;
                List<int> tmpList;

                // The polygon code is the whole trimmed line, compared exactly.
                if (polyYSDM == "2001010100")
                {
                    //地类图斑
                    sFeaCode = "地类图斑更新(DLTBGX)";
                    if (lineYSDM != "2001040000")
                    {
                        //判断是否存在
                        if (DicTopo1Err.ContainsKey(sFeaCode))
                        {
                            // A polygon is counted only if it is not already in the stored list,
                            // so several bad lines of one listed polygon count once.
                            if (!DicTopo1BSM[sFeaCode].Contains(polyBSM))
                            {
                                DicTopo1Err[sFeaCode]++;
                                // At most MaxTopoErrBSMCount identifiers are kept for the report,
                                // while the count keeps growing.
                                if (DicTopo1BSM[sFeaCode].Count < MaxTopoErrBSMCount)
                                {
                                    DicTopo1BSM[sFeaCode].Add(polyBSM);
                                }
                            }
                        }
                        else
                        {
                            DicTopo1Err.Add(sFeaCode, 1);
                            tmpList = new List<int>();
                            tmpList.Add(polyBSM);
                            DicTopo1BSM.Add(sFeaCode, tmpList);
                        }
                    }
                }
                else if (polyYSDM == "1000600100")
                {
                    //行政区
                    sFeaCode = "行政区更新(XZQGX)";
                    if (lineYSDM != "1000600200")
                    {
                        //判断是否存在
                        if (DicTopo1Err.ContainsKey(sFeaCode))
                        {
                            if (!DicTopo1BSM[sFeaCode].Contains(polyBSM))
                            {
                                DicTopo1Err[sFeaCode]++;
                                if (DicTopo1BSM[sFeaCode].Count < MaxTopoErrBSMCount)
                                {
                                    DicTopo1BSM[sFeaCode].Add(polyBSM);
                                }
                            }
                        }
                        else
                        {
                            DicTopo1Err.Add(sFeaCode, 1);
                            tmpList = new List<int>();
                            tmpList.Add(polyBSM);
                            DicTopo1BSM.Add(sFeaCode, tmpList);
                        }
                    }
                }
                else if (polyYSDM == "2006010100")
                {
                    //宗地
                    sFeaCode = "宗地更新(ZDGX)";
                    if (lineYSDM != "2006020100")
                    {
                        //判断是否存在
                        if (DicTopo1Err.ContainsKey(sFeaCode))
                        {
                            if (!DicTopo1BSM[sFeaCode].Contains(polyBSM))
                            {
                                DicTopo1Err[sFeaCode]++;
                                if (DicTopo1BSM[sFeaCode].Count < MaxTopoErrBSMCount)
                                {
                                    DicTopo1BSM[sFeaCode].Add(polyBSM);
                                }
                            }
                        }
                        else
                        {
                            DicTopo1Err.Add(sFeaCode, 1);
                            tmpList = new List<int>();
                            tmpList.Add(polyBSM);
                            DicTopo1BSM.Add(sFeaCode, tmpList);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 报告带带号存在的差异提示
        /// </summary>
        public void RecError()
        {
            // Reports three things: mixed zone keys, a single zone key that differs from
            // m_ZoneNum, and each topology tally. The first two also go into Errors. Exceptions
            // are swallowed.
            try
            {
                // More than one key means mixed data. Example: {"39": 600, "": 400} gives a total
                // of 1000, so zone 39 is 60% and the data without a zone is the remainder, 40%.
                if (DicDH.Count > 1)
                {
                    bool hasdq = false;
                    // The empty key marks coordinates that have no zone prefix.
                    if (DicDH.ContainsKey(""))
                    {
                        hasdq = true;
                    }
                    List<string> MultiProj = new List<string>();
                    List<double> MultiProjPer = new List<double>();
                    long TotalCount = 0;
                    // TotalCount includes the empty key, so the zone shares sum to the
                    // zone-prefixed fraction only.
                    foreach (KeyValuePair<string, long> k1 in DicDH)
                    {
                        TotalCount += k1.Value;
                        if (k1.Key != "")
                        {
                            MultiProj.Add(k1.Key);
                        }
                    }
                    // Keys are sorted as text, which for the two-digit keys matches numeric order.
                    MultiProj.Sort();
                    StringBuilder sb = new StringBuilder();
                    long tmpCount = 0;
                    double tmpDou = 0.0;
                    double perTotal = 0.0;
                    for (int i = 0; i < MultiProj.Count; i++)
                    {
                        tmpCount = DicDH[MultiProj[i]];
                        // Each share is rounded to two decimal places, for example 1 of 3 gives
                        // 33.33.
                        tmpDou = Math.Round(tmpCount * 1.0 / TotalCount * 100, 2);
                        perTotal += tmpDou;
                        MultiProjPer.Add(tmpDou);
                        sb.Append(MultiProj[i]);
                        sb.Append("，");
                    }
                    if (sb.Length > 0)
                    {
                        // Removes the final "，" separator, a single character.
                        sb.Length -= 1;
                    }
                    string tmpStr = sb.ToString();
                    sb.Length = 0;
                    if (hasdq)
                    {
                        sb.Append("VCT中既包含带带号（" + tmpStr + "）的数据，又包含不带带号的数据，其中");
                    }
                    else
                    {
                        sb.Append("VCT中既包含多个带号（" + tmpStr + "）的数据，其中");
                    }
                    for (int i = 0; i < MultiProj.Count; i++)
                    {
                        sb.Append(MultiProj[i]);
                        sb.Append("带数据所占比例为");
                        sb.Append(MultiProjPer[i]);
                        sb.Append("%，");
                    }
                    // Rounding can push the summed shares just past 100. Capping keeps the
                    // remainder from going negative.
                    if (perTotal > 100.0)
                    {
                        perTotal = 100.0;
                    }
                    if (hasdq)
                    {
                        sb.Append("不带带号的数据所占比例为" + Math.Round(100 - perTotal, 2) + "%。");
                    }
                    else
                    {
                        // Drops the last "，" before the closing full stop.
                        sb.Length -= 1;
                        sb.Append("。");
                    }
                    Errors.Add(new ErrorObj("VCT数据错误", sb.ToString()));
                    LogMsg(sb.ToString(), enumReportType.rtError);//入库之前的带带号消息

                }
                // m_ZoneNum comes from the spatial reference actually chosen, and is 0 if no
                // meridian case matched.
                if (DicDH.Count == 1 && !DicDH.ContainsKey(""))
                {//只有一个带带号，且该带号不为空
                    foreach (string s1 in DicDH.Keys)
                    {
                        if (s1 != m_ZoneNum.ToString())
                        {
                            string s2 = string.Format("中央经线所在带号与实际坐标数据的带号不匹配，前者为{0}，后者为{1}", m_ZoneNum, s1);
                            Errors.Add(new ErrorObj("VCT数据错误", s2));
                            LogMsg(s2, enumReportType.rtError);
                        }
                    }
                }
                //记录拓扑存在的错误
                long val;
                // Each class label is logged with its count, then up to ten identifiers, then
                // "..." when more polygons were counted than listed.
                foreach (string fname in DicTopo1Err.Keys)
                {
                    val = DicTopo1Err[fname];
                    string sLog = fname + "存在不符合TOPO1描述的要素" + val + "个";
                    string sBSM = string.Empty;
                    bool bMore = false;
                    if (DicTopo1BSM.ContainsKey(fname))
                    {
                        // bMore is true when the count exceeds the identifiers kept, for example
                        // 15 counted with 10 listed.
                        bMore = val > DicTopo1BSM[fname].Count;
                        foreach (int bsm in DicTopo1BSM[fname])
                        {
                            sBSM = sBSM + bsm.ToString() + ",";
                        }
                    }
                    // An empty list leaves the message with the count alone.
                    if (sBSM.Length > 1)
                    {
                        sBSM = sBSM.TrimEnd(new char[] { ',' });
                        sLog = sLog + ",标识码有" + sBSM;
                        if (bMore)
                        {
                            sLog = sLog + "...";
                        }
                    }
                    LogMsg(sLog, enumReportType.rtError);
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
