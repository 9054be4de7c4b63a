/*
 * Exports a set of named feature classes into one GB2312 text file in VCT layout: a header, a
 * feature-code list, table structures, then point, line, polygon and annotation geometry sections,
 * and finally an attribute section. ExecuteWrite drives these sections in a fixed order over one
 * shared StreamWriter. Attribute rows, polygon records and annotation attribute rows are buffered
 * in temporary files and copied into the main file once their section is reached. Polygon rings
 * are written as line records while the line section is still open. Boundary line layers are
 * cached in dictionaries there, so the polygon section can rebuild each polygon from the codes of
 * its bounding lines. The bsm counters, the matching tolerances derived from the header's
 * coordinate system and a temporary file geodatabase all live in instance fields, so each section
 * depends on the ones that ran before it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using System.IO;
using valralia.XMLConfig.StdLyr;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataManagementTools;

namespace UpdateVCT
{
    public class VCTWriter
    {
        /// <summary>
        /// The char form joins the feature-code columns and the "name,count" table headers, and
        /// matches the "Separator:," line written into the header.
        /// </summary>
        private const char m_cSeparator = ',';
        private const string m_sSeparator = ",";

        /// <summary>
        /// All main-file output goes through WriteLine and Flush on this writer. Init opens it and
        /// Finish closes it and sets it to null, so the section writers work only between those two
        /// calls.
        /// </summary>
        private System.IO.StreamWriter m_VctWriter = null;
        /// <summary>
        /// Temporary file geodatabase created by WriteVCTPolygon to hold geoprocessing outputs such
        /// as the Identity and PolygonToLine results. Finish releases it and deletes its whole
        /// folder.
        /// </summary>
        private IWorkspace m_TmpWorkspace = null;
        /// <summary>
        /// Standard layer definitions loaded from dbstructure.xml in Init. Every writer takes
        /// aliases, layer types and the ordered field list from here, and a table name missing from
        /// m_DicStdLayers makes the dictionary lookup throw inside that writer.
        /// </summary>
        LayerStruct LayerStructGX;

        /// <summary>
        /// Running counter for generated bsm values. It supplies ids when ResetBSM is on, and in
        /// every mode it supplies the ids of interior ring lines and of PolygonToLine lines. It
        /// starts at 10000000 and Init sets it to 1 only when ResetBSM is on; otherwise it is never
        /// rewound, so a second export on the same instance continues where the first ended.
        /// </summary>
        private int m_nStartBsm = 10000000;
        private bool m_bAllPolyToLine = false;

        private bool m_bResetBSM = false;
        private bool m_bCreateTopoLine = false;
        /// <summary>
        /// When true, DLTBGX, ZDGX and XZQGX are not written from their own rings. They are rebuilt
        /// in the polygon section from the boundary lines cached during the line section. When
        /// false, every polygon layer goes through write_pdt_kfyq_jbnt.
        /// </summary>
        public bool StrictTopo = true;
        /// <summary>
        /// Caps the log messages per error kind within one layer, so a layer with thousands of
        /// missing codes logs about thirty lines while still counting and skipping every bad
        /// feature.
        /// </summary>
        int MaxErrCount = 30;
        /// <summary>
        /// Highest line bsm seen so far, raised by writepolyline and both InitLineClass overloads.
        /// When ResetBSM is off, write_pdt_kfyq_jbnt numbers exterior ring lines as
        /// ++m_nMaxLineBSM, so ring ids continue above the codes of the line layers written before
        /// them. Example: if the largest line code read was 850, the next exterior ring gets 851.
        /// </summary>
        private int m_nMaxLineBSM = 1;

        /// <summary>
        /// Distance threshold for comparing line endpoints in IsPointEqual and IsPointOnLine.
        /// WriteVCTHead sets 0.01 for projected data and 1e-10 for geographic data; any other
        /// coordinate system keeps the current value.
        /// </summary>
        private double m_Tolerance = 0.01;
        /// <summary>
        /// Search radius for the GetPartIndex hit test against polygon boundaries. WriteVCTHead
        /// sets 1 for projected data and 0.001 for geographic data.
        /// </summary>
        private double m_SearchRadium = 0.001;

        /// <summary>
        /// Line caches for the three boundary line layers, filled by the six-argument InitLineClass
        /// during the line section and keyed by line bsm. Each LineFeat holds the endpoints that
        /// GroupOIDs chains into rings. WriteVCTPolygon clears these caches once the polygons are
        /// written.
        /// </summary>
        private IDictionary<int, LineFeat> m_dicXZQJXGX = null;
        private IDictionary<int, LineFeat> m_dicDLJXGX = null;
        private IDictionary<int, LineFeat> m_dicJZXGX = null;
        /// <summary>
        /// Maps from a polygon's stored code, as read from a boundary line's left and right polygon
        /// fields, to the bsm of every line that names that code. InitPolyClass_ looks each polygon
        /// up here and removes the entry after writing it.
        /// </summary>
        private IDictionary<int, IList<int>> m_dicXZQBSM = null;
        private IDictionary<int, IList<int>> m_dicDLTBBSM = null;
        private IDictionary<int, IList<int>> m_dicZDBSM = null;

        /// <summary>
        /// 将所有图斑转成线
        /// </summary>
        public bool AllPolyToLine
        {
            set { m_bAllPolyToLine = value; }
        }

        /// <summary>
        /// 是否重晰编号（编号从1开始），默认不开启
        /// </summary>
        public bool ResetBSM
        {
            get { return m_bResetBSM; }
            // Read by Init and by every attribute builder. When on, the first attribute column and
            // the record id of each written feature come from m_nStartBsm instead of the stored
            // value.
            set { m_bResetBSM = value; }
        }

        /// <summary>
        /// 是否生成拓扑线，默认不生成
        /// </summary>
        public bool CreateTopoLine
        {
            get { return m_bCreateTopoLine; }
            set { m_bCreateTopoLine = value; }
        }

        public delegate void LogMessageHandler(string msg);
        /// <summary>
        /// Receives every progress and error message through LogMsg. With no subscriber the
        /// messages are dropped, and failures show only as a false return from ExecuteWrite.
        /// </summary>
        public event LogMessageHandler eventLogMsg;

        /// <summary>
        /// 临时文件夹路径
        /// </summary>
        public string TemporaryDirectory
        {
            get { return m_strTmpDirectory; }
            // A path that does not exist is ignored and the previous value is kept. While the
            // value stays empty, Init and the temporary geodatabase creators use the system
            // temporary folder.
            set { if (System.IO.Directory.Exists(value)) m_strTmpDirectory = value; }
        }
        string m_strTmpDirectory = string.Empty;

        /// <summary>
        /// FieldName Mapping
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DicFieldMap
        {
            get { return m_dicFieldMap; }
            // Per table, maps standard field names to the names actually present in the source
            // class. Only writers that call GetFieldIndexes honour it; a field without an entry is
            // looked up under its standard name. Example: an entry A to B for DLTBGX makes
            // standard field A read from column B. A null map is accepted.
            set { m_dicFieldMap = value; }
        }
        Dictionary<string, Dictionary<string, string>> m_dicFieldMap = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 提取时的过滤SQL语句
        /// </summary>
        public Dictionary<string, string> DicFilter
        {
            get { return m_DicFilter; }
            // Per-table where clause. Writers that build a QueryFilter apply it to both
            // FeatureCount and Search, so the totals in their logs are filtered totals. The
            // annotation writer and the PolygonToLine- and Identity-based paths read all features.
            set { m_DicFilter = value; }
        }
        private Dictionary<string, string> m_DicFilter = new Dictionary<string, string>();

        /// <summary>
        /// Runs the export steps in a fixed order and returns false at the first step that fails,
        /// after that step has logged why. The order matters: the line section caches the boundary
        /// lines that the polygon section consumes, the polygon section writes LineEnd, and the
        /// attribute buffer can only be copied in after every writer has added its rows. Finish,
        /// which closes the output and deletes the temporary geodatabase, runs only on full
        /// success.
        /// </summary>
        public bool ExecuteWrite(Dictionary<string, IFeatureClass> GXOrGXGC, string strVctPath)
        {
            LogMsg("正在导出：" + strVctPath);
            DateTime dt = System.DateTime.Now;

            // A null or empty set writes nothing and opens no files, because Init has not run yet.
            if (GXOrGXGC == null || GXOrGXGC.Count == 0)
            {
                return false;
            }

            //初始化VCT
            if (!Init(strVctPath))
            {
                return false;
            }

            //输出VCTHEAD部分
            if (!WriteVCTHead(GXOrGXGC))
            {
                return false;
            }

            //输出FEATURECODE部分
            if (!WriteVCTFeatureCode(GXOrGXGC))
            {
                return false;
            }

            //输出TableStructure部分
            if (!WriteVCTTableStructure(GXOrGXGC))
            {
                return false;
            }

            //导出Point部分
            if (!WriteVCTPoint(GXOrGXGC))
            {
                return false;
            }

            //导出Line部分
            if (!WriteVCTLine(GXOrGXGC))
            {
                return false;
            }

            //导出Polygon部分
            if (!WriteVCTPolygon(GXOrGXGC))
            {
                return false;
            }

            //导出Annotation部分
            if (!WriteVCTAnnotation(GXOrGXGC))
            {
                return false;
            }

            //导出属性部分
            if (!WriteVCTAttribute())
            {
                return false;
            }

            // The return value of Finish is not checked, so a failure to delete the temporary
            // geodatabase still ends in a true result.
            Finish();

            TimeSpan span = System.DateTime.Now - dt;
            LogMsg("\r\n-------------------------------------------------------------------------------");
            LogMsg(string.Format("导出完成,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));

            return true;
        }

        #region "初始化、获取VCT头文件"

        /// <summary>
        /// Set by AddZJ as soon as any annotation attribute row is buffered. WriteVCTAttribute
        /// emits the shared ZJ table only when it is true.
        /// </summary>
        private bool m_HasZJ = false;
        /// <summary>
        /// Side buffers opened by Init. Attribute rows, polygon records and annotation attribute
        /// rows go here while the geometry sections stream into m_VctWriter. WriteFile later copies
        /// each buffer into the main file at its section.
        /// </summary>
        StreamWriter m_AttrWriter = null;
        StreamWriter m_PolygonWriter = null;
        StreamWriter m_ZJWriter = null;
        /// <summary>
        /// Paths of those buffers, kept so WriteFile can read them back after the writers are
        /// closed. The names are fixed, so each Init overwrites the buffers left by an earlier
        /// export in the same folder.
        /// </summary>
        string AttriPath = string.Empty;
        string PolyPath = string.Empty;
        string ZJPath = string.Empty;

        /// <summary>
        /// 初始化VCT导出引擎
        /// </summary>
        private bool Init(string vctPath)
        {
            try
            {
                LogMsg("正在初始化VCT导出引擎");

                // The target file is overwritten, not appended. It uses GB2312, the same encoding
                // as the buffer files, so copied lines keep their characters.
                m_VctWriter = new StreamWriter(vctPath, false, System.Text.Encoding.GetEncoding("GB2312"));

                //属性文件
                string tmpDirectory = System.IO.Path.GetTempPath();
                if (m_strTmpDirectory != string.Empty)
                    tmpDirectory = m_strTmpDirectory;

                AttriPath = System.IO.Path.Combine(tmpDirectory, "Attribute.txt");
                m_AttrWriter = new StreamWriter(AttriPath, false, System.Text.Encoding.GetEncoding("GB2312"));

                //面文件
                PolyPath = System.IO.Path.Combine(tmpDirectory, "Polygon.txt");
                m_PolygonWriter = new StreamWriter(PolyPath, false, System.Text.Encoding.GetEncoding("GB2312"));

                //注记文件
                ZJPath = System.IO.Path.Combine(tmpDirectory, "ZJ.txt");
                m_ZJWriter = new StreamWriter(ZJPath, false, System.Text.Encoding.GetEncoding("GB2312"));

                // Line counters that drive the periodic flushes in AddAttribute, AddPolygon and
                // AddZJ. They restart at zero for each export.
                attricount = 0;
                polycount = 0;
                zjcount = 0;

                // Only the ResetBSM case rewinds the counter; otherwise it keeps its current
                // value.
                if (m_bResetBSM) m_nStartBsm = 1;

                LayerStructGX = new LayerStruct();
                var appPath = Application.StartupPath;

                // The structure file is looked for under Template first and then next to the
                // executable. If the first is missing, the second path is used without a further
                // existence check.
                string dbstructPath = System.IO.Path.Combine(appPath, "Template\\dbstructure.xml");
                if (!File.Exists(dbstructPath))
                {
                    dbstructPath = System.IO.Path.Combine(appPath, "dbstructure.xml");
                }
                LayerStructGX.InitFromXML(dbstructPath);
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("初始化VCT导出引擎失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Cached header text, built only while empty. A second export on the same instance
        /// therefore reuses the first export's extent, date and coordinate settings, and does not
        /// recompute m_Tolerance or m_SearchRadium.
        /// </summary>
        StringBuilder m_VCTHead = null;
        private bool WriteVCTHead(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            try
            {
                LogMsg("正在导出VCT文件头HeadBegin部分");
                if (m_VCTHead == null || m_VCTHead.Length == 0)
                {
                    m_VCTHead = new StringBuilder();
                    IFeatureClass pFeatureClass = null;

                    string strOtherFC = string.Empty;
                    // Picks the class whose extent and coordinate system describe the whole file.
                    // The first of DLTBGX, ZDGX or XZQGX met in key order wins, not the first in
                    // this list; example: keys JZXGX, ZDGX, DLTBGX stop at ZDGX. If none is
                    // present, strOtherFC ends as the last key seen, so the last class is used.
                    foreach (string strTable in GXOrGXGC.Keys)
                    {
                        if (strTable == "DLTBGX")
                        {
                            pFeatureClass = GXOrGXGC[strTable];
                            break;
                        }
                        else if (strTable == "ZDGX")
                        {
                            pFeatureClass = GXOrGXGC[strTable];
                            break;
                        }
                        else if (strTable == "XZQGX")
                        {
                            pFeatureClass = GXOrGXGC[strTable];
                            break;
                        }
                        strOtherFC = strTable;
                    }
                    if (pFeatureClass == null) pFeatureClass = GXOrGXGC[strOtherFC];

                    m_VCTHead.AppendLine("HeadBegin");
                    m_VCTHead.AppendLine("Datamark:LANDUSE.VCT");
                    m_VCTHead.AppendLine("Version:2.0");
                    // Defaults kept when the spatial reference is neither projected nor
                    // geographic.
                    string strunit = "M";
                    string strmeridian = "120";

                    IGeoDataset pGeoDataset = pFeatureClass as IGeoDataset;
                    IEnvelope pEnv = pGeoDataset.Extent;
                    ISpatialReference pSR = pGeoDataset.SpatialReference;
                    if (pSR is IProjectedCoordinateSystem)
                    {
                        strunit = "M";

                        IProjectedCoordinateSystem prjcs = pSR as IProjectedCoordinateSystem;
                        // The central meridian is truncated to an integer: 117.0 gives "117" and
                        // 114.5 gives "114". Projected data also gets a 0.01 endpoint tolerance
                        // and a hit-test radius of 1 map unit.
                        strmeridian = ((int)prjcs.get_CentralMeridian(true)).ToString();
                        m_Tolerance = 0.01;
                        m_SearchRadium = 1;
                    }
                    else if (pSR is IGeographicCoordinateSystem)
                    {
                        // Geographic data is marked in degrees and gets a much tighter endpoint
                        // tolerance, because coordinate differences are measured in degrees. The
                        // projection, spheroid and parameter lines below are the same whichever
                        // branch ran.
                        strunit = "D";
                        m_Tolerance = 0.0000000001;
                        m_SearchRadium = 0.001;
                    }

                    DateTime dtNow = System.DateTime.Now;

                    m_VCTHead.AppendLine("Unit:" + strunit);
                    m_VCTHead.AppendLine("Dim:2");
                    m_VCTHead.AppendLine("Topo:1");
                    m_VCTHead.AppendLine("Coordinate:M");
                    m_VCTHead.AppendLine("Projection:Gauss-Kruger");
                    m_VCTHead.AppendLine("Spheroid:Krassovesky Spheroid");
                    m_VCTHead.AppendLine("Parameters:6378140,6356755");
                    m_VCTHead.AppendLine("Meridian:" + strmeridian);
                    // Extent values use six decimals, the same precision used for every coordinate
                    // written later.
                    m_VCTHead.AppendLine("MinX:" + pEnv.XMin.ToString("F6"));
                    m_VCTHead.AppendLine("MinY:" + pEnv.YMin.ToString("F6"));
                    m_VCTHead.AppendLine("MaxX:" + pEnv.XMax.ToString("F6"));
                    m_VCTHead.AppendLine("MaxY:" + pEnv.YMax.ToString("F6"));
                    m_VCTHead.AppendLine("Scale:10000");
                    // The date is written as eight digits: a four-digit year, then a zero-padded
                    // month and day.
                    m_VCTHead.AppendLine("Date:" + string.Format("{0:D4}{1:D2}{2:D2}", dtNow.Year, dtNow.Month, dtNow.Day));
                    m_VCTHead.AppendLine("Separator:,");
                    m_VCTHead.AppendLine("HeadEnd");
                }

                // The header is written on every call, even when the cached text is reused.
                m_VctWriter.Write(m_VCTHead.ToString());
                Flush();
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出HeadBegin部分失败：" + ex.Message);
                return false;
            }
        }

        private bool WriteVCTFeatureCode(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            try
            {
                string strContent = string.Empty;
                string strShpName = string.Empty;
                string strDesc = string.Empty;
                string strType = string.Empty;
                LogMsg("正在导出FeatureCodeBegin部分");

                WriteLine("FeatureCodeBegin");
                string ysdm = "";
                // Writes one line per input class, in dictionary order: the YSDMUtil.Tab2YSDM
                // value, the layer alias, the layer type string, three literal zeros, and the
                // table name. Annotation layers name the shared ZJ table instead of their own.
                // Example for DLTBGX: code,alias,type,0,0,0,DLTBGX.
                foreach (string strTable in GXOrGXGC.Keys)
                {
                    ysdm = YSDMUtil.Tab2YSDM(strTable);
                    strContent = ysdm + m_cSeparator;
                    strShpName = strTable;
                    strDesc = LayerStructGX.GetLayerAliasName(strTable);
                    strContent += strDesc + m_cSeparator;
                    strType = LayerStructGX.LayerType2String(strTable);
                    strContent += strType + m_cSeparator;
                    strContent += "0,0,0,";
                    if (strType == "Annotation")
                    {
                        strContent += "ZJ";
                    }
                    else
                    {
                        strContent += strShpName;
                    }
                    WriteLine(strContent);
                }
                WriteLine("FeatureCodeEnd");
                Flush();
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出FeatureCodeBegin部分失败：" + ex.Message);
                return false;
            }
        }

        private bool WriteVCTTableStructure(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            try
            {
                bool bZJ = false;
                string strType = string.Empty;
                LogMsg("正在导出TableStructBegin部分");

                WriteLine("TableStructureBegin");
                // Every non-annotation class gets its own field block, but only the first
                // annotation class writes one, under the name ZJ. All annotation attributes end up
                // in a single ZJ table in the attribute section, so later annotation classes add
                // no block and their rows fall under the first one's field list.
                foreach (string table in GXOrGXGC.Keys)
                {
                    strType = LayerStructGX.LayerType2String(table);
                    if (strType == "Annotation")
                    {
                        if (!bZJ)
                        {
                            WriteFields(table, GXOrGXGC[table], true);
                            bZJ = true;
                        }
                    }
                    else
                    {
                        WriteFields(table, GXOrGXGC[table], false);
                    }
                }
                WriteLine("TableStructureEnd");
                Flush();
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出TableStructBegin部分失败：" + ex.Message);
                return false;
            }
        }

        #endregion

        #region "写点线注记属性"

        private bool WriteVCTPoint(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            try
            {
                DateTime time = DateTime.Now;

                // Point layers are written one after another between the markers. A failing layer
                // logs and returns false from writepoint, but that result is not checked here, so
                // the section still completes.
                WriteLine("PointBegin");
                foreach (string table in GXOrGXGC.Keys)
                {
                    if (LayerStructGX.IsPointLayer(table))
                    {
                        writepoint(table, GXOrGXGC[table]);
                    }
                }

                WriteLine("PointEnd");

                TimeSpan span = DateTime.Now - time;
                LogMsg(string.Format("所有点层导出结束,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出PointBegin失败：" + ex.Message);
                return false;
            }
        }

        private bool WriteVCTLine(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            try
            {
                DateTime time = DateTime.Now;

                // LineEnd is not written here. WriteVCTPolygon writes it after appending the
                // polygon ring lines, so the line section stays open across the two calls.
                WriteLine("LineBegin");
                foreach (string table in GXOrGXGC.Keys)
                {
                    // Besides writing line records, writepolyline fills the boundary line caches
                    // for DLJXGX, XZQJXGX and JZXGX that the polygon section needs. This step must
                    // therefore run before WriteVCTPolygon.
                    if (LayerStructGX.IsLineLayer(table))
                    {
                        writepolyline(table, GXOrGXGC[table]);
                    }
                }

                TimeSpan span = DateTime.Now - time;
                LogMsg(string.Format("所有线层导出结束,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出LineBegin失败：" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Finishes the line section and writes the polygon section in three stages. First, polygon
        /// layers not handled by strict topology write their rings as line records while their
        /// polygon records are buffered. Then LineEnd and PolygonBegin are written and the buffer
        /// is copied in. Finally, with StrictTopo on, the three strict layers are written straight
        /// to the file from the cached boundary lines. Returns false only when the temporary
        /// geodatabase cannot be created.
        /// </summary>
        private bool WriteVCTPolygon(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            DateTime time = DateTime.Now;
            string strMsg = "";
            m_TmpWorkspace = this.CreateTmpFGDB(ref strMsg);
            if (m_TmpWorkspace == null)
            {
                LogMsg(strMsg);
                return false;
            }

            foreach (string table in GXOrGXGC.Keys)
            {
                if (LayerStructGX.IsPolygonLayer(table))
                {
                    // With StrictTopo off, the three strict layers also take this path, so their
                    // polygons are built from their own rings rather than from boundary lines.
                    // With it on, they are left for the later loop.
                    if ((StrictTopo == false) || (table != "DLTBGX" && table != "ZDGX" && table != "XZQGX"))//不重复导出非严格拓扑的图层
                    {
                        write_pdt_kfyq_jbnt(table,GXOrGXGC[table]);
                    }                           
                }
            }

            WriteLine("LineEnd");
            WriteLine("PolygonBegin");
            // The polygon buffer must be closed before WriteFile reopens it for reading. Its
            // content is copied after LineEnd because the ring lines its records reference were
            // already written in the line section.
            m_PolygonWriter.Flush();
            m_PolygonWriter.Close();
            m_PolygonWriter.Dispose();
            m_PolygonWriter = null;
            WriteFile(PolyPath);

            foreach (string table in GXOrGXGC.Keys)
            {
                if (LayerStructGX.IsPolygonLayer(table) && StrictTopo)
                {
                    // Each strict layer is paired with the code-to-lines map and line cache of its
                    // boundary layer. If that boundary layer was not in the input, both are null
                    // and InitPolyClass_ writes only an empty attribute block for the layer.
                    if (table == "DLTBGX") InitPolyClass_(table, GXOrGXGC[table], ref m_dicDLTBBSM, ref m_dicDLJXGX);
                    if (table == "ZDGX") InitPolyClass_(table, GXOrGXGC[table], ref m_dicZDBSM, ref m_dicJZXGX);
                    if (table == "XZQGX") InitPolyClass_(table, GXOrGXGC[table], ref m_dicXZQBSM, ref m_dicXZQJXGX);
                }
            }
            // The line caches are emptied once the polygons are written. The code-to-lines maps
            // keep any entries that no polygon claimed.
            if (m_dicDLJXGX != null) m_dicDLJXGX.Clear();
            if (m_dicXZQJXGX != null) m_dicXZQJXGX.Clear();
            if (m_dicJZXGX != null) m_dicJZXGX.Clear();

            WriteLine("PolygonEnd");
            Flush();
            TimeSpan span = DateTime.Now - time;
            LogMsg(string.Format("所有面层导出结束,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));
            return true;
        }

        private bool WriteVCTAnnotation(Dictionary<string, IFeatureClass> GXOrGXGC)
        {
            DateTime time = DateTime.Now;
            // Annotation geometry goes straight into this section, while each feature's attribute
            // row goes to the ZJ buffer. WriteVCTAttribute appends that buffer later as one table
            // for all annotation layers.
            WriteLine("AnnotationBegin");
            foreach (string table in GXOrGXGC.Keys)
            {
                if (LayerStructGX.IsAnnotationLayer(table))
                {
                    writeannotation(table, GXOrGXGC[table]);
                }
            }
            WriteLine("AnnotationEnd");
            TimeSpan span = DateTime.Now - time;
            LogMsg(string.Format("所有注记层导出结束,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));
            return true;
        }

        private bool WriteVCTAttribute()
        {
            DateTime time = DateTime.Now;
            LogMsg("正在导出属性部分");
            WriteLine("AttributeBegin");

            // The attribute buffer holds one block per layer, in the order the writers ran; each
            // block opens with the table name and closes with TableEnd. Closing the writer first
            // lets WriteFile read it back complete.
            m_AttrWriter.Flush();
            m_AttrWriter.Close();
            m_AttrWriter.Dispose();
            m_AttrWriter = null;
            WriteFile(AttriPath);

            // The ZJ buffer is always closed. Its content and the ZJ/TableEnd wrapper are written
            // only when some annotation row was added, so an export without annotation has no
            // empty ZJ table.
            m_ZJWriter.Flush();
            m_ZJWriter.Close();
            m_ZJWriter.Dispose();
            m_ZJWriter = null;
            if (m_HasZJ)
            {
                WriteLine("ZJ");
                WriteFile(ZJPath);
                WriteLine("TableEnd");
            }

            WriteLine("AttributeEnd");
            Flush();
            TimeSpan span = DateTime.Now - time;
            LogMsg(string.Format("属性部分导出结束,总耗时:{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds));
            return true;
        }
        private int attricount = 0;
        private int polycount = 0;
        private int zjcount = 0;
        /// <summary>
        /// Appends one row to the attribute buffer and flushes the buffer every 10000 rows, which
        /// limits how much output is held in memory during long exports.
        /// </summary>
        private void AddAttribute(string sAttri)
        {
            m_AttrWriter.WriteLine(sAttri);
            attricount++;
            if (attricount == 10000)
            {
                m_AttrWriter.Flush();
                attricount = 0;
            }
        }
        /// <summary>
        /// Appends one line of a polygon record to the polygon buffer. A record takes several calls
        /// in sequence: bsm, code, alias, label point, reference count, then the references.
        /// WriteVCTPolygon copies the buffer into the polygon section.
        /// </summary>
        private void AddPolygon(string sPolygon)
        {
            m_PolygonWriter.WriteLine(sPolygon);
            polycount++;
            if (polycount == 50000)
            {
                m_AttrWriter.Flush();
                polycount = 0;
            }
        }
        /// <summary>
        /// Appends one annotation attribute row and sets m_HasZJ, the only flag WriteVCTAttribute
        /// checks before writing the ZJ table.
        /// </summary>
        private void AddZJ(string sZJ)
        {
            m_ZJWriter.WriteLine(sZJ);
            m_HasZJ = true;
            zjcount++;
            if (zjcount == 50000)
            {
                m_AttrWriter.Flush();
                zjcount = 0;
            }
        }
        /// <summary>
        /// Copies a buffer file into the VCT file line by line, using the same GB2312 encoding.
        /// Errors such as a missing file are logged and swallowed, so the caller still writes its
        /// section markers around whatever was copied.
        /// </summary>
        private void WriteFile(string fileName)
        {
            try
            {
                string str = string.Empty;
                int nCount = 0;
                using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    while ((str = reader.ReadLine()) != null)
                    {
                        WriteLine(str);
                        nCount++;
                        if (nCount == 100000)
                        {
                            Flush();
                        }
                    }
                    Flush();
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogMsg(fileName + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Returns -1 for DBNull and for any failure, including an index of -1 for a missing field
        /// or a value that does not convert. Callers treat zero or less as "no code" and skip the
        /// feature. Example: a stored 1200 or "1200" gives 1200, a double 12.6 rounds to 13, and an
        /// empty string gives -1.
        /// </summary>
        private int GetIntegerValue(IFeature pFeature, int fldindex)
        {
            try
            {
                var v = pFeature.get_Value(fldindex);
                int bsm = -1;
                if (v == DBNull.Value) return bsm;
                return Convert.ToInt32(v);
            }
            catch { return -1; }
        }

        /// <summary>
        /// Writes one point layer. A row naming the table opens its block in the attribute buffer.
        /// Each feature that passes the filter then gets an attribute row and a five-line point
        /// record: bsm, code, alias, the literal 1, and x,y. TableEnd closes the block. Features
        /// without a positive bsm, or whose shape is empty or not a point, are skipped before their
        /// attribute row is written, so attributes and geometry stay paired.
        /// </summary>
        private bool writepoint(string table, IFeatureClass pPointClass)
        {
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
            var ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            int lCount = 0;
            int nCount = 0;
            try
            {
                // Indexes follow the standard field order. GetAttributeDescript reads the first
                // one as the bsm field.
                IList<int> lLayerClassField = GetFieldIndexes(pPointClass, table, m_dicFieldMap);
                int bsm = -1;
                IPoint pPoint = null;
                AddAttribute(table);

                IQueryFilter pqueryFilter = new QueryFilterClass();
                if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                {
                    pqueryFilter.WhereClause = m_DicFilter[table];
                }

                // The count uses the same filter as the cursor, so the final log compares the
                // filtered total with the number of features actually written.
                lCount = pPointClass.FeatureCount(pqueryFilter);
                IFeatureCursor pCursor = pPointClass.Search(pqueryFilter, true);
                IFeature pFeature = null;
                int nEcount = 0;
                int nEcount2 = 0;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    string strAttri = GetAttributeDescript(pFeature, lLayerClassField, ref bsm);
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 <= MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    pPoint = pFeature.Shape as IPoint;
                    // A shape that is not a point casts to null and is treated like an empty one.
                    // When ResetBSM is on, the number already drawn for the skipped feature is not
                    // reused.
                    if (pPoint == null || pPoint.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("标识码为" + bsm + "的要素图形为空");
                        }
                        continue;
                    }
                    AddAttribute(strAttri);
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);
                    WriteLine("1");
                    // Coordinates are written with six decimals; for example, 500000.12345678
                    // becomes 500000.123457.
                    WriteLine(string.Format("{0:F6},{1:F6}", pPoint.X, pPoint.Y));
                    nCount++;
                }
                Flush();
                AddAttribute("TableEnd");
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nCount));

                // The cursor was opened as a recycling cursor and is released explicitly once the
                // loop ends.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;

                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes one line layer, with the behaviour chosen by table name. DGXGX, XZDWGX and
        /// XZDWGXGC are written as plain line records. DLJXGX, XZQJXGX and JZXGX are written and
        /// also cached, together with their adjacent polygon codes, for the polygon section. Any
        /// other line layer produces only an empty attribute block. Each call opens and closes the
        /// layer's attribute block.
        /// </summary>
        private bool writepolyline(string table, IFeatureClass pLineClass)
        {
            string strAliasName = LayerStructGX.GetLayerAliasName(table);
            IList<valralia.XMLConfig.StdLyr.StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
            var ysdm = YSDMUtil.Tab2YSDM(table);

            try
            {
                AddAttribute(table);              

                if (table == "DGXGX" || table == "XZDWGX" || table == "XZDWGXGC")
                {
                    LogMsg("正在导出" + strAliasName);
                    IList<int> pLineFieldIndex = GetFieldIndexes(pLineClass, table, m_dicFieldMap);

                    int bsm = -1;
                    int nCount = 0;
                    IPolyline pPolyline = null;
                    IPointCollection pPointCollection = null;
                    IPoint pPoint = null;
                    int ptCount = 0;

                    IQueryFilter pqueryFilter = new QueryFilterClass();
                    if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                    {
                        pqueryFilter.WhereClause = m_DicFilter[table];
                    }

                    int lCount = pLineClass.FeatureCount(pqueryFilter);
                    IFeatureCursor pCursor = pLineClass.Search(pqueryFilter, true);
                    IFeature pFeature = null;
                    int nEcount = 0;
                    int nEcount2 = 0;
                    while ((pFeature = pCursor.NextFeature()) != null)
                    {
                        string strAttri = GetAttributeDescript(pFeature, pLineFieldIndex, ref bsm);
                        // The maximum is raised before the bsm check, and also for features later
                        // skipped for empty geometry, so it covers every code read. With ResetBSM
                        // on, it tracks counter values instead.
                        if (m_nMaxLineBSM < bsm) m_nMaxLineBSM = bsm;
                        if (bsm <= 0)
                        {
                            nEcount2++;
                            if (nEcount2 <= MaxErrCount)
                            {
                                LogMsg("标识码为空");
                            }
                            continue;
                        }
                        pPolyline = pFeature.ShapeCopy as IPolyline;
                        if (pPolyline == null || pPolyline.IsEmpty)
                        {
                            nEcount++;
                            if (nEcount < MaxErrCount)
                            {
                                LogMsg("图形为空,标识码" + bsm);
                            }
                            continue;
                        }
                        AddAttribute(strAttri);
                        WriteLine(bsm.ToString());
                        WriteLine(ysdm);
                        WriteLine(strAliasName);
                        // Each line record has the literal 1, then the vertex count, then one x,y
                        // line per vertex. Example: a two-vertex line writes 1, then 2, then two
                        // coordinate lines.
                        WriteLine("1");
                        pPointCollection = pPolyline as IPointCollection;
                        ptCount = pPointCollection.PointCount;
                        WriteLine(ptCount.ToString());
                        for (int i = 0; i < ptCount; i++)
                        {
                            pPoint = pPointCollection.get_Point(i);
                            WriteLine(string.Format("{0:F6},{1:F6}", pPoint.X, pPoint.Y));
                        }
                        nCount++;
                    }
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                    pCursor = null;

                    LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nCount));
                }
                else if (table == "DLJXGX")
                {
                    // Each boundary layer gets fresh caches, sized to its unfiltered feature
                    // count. Assigning new dictionaries here drops anything cached by an earlier
                    // export on the same instance.
                    int lCount = pLineClass.FeatureCount(null);
                    m_dicDLJXGX = new Dictionary<int, LineFeat>(lCount);
                    m_dicDLTBBSM = new Dictionary<int, IList<int>>();
                    // The two field names are the line's left and right polygon code fields, which
                    // InitLineClass reads to build the code-to-lines map.
                    InitLineClass(table, pLineClass, ref m_dicDLJXGX, ref m_dicDLTBBSM, "SSTBBSM1", "SSTBBSM2");
                }
                else if (table == "XZQJXGX")
                {
                    int lCount = pLineClass.FeatureCount(null);
                    m_dicXZQJXGX = new Dictionary<int, LineFeat>(lCount);
                    m_dicXZQBSM = new Dictionary<int, IList<int>>();
                    InitLineClass(table, pLineClass, ref m_dicXZQJXGX, ref m_dicXZQBSM, "SSXZQBSM1", "SSXZQBSM2");
                }
                else if (table == "JZXGX")
                {
                    int lCount = pLineClass.FeatureCount(null);
                    m_dicJZXGX = new Dictionary<int, LineFeat>(lCount);
                    m_dicZDBSM = new Dictionary<int, IList<int>>();
                    InitLineClass(table, pLineClass, ref m_dicJZXGX, ref m_dicZDBSM, "SSZDBSM1", "SSZDBSM2");
                }

                Flush();
                // The attribute block opened above is closed here for all branches. The
                // boundary-layer branches add their rows to it through InitLineClass without
                // opening another block.
                AddAttribute("TableEnd");
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Dispatches a strict polygon layer to TopoProcess with its matching boundary line class
        /// and the output name for the Identity result. A null line class only produces a log
        /// message, and any table other than the three named ones does nothing.
        /// </summary>
        private void writepolygon(string table, IFeatureClass pPolyClass, IFeatureClass pLineClass)
        {
            if (table == "DLTBGX")
            {
                if (pLineClass != null)
                {
                    TopoProcess("DLJXGX", "DLTBGX", pLineClass, pPolyClass, "TBJX");
                }
                else
                {
                    LogMsg("导出地类图斑更新图层失败，不存在对应的地类界线更新图层！");
                }
            }
            if (table == "ZDGX")
            {
                if (pLineClass != null)
                {
                    TopoProcess("JZXGX", "ZDGX", pLineClass, pPolyClass, "ZDJX");
                }
                else
                {
                    LogMsg("导出宗地更新图层失败，不存在对应的界址线更新图层！");
                }
            }
            if (table == "XZQGX")
            {
                if (pLineClass != null)
                {
                    TopoProcess("XZQJXGX", "XZQGX", pLineClass, pPolyClass, "XZJX");
                }
                else
                {
                    LogMsg("导出行政区划更新图层失败，不存在对应的行政区划界线更新图层！");
                }
            }
        }

        /// <summary>
        /// Writes every annotation feature of a layer. Its attribute row goes to the ZJ buffer, and
        /// a record goes to the annotation section: bsm, code, alias, font name, RGB colour, style
        /// flags, font size, character spacing, text, the literal 1, and x,y,angle. No filter and
        /// no bsm check apply here, so a feature with a missing code is written with -1.
        /// </summary>
        private bool writeannotation(string table, IFeatureClass pAnnotationClass)
        {
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            var ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
            try
            {
                // Indexes come from the standard field names directly, without DicFieldMap. A
                // missing field yields -1, which GetValue2String turns into an empty value.
                IList<int> zjfieldindex = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    zjfieldindex.Add(pAnnotationClass.FindField(layerFields[i].FieldName));
                }
                int fieldcount = zjfieldindex.Count;
                int bsm = -1;
                IFeature pfeature = null;
                IAnnotationFeature pannotationfeature = null;
                IElement pAnnotation = null;
                ITextElement ptextele = null;
                ITextSymbol ptextsym = null;
                IRgbColor prgb = null;
                IPoint pTextPoint = null;
                stdole.IFontDisp pfontdisp = null;
                stdole.IFont font = null;

                string bold = "400";
                string italic = "0";
                string under = "F";
                string strsize = "8";
                string strscale = "100";
                string strtext = "";

                double TextX = 0;
                double TextY = 0;
                double TextAngle = 0;

                // Font size and character spacing are read as attribute columns rather than from
                // the symbol. Their values are written with ToString, so their format follows the
                // stored type.
                int fldFontSize = pAnnotationClass.FindField("FontSize");
                int fldCharacterSpacing = pAnnotationClass.FindField("CharacterSpacing");

                IFeatureCursor pcursor = pAnnotationClass.Search(null, true);
                pfeature = pcursor.NextFeature();
                while (pfeature != null)
                {
                    string strAttri = string.Empty;
                    for (int i = 0; i < fieldcount; i++)
                    {
                        if (i > 0)
                            strAttri = strAttri + "," + GetValue2String(pfeature, zjfieldindex[i]);
                        else
                        {
                            if (m_bResetBSM)
                                bsm = m_nStartBsm++;
                            else
                                bsm = GetIntegerValue(pfeature, zjfieldindex[i]);
                            strAttri = strAttri + bsm;
                        }
                    }
                    AddZJ(strAttri);
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);
                    pannotationfeature = pfeature as IAnnotationFeature;
                    pAnnotation = pannotationfeature.Annotation;
                    ptextele = pAnnotation as ITextElement;
                    ptextsym = ptextele.Symbol;
                    // The text position is taken from the element's geometry only when that
                    // geometry is a point. Otherwise TextX and TextY keep the previous feature's
                    // values, or 0 for the first feature.
                    pTextPoint = pAnnotation.Geometry as IPoint;
                    if (pTextPoint != null)
                    {
                        TextX = pTextPoint.X;
                        TextY = pTextPoint.Y;
                    }
                    pfontdisp = ptextsym.Font;
                    font = pfontdisp as stdole.IFont;
                    WriteLine(font.Name);
                    prgb = ptextsym.Color as IRgbColor;
                    WriteLine(string.Format("{0},{1},{2}", prgb.Red, prgb.Green, prgb.Blue));
                    // Style flags become a weight, an italic code and an underline code: bold
                    // gives 700 (else 400), italic gives 1 (else 0), and underline gives T (else
                    // F). Example: bold italic text without underline writes 700,1,F.
                    if (font.Bold)
                        bold = "700";
                    else
                        bold = "400";
                    if (font.Italic)
                        italic = "1";
                    else
                        italic = "0";
                    if (font.Underline)
                        under = "T";
                    else
                        under = "F";
                    WriteLine(bold + "," + italic + "," + under);
                    strsize = pfeature.get_Value(fldFontSize).ToString();
                    WriteLine(strsize);
                    strscale = pfeature.get_Value(fldCharacterSpacing).ToString();
                    WriteLine(strscale);

                    strtext = ptextele.Text;
                    WriteLine(strtext);
                    WriteLine("1");
                    // The angle comes from the text symbol and is written with six decimals after
                    // the position.
                    TextAngle = ptextsym.Angle;
                    WriteLine(string.Format("{0:F6},{1:F6},{2:F6}", TextX, TextY, TextAngle));
                    pfeature = pcursor.NextFeature();
                }

                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pcursor);
                pcursor = null;

                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// MXD,KFYQ,JBNT
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pPolyClass"></param>
        private bool write_pdt_kfyq_jbnt(string table, IFeatureClass pPolyClass)
        {
            // Writes a polygon layer from its own rings. Polygon records go to the polygon buffer,
            // while every ring is written at once as a line record into the still-open line
            // section, so this must run before LineEnd. Each polygon record then lists the ids of
            // its ring lines.
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
            LogMsg("正在导出" + strAliasName);

            //导出属性表
            try
            {
                // Standard fields are found by name without DicFieldMap; the first one supplies
                // bsm.
                List<int> lAttributeIndex = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    lAttributeIndex.Add(pPolyClass.FindField(layerFields[i].FieldName));
                }

                int attriCount = lAttributeIndex.Count;
                AddAttribute(table);
                StringBuilder sbResult = new StringBuilder();
                // Collects the line ids of the current polygon's rings, with 0 separators between
                // rings. The list is cleared and reused for each feature.
                IList<int> lRingBsm = new List<int>();
                IPolygon4 pPolygon = null;
                IGeometryBag pExteriorBag = null;
                IGeometryBag pInteriorBag = null;
                IEnumGeometry pExteriorEnum = null;
                IEnumGeometry pInteriorEnum = null;
                IPointCollection pPointCollection = null;
                IPoint pPoint = null;
                IRing pExteriorRing = null;
                IRing pInteriorRing = null;
                IArea pArea = null;
                int ptCount = -1;
                int bsm = -1;
                int nExteriorCount = -1;
                int nRefCount = -1;

                IQueryFilter pqueryFilter = new QueryFilterClass();
                if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                {
                    pqueryFilter.WhereClause = m_DicFilter[table];
                }

                int nSumCount = 0;
                int lCount = pPolyClass.FeatureCount(pqueryFilter);
                IFeatureCursor pCursor = null;
                pCursor = pPolyClass.Search(pqueryFilter, true);
                IFeature pFeature = null;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    // ShapeCopy returns a separate geometry, so the polygon stays valid while the
                    // recycling cursor moves on.
                    pPolygon = pFeature.ShapeCopy as IPolygon4;

                    // Empty or non-polygon shapes are skipped before any attribute is read, so
                    // they are not counted, logged or numbered.
                    if (pPolygon == null || pPolygon.IsEmpty)
                    {
                        continue;
                    }

                    lRingBsm.Clear();
                    nExteriorCount = 0;

                    //绑定
                    string strAttri = string.Empty;
                    for (int i = 0; i < attriCount; i++)
                    {
                        if (i > 0)
                        {
                            strAttri = strAttri + "," + GetValue2String(pFeature, lAttributeIndex[i]);
                        }
                        else
                        {
                            if (m_bResetBSM)
                                bsm = m_nStartBsm++;
                            else
                                bsm = GetIntegerValue(pFeature, lAttributeIndex[i]);
                            strAttri = strAttri + bsm;
                        }
                    }
                    //不导出没有标识码的要素
                    if (bsm <= 0) continue;

                    AddAttribute(strAttri);
                    AddPolygon(bsm.ToString());
                    AddPolygon(ysdm);
                    AddPolygon(strAliasName);

                    pArea = pPolygon as IArea;
                    // The record's fourth line is the label point from IArea, which lies inside
                    // the polygon. The ring references follow after all rings have been written.
                    AddPolygon(string.Format("{0:F6},{1:F6}", pArea.LabelPoint.X, pArea.LabelPoint.Y));

                    //每个环作为一条线输出
                    pExteriorBag = pPolygon.ExteriorRingBag;
                    pExteriorEnum = pExteriorBag as IEnumGeometry;
                    pExteriorEnum.Reset();
                    pExteriorRing = pExteriorEnum.Next() as IRing;
                    while (pExteriorRing != null)
                    {
                        pPointCollection = pExteriorRing as IPointCollection;
                        ptCount = pPointCollection.PointCount;
                        // Exterior ring ids come from the counter when ResetBSM is on, and
                        // otherwise continue above m_nMaxLineBSM. For that reason the line layers
                        // must be written first.
                        if (m_bResetBSM)
                            bsm = m_nStartBsm++;
                        else
                            bsm = ++m_nMaxLineBSM;
                        WriteLine(bsm.ToString());
                        WriteLine(ysdm);
                        WriteLine(strAliasName);
                        WriteLine("1");
                        WriteLine(ptCount.ToString());
                        for (int i = 0; i < ptCount; i++)
                        {
                            pPoint = pPointCollection.get_Point(i);
                            WriteLine(string.Format("{0:F6},{1:F6}", pPoint.X, pPoint.Y));
                        }
                        // A 0 is added before every exterior ring after the first, and before each
                        // interior ring, giving one flat list in which 0 separates rings. Example:
                        // one exterior ring E with holes H1 and H2 gives E,0,H1,0,H2; two plain
                        // exterior rings give E1,0,E2.
                        nExteriorCount++;
                        if (nExteriorCount > 1)
                        {
                            lRingBsm.Add(0);
                        }
                        lRingBsm.Add(bsm);

                        // Interior rings are enumerated per exterior ring, so each hole is listed
                        // right after the exterior ring that contains it.
                        pInteriorBag = pPolygon.get_InteriorRingBag(pExteriorRing);
                        pInteriorEnum = pInteriorBag as IEnumGeometry;
                        pInteriorEnum.Reset();
                        pInteriorRing = pInteriorEnum.Next() as IRing;
                        while (pInteriorRing != null)
                        {
                            pPointCollection = pInteriorRing as IPointCollection;
                            ptCount = pPointCollection.PointCount;
                            // Interior ring ids always come from m_nStartBsm, whatever ResetBSM
                            // says.
                            bsm = m_nStartBsm++;
                            WriteLine(bsm.ToString());
                            WriteLine(ysdm);
                            WriteLine(strAliasName);
                            WriteLine("1");
                            WriteLine(ptCount.ToString());
                            for (int i = 0; i < ptCount; i++)
                            {
                                pPoint = pPointCollection.get_Point(i);
                                WriteLine(string.Format("{0:F6},{1:F6}", pPoint.X, pPoint.Y));
                            }
                            lRingBsm.Add(0);
                            lRingBsm.Add(bsm);
                            pInteriorRing = pInteriorEnum.Next() as IRing;
                        }
                        pExteriorRing = pExteriorEnum.Next() as IRing;
                    }

                    // The reference count includes the 0 separators. References are written eight
                    // per line: each is followed by a comma, except every eighth, which ends the
                    // line, and the last character is trimmed at the end. Example: the five
                    // references E,0,H1,0,H2 give one line with no trailing comma.
                    nRefCount = lRingBsm.Count;
                    AddPolygon(nRefCount.ToString());
                    sbResult.Length = 0;
                    for (int i = 0; i < nRefCount; i++)
                    {
                        sbResult.Append(lRingBsm[i]);
                        if ((i + 1) % 8 == 0)
                        {
                            sbResult.Append("\r\n");
                        }
                        else
                        {
                            sbResult.Append(",");
                        }
                    }
                    if (sbResult.Length > 0)
                        sbResult.Length -= 1;

                    AddPolygon(sbResult.ToString());

                    nSumCount++;
                    // The main file is flushed every 10000 polygons, because ring lines are
                    // written to it inside this loop.
                    if (nSumCount % 10000 == 0) { Flush(); }
                }

                AddAttribute("TableEnd");
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nSumCount));
                Flush();
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        #endregion

        #region "Topo相关处理部分"

        /// <summary>
        /// 处理拓扑关系
        /// </summary>
        /// <param name="lineTable">线图层的名称，不包含数据库连接属性以及前后缀</param>
        /// <param name="polyTable">面图层的名称，不包含数据库连接属性以及前后缀</param>
        private void TopoProcess(string lineTable, string polyTable, IFeatureClass pLineClass, IFeatureClass pPolyclass, string outName)
        {
            // Builds polygon records from a line layer through geoprocessing. Identity splits the
            // lines by the polygons into the temporary geodatabase and keeps the left and right
            // polygon FIDs. InitOutPutClass turns that result into per-polygon signed line lists,
            // and InitPolyClass writes each polygon from the matching line cache.
            IFeatureClass featureClass = null;

            //新建TOPO
            string err = "";
            string strGdbPath1 = GetClassFullPath(pLineClass);
            string strPolyName = GetClassFullPath(pPolyclass);
            // The return value of ProcessIdentity is not checked; a failure shows only as a
            // missing output class below, and its messages stay in err for the log.
            ProcessIdentity(strGdbPath1, strPolyName, m_TmpWorkspace, outName, ref err);

            IFeatureWorkspace pFtWs = m_TmpWorkspace as IFeatureWorkspace;
            try
            {
                featureClass = pFtWs.OpenFeatureClass(outName);
            }
            catch (System.Exception ex)
            {
                err += ex.Message;
            }
            if (featureClass == null)
            {
                LogMsg("创建TOPO失败：" + err);
                return;
            }

            bool bMulToSimple = false;
            int nPolyCount = pPolyclass.FeatureCount(null);
            // A count different from the source line count, as when Identity splits lines at
            // polygon edges, switches to the grouping that also checks endpoints against each
            // polygon's boundary.
            if (pLineClass.FeatureCount(null) != featureClass.FeatureCount(null))
            {
                bMulToSimple = true;
            }

            IDictionary<int, IList<int>> dicPolyLines = new Dictionary<int, IList<int>>(nPolyCount);
            // InitOutPutClass releases featureClass and sets it to null through the ref parameter,
            // so featureClass cannot be used after this call.
            InitOutPutClass(ref featureClass, ref dicPolyLines);
            if (lineTable == "DLJXGX")
                InitPolyClass(polyTable, pPolyclass, ref dicPolyLines, ref m_dicDLJXGX, bMulToSimple);
            else if (lineTable == "JZXGX")
                InitPolyClass(polyTable, pPolyclass, ref dicPolyLines, ref m_dicJZXGX, bMulToSimple);
            else if (lineTable == "XZQJXGX")
                InitPolyClass(polyTable, pPolyclass, ref dicPolyLines, ref m_dicXZQJXGX, bMulToSimple);
        }

        /// <summary>
        /// Handles a polygon layer that has no separate boundary layer. PolygonToLine derives the
        /// boundary lines into the temporary geodatabase, InitLineClassSpecial writes them as line
        /// records and indexes them by polygon, and InitPolyClassSpecial buffers the polygon
        /// records. The line records go to the main file, so this belongs in the line section;
        /// polyYSDM is used as the table name for layer lookups.
        /// </summary>
        private void TopoProcess(string polyYSDM, IFeatureClass pPolyClass, string outName)
        {
            string err = "";

            //新建TOPO
            IFeatureClass featureClass = null;
            ProcessPolygonToLine(pPolyClass, m_TmpWorkspace, outName, ref err);//结果是doublepart
            IFeatureWorkspace pFtWs = m_TmpWorkspace as IFeatureWorkspace;
            try
            {
                featureClass = pFtWs.OpenFeatureClass(outName);
            }
            catch (System.Exception ex)
            {
                err += ex.Message;
            }
            if (featureClass == null)
            {
                LogMsg("创建TOPO失败：" + err);
                return;
            }

            int nLineCount = featureClass.FeatureCount(null);
            int nPolyCount = pPolyClass.FeatureCount(null);
            IDictionary<int, IList<int>> dicPolyLines = new Dictionary<int, IList<int>>(nPolyCount);
            IDictionary<int, LineFeat> dicLineFeat = new Dictionary<int, LineFeat>(nLineCount);
            // Lines must be loaded first, because polygon grouping reads both dictionaries that
            // the line pass fills.
            InitLineClassSpecial(polyYSDM, featureClass, ref dicPolyLines, ref dicLineFeat);//初始化线列表  
            InitPolyClassSpecial(polyYSDM, pPolyClass, ref dicPolyLines, ref dicLineFeat);//初始化面列表  
        }

        /// <summary>
        /// 初始化线地物件列表，剔除界址点串的内容
        /// </summary>
        /// <param name="pOutputClass">线Featureclass</param>
        /// <param name="dic">线字典</param>
        private void InitLineClassSpecial(string table, IFeatureClass pOutputClass, ref IDictionary<int, IList<int>> dic, ref IDictionary<int, LineFeat> dicLineFeat)
        {
            // Gives every line of the PolygonToLine result a fresh id from m_nStartBsm and writes
            // it as a line record. Its endpoints go to dicLineFeat under that id, and the id is
            // added to the list of the polygon on its left (negated) and on its right (positive).
            // Without LEFT_FID and RIGHT_FID fields, nothing is written.
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            try
            {
                int nLeftIndex = -1;
                int nRightIndex = -1;
                nLeftIndex = pOutputClass.FindField("LEFT_FID");
                nRightIndex = pOutputClass.FindField("RIGHT_FID");
                if (nLeftIndex == -1 || nRightIndex == -1)
                    return;

                int bsm = -1;
                int nLeft = -1, nRight = -1;

                IPoint pToPoint = null;
                IPointCollection pPointCollection = null;
                int ptCount = -1;
                SystemPoint firstPoint = null;
                SystemPoint endPoint = null;
                IList<int> oidLst = null;

                int nTemp = 0;
                IFeatureCursor pCursor = pOutputClass.Search(null, true);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    bsm = m_nStartBsm++;
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);
                    WriteLine("1");
                    pPointCollection = pFeature.ShapeCopy as IPointCollection;
                    ptCount = pPointCollection.PointCount;

                    WriteLine(ptCount.ToString());
                    for (int i = 0; i < ptCount; i++)
                    {
                        pToPoint = pPointCollection.get_Point(i);
                        if (i == 0) firstPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        if (i == ptCount - 1) endPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        WriteLine(string.Format("{0:F6},{1:F6}", pToPoint.X, pToPoint.Y));
                    }
                    // The line is cached under its new id because the polygon lists built below
                    // use the same ids.
                    LineFeat oLineFeat = new LineFeat(firstPoint, endPoint, bsm, -1);
                    dicLineFeat.Add(bsm, oLineFeat);

                    nLeft = GetIntegerValue(pFeature, nLeftIndex);
                    nRight = GetIntegerValue(pFeature, nRightIndex);

                    if (nLeft != -1)
                    {
                        if (dic.ContainsKey(nLeft))
                        {
                            oidLst = dic[nLeft];
                            // A line already listed for the polygon, in either direction, is not
                            // added again.
                            if (!oidLst.Contains(bsm) && !oidLst.Contains(bsm * -1))
                            {
                                oidLst.Add(bsm * -1);
                            }
                        }
                        else
                        {
                            IList<int> newOidLst = new List<int>();
                            newOidLst.Add(-1 * bsm);
                            dic.Add(nLeft, newOidLst);
                        }
                    }

                    if (nRight != -1)
                    {
                        if (dic.ContainsKey(nRight))
                        {
                            oidLst = dic[nRight];
                            if (!oidLst.Contains(bsm) && !oidLst.Contains(bsm * -1))
                            {
                                dic[nRight].Add(bsm);
                            }
                        }
                        else
                        {
                            IList<int> newOidLst = new List<int>();
                            newOidLst.Add(bsm);
                            dic.Add(nRight, newOidLst);
                        }
                    }
                    nTemp++;
                    if (nTemp % 1000 == 0) Flush();
                    pFeature = pCursor.NextFeature();
                }
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "对应的线层失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 初始化线地物件列表，返回下个地物的OID,剔除界址点串
        /// </summary>
        /// <param name="pLineClass">线Featureclass</param>
        /// <param name="dic">线字典</param>
        private bool InitLineClass(string table, IFeatureClass pLineClass, ref IDictionary<int, LineFeat> dic)
        {
            // Writes a line layer and caches the endpoints of each written line, keyed by object
            // ID. Unlike the six-argument overload, it finds fields without DicFieldMap and
            // records no polygon adjacency.
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            var ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);

            try
            {
                IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;

                IList<int> lLayerClassField = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    lLayerClassField.Add(pLineClass.Fields.FindField(layerFields[i].FieldName));
                }

                int fieldcount = lLayerClassField.Count;
                IGeometry pGeometry = null;
                IPointCollection pPointCollection = null;
                IPoint pToPoint = null;
                int ptCount = 0;
                IQueryFilter pqueryFilter = new QueryFilterClass();
                if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                {
                    pqueryFilter.WhereClause = m_DicFilter[table];
                }
                int nSumCount = 0;
                int lCount = pLineClass.FeatureCount(pqueryFilter);
                IFeatureCursor pCursor = pLineClass.Search(pqueryFilter, true);
                IFeature pFeature = null;
                LineFeat oLineFeat = null;
                int bsm = -1;
                int oid = -1;
                SystemPoint firstPoint = null;
                SystemPoint endPoint = null;
                int nEcount = 0;
                int nEcount2 = 0;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    string strAttri = string.Empty;
                    oid = pFeature.OID;
                    for (int i = 0; i < fieldcount; i++)
                    {
                        if (i > 0)
                            strAttri = strAttri + "," + GetValue2String(pFeature, lLayerClassField[i]);
                        else
                        {
                            if (m_bResetBSM)
                                bsm = m_nStartBsm++;
                            else
                            {
                                bsm = GetIntegerValue(pFeature, lLayerClassField[i]);
                                // m_nMaxLineBSM is raised only from stored codes; generated codes
                                // under ResetBSM leave it unchanged here.
                                if (m_nMaxLineBSM < bsm) m_nMaxLineBSM = bsm;
                            }                                
                            strAttri = strAttri + bsm;
                        }
                    }
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 < MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    pGeometry = pFeature.ShapeCopy;
                    if (pGeometry == null || pGeometry.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("图形为空,标识码" + bsm);
                        }
                        continue;
                    }

                    AddAttribute(strAttri);
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);
                    WriteLine("1");
                    pPointCollection = pGeometry as IPointCollection;
                    ptCount = pPointCollection.PointCount;
                    WriteLine(ptCount.ToString());

                    for (int i = 0; i < ptCount; i++)
                    {
                        pToPoint = pPointCollection.get_Point(i);
                        if (i == 0)
                        {
                            firstPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        }
                        if (i == ptCount - 1)
                        {
                            endPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        }
                        WriteLine(string.Format("{0:F6},{1:F6}", pToPoint.X, pToPoint.Y));
                    }
                    // Only the first and last vertices are kept; lines cached here have no
                    // midpoint.
                    oLineFeat = new LineFeat(firstPoint, endPoint, bsm, oid);
                    dic.Add(oid, oLineFeat);
                    nSumCount++;

                    if (nSumCount % 1000 == 0) Flush();
                }
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nSumCount));
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes a boundary line layer. For lines whose BGXW value is not "0", it caches the
        /// start, end and middle points keyed by bsm, and records the line's bsm under each
        /// positive polygon code found in leftField and rightField. Lines with BGXW "0" are still
        /// written but take no part in rebuilding polygons.
        /// </summary>
        private bool InitLineClass(string table, IFeatureClass pLineClass, ref IDictionary<int, LineFeat> dic, ref IDictionary<int, IList<int>> DicBSM, string leftField, string rightField)
        {
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            try
            {
                IList<int> pLineFieldIndex = GetFieldIndexes(pLineClass, table, DicFieldMap);

                IGeometry pGeometry = null;
                IPointCollection pPointCollection = null;
                IPoint pToPoint = null;
                int ptCount = 0;

                IQueryFilter pqueryFilter = new QueryFilterClass();
                if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                {
                    pqueryFilter.WhereClause = m_DicFilter[table];
                }
                int nCount = 0;
                int lCount = pLineClass.FeatureCount(pqueryFilter);
                IFeatureCursor pCursor = pLineClass.Search(pqueryFilter, true);
                IFeature pFeature = null;
                LineFeat oLineFeat = null;
                int bsm = -1;
                int oid = -1;
                SystemPoint firstPoint = null;
                SystemPoint endPoint = null;
                SystemPoint midPoint = null;

                int nEcount = 0;
                int nEcount2 = 0;
                int BGXW = pLineClass.FindField("BGXW");
                int leftindex = pLineClass.FindField(leftField);
                int rightindex = pLineClass.FindField(rightField);
                int ileft = 0, iright = 0;
                string bgxw = string.Empty;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    string strAttri = GetAttributeDescript(pFeature, pLineFieldIndex, ref bsm);
                    oid = pFeature.OID;
                    if (m_nMaxLineBSM < bsm) m_nMaxLineBSM = bsm;
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 < MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    pGeometry = pFeature.ShapeCopy;
                    if (pGeometry == null || pGeometry.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("图形为空,标识码" + bsm);
                        }
                        continue;
                    }

                    AddAttribute(strAttri);
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);
                    WriteLine("1");
                    pPointCollection = pGeometry as IPointCollection;
                    ptCount = pPointCollection.PointCount;
                    WriteLine(ptCount.ToString());

                    for (int i = 0; i < ptCount; i++)
                    {
                        pToPoint = pPointCollection.get_Point(i);
                        if (i == 0)
                        {
                            firstPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        }
                        if (i == ptCount - 1)
                        {
                            endPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        }
                        // The midpoint is the vertex at index (ptCount+1)/2: five vertices give
                        // index 3, and four give index 2.
                        if (i == (ptCount + 1) / 2)
                        {
                            midPoint = new SystemPoint(pToPoint.X, pToPoint.Y);
                        }
                        WriteLine(string.Format("{0:F6},{1:F6}", pToPoint.X, pToPoint.Y));
                    }

                    bgxw = pFeature.get_Value(BGXW).ToString();
                    // BGXW is compared as trimmed text, so a stored 0 and a "0 " string both keep
                    // the line out of the polygon caches.
                    if (bgxw.Trim() != "0")
                    {
                        ileft = GetIntegerValue(pFeature, leftindex);
                        iright = GetIntegerValue(pFeature, rightindex);

                        // Codes of zero or less are not recorded, including the -1 that comes from
                        // an empty or missing field. A line is listed once per polygon code, even
                        // when both sides name the same code.
                        if (ileft > 0)
                        {
                            if (DicBSM.ContainsKey(ileft))
                            {
                                if (!DicBSM[ileft].Contains(bsm))
                                    DicBSM[ileft].Add(bsm);
                            }
                            else
                            {
                                IList<int> tmp = new List<int>();
                                tmp.Add(bsm);
                                DicBSM.Add(ileft, tmp);
                            }
                        }
                        if (iright > 0)
                        {
                            if (DicBSM.ContainsKey(iright))
                            {
                                if (!DicBSM[iright].Contains(bsm))
                                    DicBSM[iright].Add(bsm);
                            }
                            else
                            {
                                IList<int> tmp = new List<int>();
                                tmp.Add(bsm);
                                DicBSM.Add(iright, tmp);
                            }
                        }

                        oLineFeat = new LineFeat(firstPoint, endPoint, midPoint, bsm, oid);
                        // For a repeated bsm, the first line stays in the cache and the repeat is
                        // only logged; the duplicate is still written to the file.
                        if (!dic.ContainsKey(bsm))
                        {
                            dic.Add(bsm, oLineFeat);
                        }
                        else
                        {
                            LogMsg("标识码重复：" + bsm);
                        }
                    }

                    nCount++;
                    if (nCount % 1000 == 0) Flush();
                }
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nCount));
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 初始化面地物件列表，剔除界址点串的内容
        /// </summary>
        /// <param name="pfeatureclass">面Featureclass</param>
        /// <param name="dic">面字典</param>
        private bool InitPolyClassSpecial(string table, IFeatureClass pfeatureclass, ref IDictionary<int, IList<int>> dic, ref IDictionary<int, LineFeat> dicLineFeat)
        {
            // Writes polygon records only for polygons with at least one line in dic. Attribute
            // rows and bsm are taken as in the other writers, and references are built with
            // GroupOIDs. Records go to the polygon buffer because this runs while the line section
            // is open. Polygons absent from dic are skipped without a log message.
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            try
            {
                IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
                IList<int> pPolyFieldIndex = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    pPolyFieldIndex.Add(pfeatureclass.FindField(layerFields[i].FieldName));
                }
                int fieldcount = pPolyFieldIndex.Count;
                AddAttribute(table);
                int bsm = -1;
                int oid = -1;
                StringBuilder sbResult = new StringBuilder();
                IArea pArea = null;
                IList<int> pPolyLines = null;
                IList<IList<int>> pOutPutLines = new List<IList<int>>();
                IPolygon pPolygon = null;
                int nRefCount;

                int nSumCount = 0;
                int nEcount = 0;
                int nEcount2 = 0;

                int lCount = pfeatureclass.FeatureCount(null);

                IFeatureCursor pCursor = null;
                pCursor = pfeatureclass.Search(null, true);

                IFeature pFeature = null;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    pPolygon = pFeature.ShapeCopy as IPolygon;
                    oid = pFeature.OID;
                    // The lookup uses the object ID, matching the LEFT_FID and RIGHT_FID keys
                    // built by InitLineClassSpecial.
                    if (!dic.ContainsKey(oid)) continue;

                    string strAttri = string.Empty;
                    for (int i = 0; i < fieldcount; i++)
                    {
                        if (i > 0)
                            strAttri = strAttri + "," + GetValue2String(pFeature, pPolyFieldIndex[i]);
                        else
                        {
                            if (m_bResetBSM)
                                bsm = m_nStartBsm++;
                            else
                                bsm = GetIntegerValue(pFeature, pPolyFieldIndex[i]);
                            strAttri = strAttri + bsm;
                        }
                    }
                    //不导出没有标识码的要素
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 <= MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    if (pPolygon == null || pPolygon.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("图形为空,标识码" + bsm);
                        }
                        continue;
                    }

                    AddAttribute(strAttri);
                    AddPolygon(bsm.ToString());
                    AddPolygon(ysdm);
                    AddPolygon(strAliasName);

                    pArea = pPolygon as IArea;
                    AddPolygon(string.Format("{0:F6},{1:F6}", pArea.LabelPoint.X, pArea.LabelPoint.Y));
                    //GroupOIDs
                    pPolyLines = dic[oid];
                    // GroupOIDs consumes the list it is given, so this polygon's entry in dic is
                    // empty afterwards.
                    GroupOIDs(pPolygon, pPolyLines, ref pOutPutLines, ref dicLineFeat);

                    sbResult.Length = 0;
                    nRefCount = 0;
                    // Groups are joined with a single 0 before each group after the first, and
                    // nRefCount counts separators and ids together. The layout is eight per line,
                    // as in write_pdt_kfyq_jbnt. Example: groups [4,-7] and [9] give 4,-7,0,9 with
                    // a count of 4.
                    for (int i = 0; i < pOutPutLines.Count; i++)
                    {
                        // 空间拓扑的界址点有问题，外环与内环都有Ring=1
                        if (i > 0)
                        {
                            sbResult.Append("0");
                            nRefCount += 1;
                            if (nRefCount % 8 == 0)
                            {
                                sbResult.Append("\r\n");
                            }
                            else
                            {
                                sbResult.Append(",");
                            }
                        }

                        for (int j = 0; j < pOutPutLines[i].Count; j++)
                        {
                            sbResult.Append(pOutPutLines[i][j]);
                            nRefCount += 1;
                            if (nRefCount % 8 == 0)
                            {
                                sbResult.Append("\r\n");
                            }
                            else
                            {
                                sbResult.Append(",");
                            }
                        }
                    }

                    sbResult.Length -= 1;

                    AddPolygon(nRefCount.ToString());
                    AddPolygon(sbResult.ToString());

                    nSumCount++;
                }
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nSumCount));
                AddAttribute("TableEnd");

                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;

                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes topology-built polygon records straight into the polygon section, for every
        /// polygon OID present in dicLines. GroupOIDs_Special is chosen when the Identity output
        /// split lines. Each written polygon is removed from dicLines, and its geometry and feature
        /// COM objects are released.
        /// </summary>
        private bool InitPolyClass(string table, IFeatureClass pfeatureclass, ref IDictionary<int, IList<int>> dicLines, ref IDictionary<int, LineFeat> dicLineFeat, bool isSpecial)
        {
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            try
            {
                IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
                IList<int> pPolyFieldIndex = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    pPolyFieldIndex.Add(pfeatureclass.FindField(layerFields[i].FieldName));
                }
                int fieldcount = pPolyFieldIndex.Count;
                AddAttribute(table);
                int bsm = -1;
                int oid = -1;
                StringBuilder sbResult = new StringBuilder();
                IArea pArea = null;
                IList<int> pPolyLines = null;
                IList<IList<int>> pOutPutLines = new List<IList<int>>();
                IPolygon pPolygon = null;
                int nRefCount;

                int nSumCount = 0;
                int nEcount = 0;
                int nEcount2 = 0;
                int BadCount = 0;

                int lCount = pfeatureclass.FeatureCount(null);

                IFeatureCursor pCursor = null;
                pCursor = pfeatureclass.Search(null, true);

                IFeature pFeature = null;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    pPolygon = pFeature.ShapeCopy as IPolygon;
                    oid = pFeature.OID;
                    if (!dicLines.ContainsKey(oid)) continue;

                    string strAttri = string.Empty;
                    for (int i = 0; i < fieldcount; i++)
                    {
                        if (i > 0)
                            strAttri = strAttri + "," + GetValue2String(pFeature, pPolyFieldIndex[i]);
                        else
                        {
                            if (m_bResetBSM)
                                bsm = m_nStartBsm++;
                            else
                                bsm = GetIntegerValue(pFeature, pPolyFieldIndex[i]);
                            strAttri = strAttri + bsm;
                        }
                    }
                    //不导出没有标识码的要素
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 <= MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    if (pPolygon == null || pPolygon.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("图形为空,标识码" + bsm);
                        }
                        continue;
                    }

                    AddAttribute(strAttri);
                    WriteLine(bsm.ToString());
                    WriteLine(ysdm);
                    WriteLine(strAliasName);

                    pArea = pPolygon as IArea;                     
                    WriteLine(string.Format("{0:F6},{1:F6}", pArea.LabelPoint.X, pArea.LabelPoint.Y));
                    //GroupOIDs
                    pPolyLines = dicLines[oid];
                    if (isSpecial)
                        GroupOIDs_Special(pPolygon, pPolyLines, ref pOutPutLines, ref dicLineFeat);
                    else
                        GroupOIDs(pPolygon, pPolyLines, ref pOutPutLines, ref dicLineFeat);

                    sbResult.Length = 0;
                    nRefCount = 0;
                    for (int i = 0; i < pOutPutLines.Count; i++)
                    {
                        // 空间拓扑的界址点有问题，外环与内环都有Ring=1
                        if (i > 0)
                        {
                            sbResult.Append("0");
                            nRefCount += 1;
                            if (nRefCount % 8 == 0)
                            {
                                sbResult.Append("\r\n");
                            }
                            else
                            {
                                sbResult.Append(",");
                            }
                        }

                        for (int j = 0; j < pOutPutLines[i].Count; j++)
                        {
                            sbResult.Append(pOutPutLines[i][j]);
                            nRefCount += 1;
                            if (nRefCount % 8 == 0)
                            {
                                sbResult.Append("\r\n");
                            }
                            else
                            {
                                sbResult.Append(",");
                            }
                        }
                    }
                    // The trim removes the line break after an eighth reference, or otherwise the
                    // trailing comma. Example: eight references end in a line break and lose two
                    // characters, while five end in a comma and lose one. With no references, the
                    // record is still written with a count of 0 and an empty line.
                    if (sbResult.Length > 0)
                        sbResult.Length -= (nRefCount % 8 == 0) ? 2 : 1;
                    else
                    {
                        BadCount++;
                        if (BadCount < MaxErrCount)
                        {
                            LogMsg("导出有误,未找到对应线,标识码" + bsm);
                        }
                    }
                    WriteLine(nRefCount.ToString());
                    WriteLine(sbResult.ToString());
                    nSumCount++;
                    if (nSumCount % 10000 == 0) { Flush(); }
                    dicLines.Remove(oid);
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPolygon);
                    pPolygon = null;

                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
                    pFeature = null;
                }
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nSumCount));
                AddAttribute("TableEnd");
                Flush();
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes a strict polygon layer in the polygon section. Each feature is matched by its
        /// stored code against the code-to-lines map built from its boundary layer, and its
        /// references are chained from the cached boundary lines by GroupOIDs. Unlike
        /// InitPolyClass, it honours DicFieldMap and DicFilter, and it looks polygons up by stored
        /// code rather than by object ID.
        /// </summary>
        private bool InitPolyClass_(string table, IFeatureClass pfeatureclass, ref IDictionary<int, IList<int>> dicLines, ref IDictionary<int, LineFeat> dicLineFeat)
        {
            string strAliasName = LayerStructGX.m_DicStdLayers[table].LayerAliasName;
            string ysdm = YSDMUtil.Tab2YSDM(table);
            LogMsg("正在导出" + strAliasName);
            try
            {
                IList<int> pPolyFieldIndex = GetFieldIndexes(pfeatureclass, table, DicFieldMap);

                AddAttribute(table);
                int bsm = -1;
                StringBuilder sbResult = new StringBuilder();
                IArea pArea = null;
                IList<int> pPolyLines = null;
                IList<IList<int>> pOutPutLines = new List<IList<int>>();
                IPolygon pPolygon = null;

                int nSumCount = 0;
                int nEcount = 0;
                int nEcount2 = 0;
                int BadCount = 0;
                int nCount = 0;

                IQueryFilter pqueryFilter = new QueryFilterClass();
                if (m_DicFilter != null && m_DicFilter.ContainsKey(table))
                {
                    pqueryFilter.WhereClause = m_DicFilter[table];
                }

                int lCount = pfeatureclass.FeatureCount(pqueryFilter);

                IFeatureCursor pCursor = null;
                pCursor = pfeatureclass.Search(pqueryFilter, true);

                IFeature pFeature = null;
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    pPolygon = pFeature.ShapeCopy as IPolygon;

                    string strAttri = GetAttributeDescript(pFeature, pPolyFieldIndex, ref bsm);
                    //不导出没有标识码的要素
                    if (bsm <= 0)
                    {
                        nEcount2++;
                        if (nEcount2 <= MaxErrCount)
                        {
                            LogMsg("标识码为空");
                        }
                        continue;
                    }
                    if (pPolygon == null || pPolygon.IsEmpty)
                    {
                        nEcount++;
                        if (nEcount <= MaxErrCount)
                        {
                            LogMsg("图形为空,标识码" + bsm);
                        }
                        continue;
                    }
                    // The boundary lines' SS*BSM fields hold the stored code, which ResetBSM
                    // replaces in bsm. Polygons that no boundary line references are skipped
                    // entirely, with no attribute row, line record or log message.
                    int nStoredBsm = GetIntegerValue(pFeature, pPolyFieldIndex[0]);
                    if (dicLines != null && dicLines.ContainsKey(nStoredBsm))
                    {
                        AddAttribute(strAttri);
                        WriteLine(bsm.ToString());
                        WriteLine(ysdm);
                        WriteLine(strAliasName);

                        pArea = pPolygon as IArea;
                        WriteLine(string.Format("{0:F6},{1:F6}", pArea.LabelPoint.X, pArea.LabelPoint.Y));
                        //GroupOIDs
                        pPolyLines = dicLines[nStoredBsm];
                        // The lists in this map hold plain line bsm values, all positive.
                        // GroupOIDs therefore starts each ring along the first line's stored
                        // direction and derives every later sign from endpoint matching.
                        GroupOIDs(pPolygon, pPolyLines, ref pOutPutLines, ref dicLineFeat);

                        sbResult.Length = 0;
                        nCount = 0;
                        for (int i = 0; i < pOutPutLines.Count; i++)
                        {
                            if (i > 0)
                            {
                                sbResult.Append("0");
                                nCount++;
                                if (nCount % 8 == 0)
                                {
                                    sbResult.Append("\r\n");
                                }
                                else
                                {
                                    sbResult.Append(",");
                                }
                            }
                            for (int j = 0; j < pOutPutLines[i].Count; j++)
                            {
                                sbResult.Append(pOutPutLines[i][j]);
                                nCount++;
                                if (nCount % 8 == 0)
                                {
                                    sbResult.Append("\r\n");
                                }
                                else
                                {
                                    sbResult.Append(",");
                                }
                            }
                        }
                        if (sbResult.Length > 0)
                            sbResult.Length -= (nCount % 8 == 0) ? 2 : 1;
                        else
                        {
                            BadCount++;
                            if (BadCount < MaxErrCount)
                            {
                                LogMsg("导出有误,未找到对应线,标识码" + bsm);
                            }
                        }

                        WriteLine(nCount.ToString());
                        WriteLine(sbResult.ToString());
                        nSumCount++;
                        if (nSumCount % 10000 == 0) { Flush(); }
                        // Because the entry is removed, a later polygon with the same stored code
                        // finds nothing and is skipped.
                        dicLines.Remove(nStoredBsm);
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPolygon);
                        pPolygon = null;

                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
                        pFeature = null;
                    }
                }
                LogMsg(string.Format("导出结束,总{0}要素,成功导出{1}要素", lCount, nSumCount));
                AddAttribute("TableEnd");
                Flush();
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("导出" + strAliasName + "失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Chains lines as GroupOIDs does, but for Identity output in which lines may be split. A
        /// starting line is dropped unless both of its ends lie on this polygon's boundary within
        /// m_SearchRadium, and GetNextObjectID_Special filters candidates the same way. An
        /// exception ends grouping silently and leaves result with the groups completed so far.
        /// </summary>
        private void GroupOIDs_Special(IPolygon pPolygon, IList<int> listOid, ref IList<IList<int>> result, ref IDictionary<int, LineFeat> dicLine)
        {
            try
            {
                result.Clear();
                LineFeat oOIDLine = null;
                IList<int> aList;
                int oid = -1;
                int bsm = -1;
                int index = -1;
                int indexStart = -1;
                SystemPoint pt = null;
                SystemPoint pOIDLinePtStart = null;
                SystemPoint pOIDLineStart = null;
                SystemPoint pOIDLineEnd = null;
                SystemPoint pOIDMidline = null;

                while (listOid.Count > 0)
                {
                    oid = listOid[0];
                    if (oid > 0)
                    {
                        oOIDLine = dicLine[oid];//地物对应端点
                        pOIDLinePtStart = oOIDLine.EndPt;
                        pt = oOIDLine.FirstPt;

                        pOIDLineStart = oOIDLine.FirstPt;
                        pOIDLineEnd = oOIDLine.EndPt;
                        pOIDMidline = oOIDLine.MidPt;
                        bsm = oOIDLine.bsm;
                    }
                    else
                    {
                        oOIDLine = dicLine[oid * -1];//地物对应端点
                        pOIDLinePtStart = oOIDLine.FirstPt;
                        pt = oOIDLine.EndPt;

                        pOIDLineStart = oOIDLine.EndPt;
                        pOIDLineEnd = oOIDLine.FirstPt;
                        pOIDMidline = oOIDLine.MidPt;
                        bsm = -1 * oOIDLine.bsm;
                    }

                    // Here indexStart serves only as a hit flag; the part indexes that decide
                    // ordering are computed again below.
                    GetPartIndex(ref pOIDLinePtStart, ref pPolygon, ref indexStart);
                    if (indexStart == -1)
                    {
                        listOid.Remove(oid);
                        continue;
                    }

                    GetPartIndex(ref pt, ref pPolygon, ref indexStart);
                    if (indexStart == -1)
                    {
                        listOid.Remove(oid);
                        continue;
                    }

                    aList = new List<int>();
                    aList.Add(bsm);
                    listOid.Remove(oid);
                    bool firstPtORLastPt = true;
                    if (!IsPointEqual(ref pOIDLineStart, ref pOIDLineEnd, m_Tolerance))
                    {
                        firstPtORLastPt = false;
                        while (GetNextObjectID_Special(ref pPolygon, ref pOIDLinePtStart, ref listOid, ref dicLine, ref bsm))//这里listOid元素个数发生改变
                        {
                            aList.Add(bsm);
                            if (IsPointEqual(ref pOIDLineStart, ref pOIDLinePtStart, m_Tolerance))
                            {
                                break;
                            }
                        }
                    }

                    if (firstPtORLastPt)
                    {
                        GetPartIndex(ref pOIDLinePtStart, ref pPolygon, ref indexStart);
                        GetPartIndex(ref pOIDMidline, ref pPolygon, ref index);
                    }
                    else
                    {
                        GetPartIndex(ref pOIDLineStart, ref pPolygon, ref indexStart);
                        GetPartIndex(ref pOIDLineEnd, ref pPolygon, ref index);
                    }

                    if (indexStart == 0 && index == 0)//头端点和中间点都在区域内部，这一组放在这里
                    {
                        result.Insert(0, aList);
                    }
                    else
                    {
                        result.Add(aList);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits a polygon's signed line list into rings. It takes the first remaining entry and
        /// orients it: a positive entry runs from first to last vertex, a negative one runs
        /// reversed. It then keeps appending the line whose endpoint touches the current end, until
        /// it returns to the group's start or nothing matches. Each group becomes one list of
        /// signed bsm values in result, which is cleared first; listOid is emptied as lines are
        /// used.
        /// </summary>
        private void GroupOIDs(IPolygon pPolygon, IList<int> listOid, ref IList<IList<int>> result, ref IDictionary<int, LineFeat> dicLine)
        {
            try
            {
                result.Clear();
                LineFeat oOIDLine = null;
                IList<int> aList;
                int oid = -1;
                int bsm = -1;
                int index = -1;
                int indexStart = -1;
                SystemPoint pOIDLinePtStart = null;
                SystemPoint pOIDLineStart = null;
                SystemPoint pOIDLineEnd = null;
                SystemPoint pOIDMidline = null;

                while (listOid.Count > 0)
                {
                    oid = listOid[0];
                    if (oid > 0)
                    {
                        oOIDLine = dicLine[oid];//地物对应端点
                        pOIDLinePtStart = oOIDLine.EndPt;

                        pOIDLineStart = oOIDLine.FirstPt;
                        pOIDLineEnd = oOIDLine.EndPt;
                        pOIDMidline = oOIDLine.MidPt;
                        bsm = oOIDLine.bsm;
                    }
                    else
                    {
                        oOIDLine = dicLine[oid * -1];//地物对应端点
                        pOIDLinePtStart = oOIDLine.FirstPt;

                        pOIDLineStart = oOIDLine.EndPt;
                        pOIDLineEnd = oOIDLine.FirstPt;
                        pOIDMidline = oOIDLine.MidPt;
                        bsm = -1 * oOIDLine.bsm;
                    }

                    aList = new List<int>();
                    aList.Add(bsm);
                    listOid.Remove(oid);
                    bool firstPtORLastPt = true;
                    // A line whose two ends coincide is a closed ring on its own and skips the
                    // chaining loop.
                    if (!IsPointEqual(ref pOIDLineStart, ref pOIDLineEnd, m_Tolerance))
                    {
                        firstPtORLastPt = false;
                        while (GetNextObjectID(ref pPolygon, ref pOIDLinePtStart, ref listOid, ref dicLine, ref bsm))//这里listOid元素个数发生改变
                        {
                            aList.Add(bsm);
                            if (IsPointEqual(ref pOIDLineStart, ref pOIDLinePtStart, m_Tolerance))
                            {
                                break;
                            }
                        }
                    }

                    // For a closed single line, the far endpoint and the midpoint are tested;
                    // otherwise the first line's two endpoints are tested. A group with both
                    // points on boundary part 0 is inserted at the front, so that ring is listed
                    // first. All other groups keep the order in which they were found.
                    if (firstPtORLastPt)
                    {
                        GetPartIndex(ref pOIDLinePtStart, ref pPolygon, ref indexStart);
                        GetPartIndex(ref pOIDMidline, ref pPolygon, ref index);
                    }
                    else
                    {
                        GetPartIndex(ref pOIDLineStart, ref pPolygon, ref indexStart);
                        GetPartIndex(ref pOIDLineEnd, ref pPolygon, ref index);
                    }

                    if (indexStart == 0 && index == 0)//头端点和中间点都在区域内部，这一组放在这里
                    {
                        result.Insert(0, aList);
                    }
                    else
                    {
                        result.Add(aList);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works like GetNextObjectID, but a line that touches the current point is accepted only
        /// if its other end hits this polygon's boundary. Otherwise the search moves on to the next
        /// candidate.
        /// </summary>
        private bool GetNextObjectID_Special(ref IPolygon pPolygon, ref SystemPoint pCurrentPoint, ref IList<int> OIDs, ref IDictionary<int, LineFeat> dicLine, ref int nBSM)
        {
            try
            {
                int objectID = -1;
                int oid = -1;
                int oidCount = OIDs.Count;
                LineFeat pLine = null;
                bool equalOnLastPt = false;
                int index = -1;
                for (int i = 0; i < oidCount; i++)
                {
                    oid = OIDs[i];
                    if (oid < 0) oid *= -1;
                    if (dicLine.ContainsKey(oid))
                    {
                        pLine = dicLine[oid];
                        if (IsPointOnLine(ref pCurrentPoint, ref pLine, m_Tolerance, ref equalOnLastPt))
                        {
                            objectID = OIDs[i];
                            if (equalOnLastPt)
                            {
                                GetPartIndex(ref pLine.FirstPt, ref pPolygon, ref index);
                                if (index == -1) continue;

                                pCurrentPoint = pLine.FirstPt;
                                nBSM = -1 * pLine.bsm;
                            }
                            else
                            {
                                GetPartIndex(ref pLine.EndPt, ref pPolygon, ref index);
                                if (index == -1) continue;

                                pCurrentPoint = pLine.EndPt;
                                nBSM = pLine.bsm;
                            }
                            OIDs.Remove(objectID);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Scans the remaining ids in order for the first line whose start or end lies within
        /// m_Tolerance of pCurrentPoint, ignoring the stored sign. A match at the start walks the
        /// line forward: +bsm, and the current point becomes its end. A match at the end walks it
        /// backward: -bsm, and the current point becomes its start. The match is removed from OIDs.
        /// Returns false when no line touches, which ends the group.
        /// </summary>
        private bool GetNextObjectID(ref IPolygon pPolygon, ref SystemPoint pCurrentPoint, ref IList<int> OIDs, ref IDictionary<int, LineFeat> dicLine, ref int nBSM)
        {
            try
            {
                int objectID = -1;
                int oid = -1;
                int oidCount = OIDs.Count;
                LineFeat pLine = null;
                bool equalOnLastPt = false;
                for (int i = 0; i < oidCount; i++)
                {
                    oid = OIDs[i];
                    if (oid < 0) oid *= -1;
                    if (dicLine.ContainsKey(oid))
                    {
                        pLine = dicLine[oid];
                        if (IsPointOnLine(ref pCurrentPoint, ref pLine, m_Tolerance, ref equalOnLastPt))
                        {
                            objectID = OIDs[i];
                            if (equalOnLastPt)
                            {
                                pCurrentPoint = pLine.FirstPt;
                                nBSM = -1 * pLine.bsm;
                            }
                            else
                            {
                                pCurrentPoint = pLine.EndPt;
                                nBSM = pLine.bsm;
                            }
                            OIDs.Remove(objectID);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hit-tests a point against the polygon boundary within m_SearchRadium and reports the
        /// touched part through PartIndex. PartIndex is preset to -1, and callers read -1 as "not
        /// on this polygon's boundary". Any exception, such as one from a null point, returns
        /// false.
        /// </summary>
        private bool GetPartIndex(ref SystemPoint pt, ref IPolygon pPolygon, ref int PartIndex)
        {
            try
            {
                IPoint pTestPoint = new PointClass();
                pTestPoint.PutCoords(pt.X, pt.Y);
                IHitTest pHitTest = pPolygon as IHitTest;
                IPoint pHitPoint = new PointClass();
                double HitDist = 0.00001;
                int HitPartIndex = -1;
                bool HitBoundary = true;
                bool bResult = false;
                PartIndex = -1;

                bResult = pHitTest.HitTest(pTestPoint, m_SearchRadium, esriGeometryHitPartType.esriGeometryPartBoundary
                    , pHitPoint, ref HitDist, ref PartIndex, ref HitPartIndex, ref HitBoundary);
                return bResult;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Despite its name, compares the point only with the line's two endpoints, first the start
        /// and then the end, using a strict squared-distance test. equalOnTheEnd tells which end
        /// matched. Example with tolerance 0.01: offsets of 0.006 and 0.008 give 0.0001, which is
        /// not below 0.0001, so a point exactly 0.01 away does not match.
        /// </summary>
        private bool IsPointOnLine(ref SystemPoint pt, ref LineFeat line, double tolerance, ref bool equalOnTheEnd)
        {
            if (pt == null || line == null) return false;
            double x = Math.Abs(pt.X - line.FirstPt.X);
            double y = Math.Abs(pt.Y - line.FirstPt.Y);
            double t = tolerance;
            if (x * x + y * y < t * t)
            {
                equalOnTheEnd = false;
                return true;
            }
            x = Math.Abs(pt.X - line.EndPt.X);
            y = Math.Abs(pt.Y - line.EndPt.Y);
            if (x * x + y * y < t * t)
            {
                equalOnTheEnd = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same strict squared-distance test to two points. A null point throws inside
        /// the try and yields false.
        /// </summary>
        private bool IsPointEqual(ref SystemPoint pt1, ref SystemPoint pt2, double tolerance)
        {
            try
            {
                double x = pt1.X - pt2.X;
                double y = pt1.Y - pt2.Y;
                double t = tolerance;
                if (x * x + y * y < t * t)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化线面对应关系的字典表
        /// </summary>
        /// <param name="pOutputClass">线面对应的图层</param>
        /// <param name="dic">线面对应的字典</param>
        private bool InitOutPutClass(ref IFeatureClass pOutputClass, ref IDictionary<int, IList<int>> dic)
        {
            // Builds the per-polygon signed line lists from an Identity result. The fields whose
            // names start with LEFT_, RIGHT_ and FID_ give the left polygon, the right polygon and
            // the source line; when several fields share a prefix, the last one wins. Each line id
            // is added negated under its left polygon and positive under its right polygon, once
            // per polygon. Example: FID_ 7, LEFT_ 3, RIGHT_ 5 adds -7 to polygon 3 and 7 to
            // polygon 5.
            GarbageCollect();

            IFeatureCursor pCursor = null;
            try
            {
                dic.Clear();

                IFields pFields = pOutputClass.Fields;
                IField pField = null;
                int oidIndex = -1;
                int leftIndex = -1;
                int rightIndex = -1;
                IList<int> oidLst = null;

                for (int i = 0; i < pFields.FieldCount; i++)
                {
                    pField = pFields.get_Field(i);
                    if (pField.Name.ToUpper().StartsWith("LEFT_"))
                    {
                        leftIndex = i;
                    }
                    else if (pField.Name.ToUpper().StartsWith("RIGHT_"))
                    {
                        rightIndex = i;
                    }
                    else if (pField.Name.ToUpper().StartsWith("FID_"))
                    {
                        oidIndex = i;
                    }
                }

                int nDLBM_left = -1;
                int nDLBM_right = -1;
                int nBSM = -1;

                pCursor = pOutputClass.Search(null, true);
                IFeature pFeature = null;

                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    nDLBM_left = GetIntegerValue(pFeature, leftIndex);
                    nDLBM_right = GetIntegerValue(pFeature, rightIndex);
                    nBSM = GetIntegerValue(pFeature, oidIndex);
                    // A side value of -1, meaning no polygon or an unreadable value, adds nothing.
                    if (nDLBM_left != -1)
                    {
                        if (dic.ContainsKey(nDLBM_left))
                        {
                            oidLst = dic[nDLBM_left];
                            if (!oidLst.Contains(nBSM * -1) && !oidLst.Contains(nBSM))
                            {
                                try
                                {
                                    oidLst.Add(nBSM * -1);//属性为负表示方向与地物相反；属性正表示该线本身
                                }
                                catch (Exception ex)
                                {
                                    LogMsg(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                IList<int> newOidLst = new List<int>();
                                newOidLst.Add(-1 * nBSM);
                                dic.Add(nDLBM_left, newOidLst);
                            }
                            catch (Exception ex)
                            {
                                LogMsg(ex.Message);
                            }
                        }
                    }

                    if (nDLBM_right != -1)
                    {
                        if (dic.ContainsKey(nDLBM_right))
                        {
                            oidLst = dic[nDLBM_right];
                            if (!oidLst.Contains(nBSM) && !oidLst.Contains(nBSM * -1))
                            {
                                try
                                {
                                    oidLst.Add(nBSM);
                                }
                                catch (Exception ex)
                                {
                                    LogMsg(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                IList<int> newOidLst = new List<int>();
                                newOidLst.Add(nBSM);
                                dic.Add(nDLBM_right, newOidLst);
                            }
                            catch (Exception ex)
                            {
                                LogMsg(ex.Message);
                            }
                        }
                    }
                    // Each feature is released as soon as it is processed. The output class is
                    // released at the end and the caller's reference set to null.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
                }
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutputClass);
                pCursor = null;
                pOutputClass = null;
                return true;
            }
            catch (Exception ex)
            {
                LogMsg("初始化TOPO图层失败：" + ex.Message);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                pCursor = null;
                return false;
            }
        }

        /// <summary>
        /// 单部件要素处理程序
        /// </summary>
        /// <param name="pPolyClass">待处理面层featureclass</param>
        private bool ProcessPolygonToLine(IFeatureClass pPolyClass, IWorkspace pWorkspace, string outName, ref string proMsg)
        {
            // Runs the PolygonToLine geoprocessing tool on the class found by GetClassFullPath,
            // writing outName into the temporary workspace folder, and collects the tool messages
            // into proMsg. It returns true whenever Execute does not throw; callers check for the
            // output class instead.
            string strGdbPath = GetClassFullPath(pPolyClass);

            proMsg = "";

            //初始化处理类
            try
            {
                string tmppath = pWorkspace.PathName;
                PolygonToLine analysis = new PolygonToLine();

                Geoprocessor gp = new Geoprocessor();
                analysis.in_features = strGdbPath;
                analysis.out_feature_class = tmppath + "\\" + outName;
                gp.Execute(analysis, null);
                for (int i = 0; i < gp.MessageCount; i++)
                {
                    proMsg = proMsg + gp.GetMessage(i);
                }
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(analysis);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(gp);
                analysis = null;
                gp = null;
                return true;
            }
            catch (Exception ex)
            {
                proMsg = proMsg + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs Identity with the lines as input and the polygons as identity features, keeping
        /// only FIDs plus the left and right relationship. Each output line therefore carries the
        /// source line FID and the polygon FIDs on both sides. Output goes to outName in the
        /// temporary workspace, and the tool messages replace proMsg.
        /// </summary>
        private bool ProcessIdentity(string linepath, string polypath, IWorkspace pWorkspace, string outName, ref string proMsg)
        {
            try
            {
                Identity identity = new Identity();
                Geoprocessor gp = new Geoprocessor();

                identity.in_features = linepath;
                identity.identity_features = polypath;
                identity.join_attributes = "ONLY_FID";
                identity.relationship = "KEEP_RELATIONSHIPS";
                string tmppath = pWorkspace.PathName;
                identity.out_feature_class = tmppath + "\\" + outName;

                gp.Execute(identity, null);

                proMsg = "";
                for (int i = 0; i < gp.MessageCount; i++)
                {
                    proMsg = proMsg + gp.GetMessage(i);
                }
                return true;
            }
            catch (Exception ex)
            {
                proMsg = proMsg + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 将中间结果拓扑线返回
        /// </summary>
        /// <param name="pLineClass"></param>
        /// <param name="pPolyClass"></param>
        /// <param name="pWorkspace"></param>
        /// <param name="outName"></param>
        /// <param name="proMsg"></param>
        /// <returns></returns>
        private IFeatureClass ProcessIdentity(IFeatureClass pLineClass, IFeatureClass pPolyClass, IWorkspace pWorkspace, string outName, ref string proMsg)
        {
            // Runs the same Identity, but passes the classes themselves instead of paths and then
            // opens the output class. Any failure returns null and appends the error to proMsg.
            try
            {
                Identity identity = new Identity();
                Geoprocessor gp = new Geoprocessor();

                identity.in_features = pLineClass;
                identity.identity_features = pPolyClass;
                identity.join_attributes = "ONLY_FID";
                identity.relationship = "KEEP_RELATIONSHIPS";
                string tmppath = pWorkspace.PathName;
                identity.out_feature_class = tmppath + "\\" + outName;

                gp.Execute(identity, null);

                proMsg = "";
                for (int i = 0; i < gp.MessageCount; i++)
                {
                    proMsg = proMsg + gp.GetMessage(i);
                }
                IFeatureWorkspace pFtWs = pWorkspace as IFeatureWorkspace;
                IFeatureClass featureClass = pFtWs.OpenFeatureClass(outName);
                return featureClass;
            }
            catch (Exception ex)
            {
                proMsg = proMsg + ex.Message;
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Creates a personal geodatabase in the temporary folder and opens it. Its name joins the
        /// current year, month, day, hour, minute and second without padding. On failure it returns
        /// null and sets errMessage.
        /// </summary>
        private IWorkspace CreateTmpMdb(ref string errMessage)
        {
            IWorkspace m_tempWorkspace = null;
            try
            {
                IWorkspaceFactory workspaceFactory2;
                workspaceFactory2 = new AccessWorkspaceFactoryClass();

                string tmpDirectory = System.IO.Path.GetTempPath();
                if (m_strTmpDirectory.Length > 0)
                    tmpDirectory = m_strTmpDirectory;
                DateTime dt = DateTime.Now;
                string strMdbPath = dt.Year.ToString() + dt.Month + dt.Day + dt.Hour + dt.Minute + dt.Second + ".mdb";
                IWorkspaceName m_tempWorkspaceName = workspaceFactory2.Create(tmpDirectory, strMdbPath, null, 0);

                IName name = m_tempWorkspaceName as IName;
                m_tempWorkspace = name.Open() as IWorkspace;
            }
            catch (Exception ex)
            {
                errMessage = "创建临时工作空间失败：" + ex.Message;
                m_tempWorkspace = null;
            }

            return m_tempWorkspace;

        }

        /// <summary>
        /// Creates and opens a file geodatabase in the same way, for WriteVCTPolygon; Finish
        /// removes its folder again.
        /// </summary>
        private IWorkspace CreateTmpFGDB(ref string errMessage)
        {
            IWorkspace m_tempWorkspace = null;
            try
            {
                IWorkspaceFactory workspaceFactory2;
                workspaceFactory2 = new FileGDBWorkspaceFactoryClass();

                string tmpDirectory = System.IO.Path.GetTempPath();
                if (m_strTmpDirectory.Length > 0)
                    tmpDirectory = m_strTmpDirectory;
                DateTime dt = DateTime.Now;
                //名称中加上毫秒，使每次导出的临时库不重名
                string strMdbPath = dt.Year.ToString() + dt.Month + dt.Day + dt.Hour + dt.Minute + dt.Second + dt.Millisecond + ".gdb";
                IWorkspaceName m_tempWorkspaceName = workspaceFactory2.Create(tmpDirectory, strMdbPath, null, 0);

                IName name = m_tempWorkspaceName as IName;
                m_tempWorkspace = name.Open() as IWorkspace;
            }
            catch (Exception ex)
            {
                errMessage = "创建临时工作空间失败：" + ex.Message;
                m_tempWorkspace = null;
            }

            return m_tempWorkspace;

        }

        /// <summary>
        /// Turns one field value into attribute text. An index of -1 gives an empty value, dates
        /// become eight digits (year, then zero-padded month and day), and other values use
        /// ToString, so DBNull also gives empty text. A null date fails the cast and reaches the
        /// catch, which also gives empty text. Example: month 3, day 7 are written as 03 and 07.
        /// </summary>
        private string GetValue2String(IFeature pFeature, int index)
        {
            try
            {
                object obj = null;
                if (index == -1) return "";
                obj = pFeature.get_Value(index);
                if (pFeature.Fields.get_Field(index).Type == esriFieldType.esriFieldTypeDate)
                {
                    DateTime date = (DateTime)obj;
                    return string.Format("{0:D4}{1:D2}{2:D2}", date.Year, date.Month, date.Day);
                }
                return obj.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Writes one table-structure block: a line with the name, a comma and the field count,
        /// then each standard field's ToString text. Annotation layers are written under the name
        /// ZJ. Example: a layer with 12 standard fields starts with DLTBGX,12. A layer without a
        /// field list writes nothing, and a lookup failure returns false, which the caller does not
        /// check.
        /// </summary>
        private bool WriteFields(string strAttriName, IFeatureClass pFC, bool isZJ)
        {
            try
            {
                int lCount = 0;
                StdLayer stdLayer = LayerStructGX.m_DicStdLayers[strAttriName];
                IList<StdField> layerFields = stdLayer.Fields;
                StdField stdField = null;
                if (layerFields != null)
                {
                    lCount = layerFields.Count;
                    if (isZJ)
                        strAttriName = "ZJ";
                    WriteLine(strAttriName + m_cSeparator + lCount);
                    for (int i = 0; i < lCount; i++)
                    {
                        stdField = layerFields[i];
                        WriteLine(stdField.ToString());
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a "name,type,size" description from the source class's field. Dates give Date,8;
        /// floating types give Float with precision and scale; integers give Int with their
        /// precision, except BSM, which is fixed at 10; strings give Char with their length.
        /// Missing fields and other types return the bare name. Example: a string field of length
        /// 60 gives NAME,Char,60.
        /// </summary>
        private string GetFieldDescrition(IFeatureClass pFC, string Fld)
        {
            int iMax = pFC.FindField(Fld);
            string sField = Fld;
            if (iMax == -1) return sField;
            IField pfield = pFC.Fields.get_Field(iMax);
            esriFieldType pType = pfield.Type;
            switch (pType)
            {
                case esriFieldType.esriFieldTypeDate:
                    sField = sField + ",Date,8";
                    break;
                case esriFieldType.esriFieldTypeDouble:
                case esriFieldType.esriFieldTypeSingle:
                    sField = sField + ",Float," + pfield.Precision + "," + pfield.Scale;
                    break;
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                    if (Fld == "BSM")
                        sField = sField + ",Int,10";
                    else
                        sField = sField + ",Int," + pfield.Precision;
                    break;
                case esriFieldType.esriFieldTypeString:
                    sField = sField + ",Char," + pfield.Length;
                    break;
            }
            return sField;
        }

        /// <summary>
        /// Deletes the class's dataset and ignores any failure.
        /// </summary>
        private void DeleteFeatureClass(IFeatureClass pFC)
        {
            try
            {
                IDataset pDataset = pFC as IDataset;
                pDataset.Delete();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取输入FeatureClass的连接字符串
        /// </summary>
        /// <param name="pfeatureclass">输入的featureClass</param>
        /// <returns></returns>
        private string GetClassFullPath(IFeatureClass pfeatureclass)
        {
            // Builds the path string that the geoprocessing tools accept. Shapefile folders give
            // folder\name.shp, local geodatabases give path[\dataset]\name, and a remote database
            // without a path first gets a connection file written to the temporary folder. Other
            // workspace types give an empty string, as does any error.
            try
            {
                IDataset pDataset = pfeatureclass as IDataset;
                IWorkspace pWorkspace = pDataset.Workspace;
                string strPathName = "";
                switch (pWorkspace.Type)
                {
                    case esriWorkspaceType.esriFileSystemWorkspace:
                        strPathName = pWorkspace.PathName;
                        strPathName = strPathName.TrimEnd('\\');
                        strPathName = strPathName + "\\" + pDataset.Name + ".shp";
                        break;
                    case esriWorkspaceType.esriLocalDatabaseWorkspace:
                        strPathName = pWorkspace.PathName;
                        strPathName = strPathName.TrimEnd('\\');
                        if (pfeatureclass.FeatureDataset != null)
                        {
                            strPathName = strPathName + "\\" + pfeatureclass.FeatureDataset.Name;
                        }
                        strPathName = strPathName + "\\" + pDataset.Name;
                        break;
                    case esriWorkspaceType.esriRemoteDatabaseWorkspace:
                        if (pWorkspace.PathName.Length == 0)
                        {
                            // Any older connection file with the same name is deleted, so Create
                            // can write a new one from the current workspace's connection
                            // properties.
                            string directory_path = System.IO.Path.GetTempPath();

                            string file_name = "tempconn.sde";

                            string save_path = System.IO.Path.Combine(directory_path, file_name);

                            if (System.IO.File.Exists(save_path))
                            {
                                System.IO.File.Delete(save_path);
                            }

                            IPropertySet propset = pWorkspace.ConnectionProperties;
                            IWorkspaceFactory workspaceFactory = new SdeWorkspaceFactoryClass();
                            workspaceFactory.Create(directory_path, file_name, propset, 0);
                            strPathName = save_path;
                            if (pfeatureclass.FeatureDataset != null)
                            {
                                strPathName = strPathName + "\\" + pfeatureclass.FeatureDataset.Name;
                            }
                            strPathName = strPathName + "\\" + pDataset.Name;
                        }
                        else
                        {
                            strPathName = pWorkspace.PathName;
                            strPathName = strPathName.TrimEnd('\\');
                            if (pfeatureclass.FeatureDataset != null)
                            {
                                strPathName = strPathName + "\\" + pfeatureclass.FeatureDataset.Name;
                            }
                            strPathName = strPathName + "\\" + pDataset.Name;
                        }
                        break;
                }
                return strPathName;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Forces a collection; InitOutPutClass calls it before building its large dictionary.
        /// </summary>
        private void GarbageCollect()
        {
            try
            {
                GC.Collect();
            }
            catch (Exception ex)
            {
                LogMsg(ex.Message);
            }
        }

        /// <summary>
        /// Every main-file line passes through here, so all output shares the writer's GB2312
        /// encoding and line ending.
        /// </summary>
        private void WriteLine(string line)
        {
            m_VctWriter.WriteLine(line);
        }

        /// <summary>
        /// Pushes buffered main-file output to disk; the writers call it at intervals to limit
        /// memory use during large exports.
        /// </summary>
        private void Flush()
        {
            m_VctWriter.Flush();
        }

        private void LogMsg(string msg)
        {
            if (eventLogMsg != null)
            {
                eventLogMsg(msg);
            }
        }

        /// <summary>
        /// Closes the main file, releases the temporary geodatabase, deletes its folder and
        /// contents, and forces a collection. Any failure, such as a locked folder, returns false.
        /// The buffer text files stay in the temporary folder.
        /// </summary>
        private bool Finish()
        {
            try
            {
                if (m_VctWriter != null)
                {
                    m_VctWriter.Close();
                    m_VctWriter.Dispose();
                    m_VctWriter = null;
                }
                if (m_TmpWorkspace != null)
                {
                    string strPath = m_TmpWorkspace.PathName;
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(m_TmpWorkspace);
                    m_TmpWorkspace = null;
                    System.IO.Directory.Delete(strPath, true);
                }
                GC.Collect();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region "获取要素列表"

        /// <summary>
        /// 获取要素中属性索引列表
        /// </summary>
        /// <param name="pfeatureclass"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        private IList<int> GetFieldIndexes(IFeatureClass pfeatureclass, string table, Dictionary<string, Dictionary<string, string>> LayerFieldMap)
        {
            // Returns one index per standard field of the table, in standard order, after renaming
            // each field through LayerFieldMap. A field that is not found gives -1, which later
            // becomes empty text. An unknown table or any other failure returns an empty list.
            try
            {
                Dictionary<string, string> dicFieldMap = null;
                if (LayerFieldMap != null && LayerFieldMap.ContainsKey(table))
                {
                    dicFieldMap = LayerFieldMap[table];
                }

                IList<StdField> layerFields = LayerStructGX.m_DicStdLayers[table].Fields;
                IList<int> resultLst = new List<int>();
                for (int i = 0; i < layerFields.Count; i++)
                {
                    string strField = layerFields[i].FieldName;
                    if (dicFieldMap != null && dicFieldMap.ContainsKey(strField))
                    {
                        strField = dicFieldMap[strField];
                    }
                    resultLst.Add(pfeatureclass.FindField(strField));
                }
                return resultLst;
            }
            catch
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// 获取要素属性描述
        /// </summary>
        /// <param name="pFeature"></param>
        /// <param name="Indexes"></param>
        /// <returns></returns>
        private string GetAttributeDescript(IFeature pFeature, IList<int> Indexes, ref int bsm)
        {
            // Joins a feature's values, in index order, into a comma-separated row whose first
            // column is bsm. That bsm is a fresh counter value under ResetBSM and the stored
            // integer otherwise, and it is also returned by reference for the caller's checks.
            // Example: stored code 1001 and values A and 12.5 give 1001,A,12.5. With an empty
            // index list, the row is empty and bsm keeps its previous value.
            try
            {
                string resultStr = string.Empty;
                for (int i = 0, max = Indexes.Count; i < max; i++)
                {
                    if (i > 0)
                        resultStr = resultStr + "," + GetValue2String(pFeature, Indexes[i]);
                    else
                    {
                        if (m_bResetBSM)
                            bsm = m_nStartBsm++;
                        else
                            bsm = GetIntegerValue(pFeature, Indexes[i]);
                        resultStr = resultStr + bsm;
                    }
                }
                return resultStr;
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion

        #region "Internal Class"

        /// <summary>
        /// Cached endpoints of one written line, plus its bsm and object ID. The midpoint is set
        /// only by the five-argument constructor and stays null otherwise. GroupOIDs and its
        /// helpers read the endpoints to chain lines into rings.
        /// </summary>
        public class LineFeat
        {
            public SystemPoint FirstPt;
            public SystemPoint EndPt;
            public SystemPoint MidPt;
            public int bsm = -1;
            public int oid = -1;
            public LineFeat(SystemPoint fstPt, SystemPoint endPt, int nBsm, int nOid)
            {
                this.bsm = nBsm;
                oid = nOid;
                FirstPt = fstPt;
                EndPt = endPt;
            }
            public LineFeat(SystemPoint fstPt, SystemPoint endPt, SystemPoint midPt, int nBsm, int nOid)
            {
                this.bsm = nBsm;
                this.oid = nOid;
                FirstPt = fstPt;
                EndPt = endPt;
                MidPt = midPt;
            }
        }

        /// <summary>
        /// Holds one polygon's object ID, bsm, attribute row text and label coordinate text.
        /// </summary>
        public class PolyFeat
        {
            public string Attribute = string.Empty;
            public string LableXY = string.Empty;
            public int BSM = -1;
            public int OID = -1;
            public PolyFeat(int oid, int bsm, string attri, string lableXY)
            {
                this.OID = oid;
                this.BSM = bsm;
                this.Attribute = attri;
                this.LableXY = lableXY;
            }
        }
        /// <summary>
        /// Plain copy of an X,Y pair, so cached line endpoints do not depend on geometry objects
        /// from recycling cursors.
        /// </summary>
        public class SystemPoint
        {
            public double X;
            public double Y;
            public SystemPoint(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        #endregion
    }
}
