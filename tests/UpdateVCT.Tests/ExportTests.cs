/*
 * Round-trip and format tests for VCTWriter, run against workspaces filled by the VctTestKit
 * helpers. Most tests import the sample text into a workspace, export chosen feature classes
 * through Export, and assert on fragments of the written text, joined with "\n". Several tests
 * then import the written file into a fresh workspace with VCTReader and compare Dump output, so a
 * change to the writer's format must also be matched by the reader. The coordinates asserted show
 * that X0 and Y0 are 39500000 and 4400000; for example, X0 + 50, Y0 + 120 is written as
 * 39500050.000000,4400120.000000.
 */
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static UpdateVCT.Tests.VctTestKit;

namespace UpdateVCT.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests never run alongside
    /// other tests in the "VCT" collection.
    /// </summary>
    [Collection("VCT")]
    public class ExportTests
    {
        /// <summary>
        /// These are the point, line, point-type and parcel layers whose output the first test
        /// asserts and then compares after re-import.
        /// </summary>
        private static readonly string[] m_Layers = { "LXDWGX", "DLJXGX", "XZDWGX", "DLTBGX" };

        [Fact]
        public void WritesEverySectionAndImportsBackTheSame()
        {
            IFeatureWorkspace pFeatWork = Import(Sample());
            Dictionary<string, IFeatureClass> pClasses = Classes(pFeatWork, m_Layers);
            string sPath;

            string sText = Export(Writer(new List<string>()), pClasses, out sPath);

            // Meridian 117 is what the stub's get_CentralMeridian gives for code 2363, the
            // 3-degree zone 39 that leads every X value; the extent spans 200 by 100 from X0, Y0.
            Assert.Contains("Meridian:117\nMinX:39500000.000000\nMinY:4400000.000000\nMaxX:39500200.000000\nMaxY:4400100.000000\n", sText);
            Assert.Contains("FeatureCodeBegin\n2001030100,零星地物更新,Point,0,0,0,LXDWGX\n2001040000,地类界线更新,Line,0,0,0,DLJXGX\n", sText);
            Assert.Contains("DLTBGX,7\nBSM,Int,10\nYSDM,Char,10\nTBBH,Char,8\nDLBM,Char,4\nDLMC,Char,60\nTBMJ,Float,15,2\nBGRQ,Date,8\n", sText);
            Assert.Contains("PointBegin\n1001\n2001030100\n零星地物更新\n1\n39500150.000000,4400050.000000\nPointEnd\n", sText);
            Assert.Contains("LineBegin\n2004\n2001040000\n地类界线更新\n1\n5\n39500030.000000,4400030.000000\n39500030.000000,4400060.000000\n", sText);
            Assert.Contains("PolygonBegin\n3001\n2001010100\n地类图斑更新\n", sText);
            Assert.Contains("\n4\n2001,2002,0,2004\n3002\n", sText);
            Assert.Contains("DLTBGX\n3001,2001010100,00000001,0103,灌木林地,9100,20260501\n3002,2001010100,00000002,0101,水田,10000,20260501\nTableEnd\n", sText);

            IFeatureWorkspace pAgain = NewWorkspace();
            // Reading the written file into an empty workspace must rebuild every layer exactly,
            // including geometry, as Dump shows.
            Assert.True(new VCTReader(sPath, pAgain).ExecuteImport());
            foreach (string sName in m_Layers)
            {
                Assert.Equal(Dump(pClasses[sName]), Dump(pAgain.OpenFeatureClass(sName)));
            }
        }

        [Fact]
        public void WithoutStrictTopoWritesEachParcelRingAsALine()
        {
            IFeatureWorkspace pFeatWork = Import(Sample());
            IFeatureClass pParcels = pFeatWork.OpenFeatureClass("DLTBGX");
            IPolygon pPolygon = new PolygonClass();
            object opt = System.Type.Missing;
            ((IGeometryCollection)pPolygon).AddGeometry(Ring(300, 0, 300, 100, 400, 100, 400, 0), ref opt, ref opt);
            // The loop runs with x = 310, 330, 350 and 370, giving four 10 by 10 holes inside the
            // 100 by 100 exterior ring.
            for (int x = 310; x < 390; x += 20)
            {
                ((IGeometryCollection)pPolygon).AddGeometry(Ring(x, 10, x + 10, 10, x + 10, 20, x, 20), ref opt, ref opt);
            }
            Insert(pParcels, pPolygon, "BSM", 3003, "YSDM", "2001010100");
            VCTWriter pWriter = Writer(new List<string>());
            // With StrictTopo off, the writer derives boundary lines from the parcel rings rather
            // than from the DLJXGX layer.
            pWriter.StrictTopo = false;
            string sPath;

            string sText = Export(pWriter, Classes(pFeatWork, "DLJXGX", "DLTBGX"), out sPath);

            // Exterior rings are numbered after the largest line code, holes from 10000000.
            Assert.Contains("\n2005\n2001010100\n地类图斑更新\n1\n5\n", sText);
            Assert.Contains("\n3\n2005,0,10000000\n3002\n", sText);
            // Parcel 3003 has nine items: exterior 2007 and four holes, each preceded by 0. The
            // list breaks after eight items, so 10000004 sits alone on the next line.
            Assert.Contains("\n9\n2007,0,10000001,0,10000002,0,10000003,0\n10000004\nPolygonEnd\n", sText);
            IFeatureWorkspace pAgain = NewWorkspace();
            Assert.True(new VCTReader(sPath, pAgain).ExecuteImport());
            Assert.Equal(Dump(pParcels), Dump(pAgain.OpenFeatureClass("DLTBGX")));
        }

        [Fact]
        public void ParcelsReferenceTheirBoundaryLinesByDirection()
        {
            // Line 2004, the hole of 3001, is marked BGXW 0.
            IFeatureWorkspace pFeatWork = Import(Sample().Replace("2004,2001040000,1,", "2004,2001040000,0,"));

            string sText = Export(Writer(new List<string>()), Classes(pFeatWork, "DLJXGX", "DLTBGX"), out _);

            Assert.Contains("\n2004\n2001040000\n地类界线更新\n1\n5\n", sText);
            Assert.Contains("\n2\n2001,2002\n3002\n", sText);
            // 3002 walks line 2003 backwards.
            Assert.Contains("\n2\n2002,-2003\nPolygonEnd\n", sText);

            // A parcel bounded by eight lines: its reference list fills one line exactly.
            double[] xy = { 300, 0, 300, 50, 300, 100, 350, 100, 400, 100, 400, 50, 400, 0, 350, 0 };
            object opt = System.Type.Missing;
            for (int i = 0; i < 8; i++)
            {
                IPointCollection pLine = new PolylineClass();
                // Each line takes vertices j = 2i and 2i + 2. The % 16 wraps the last line, i = 7,
                // from (350, 0) back to (300, 0), so the eight lines close the ring.
                for (int j = 2 * i; j < 2 * i + 4; j += 2)
                {
                    IPoint pPoint = new PointClass();
                    pPoint.PutCoords(X0 + xy[j % 16], Y0 + xy[(j + 1) % 16]);
                    pLine.AddPoint(pPoint, ref opt, ref opt);
                }
                Insert(pFeatWork.OpenFeatureClass("DLJXGX"), (IGeometry)pLine, "BSM", 2011 + i, "YSDM", "2001040000", "BGXW", "1", "SSTBBSM1", 3003);
            }
            IPolygon pPolygon = new PolygonClass();
            ((IGeometryCollection)pPolygon).AddGeometry(Ring(xy), ref opt, ref opt);
            Insert(pFeatWork.OpenFeatureClass("DLTBGX"), pPolygon, "BSM", 3003, "YSDM", "2001010100");
            string sPath;
            Export(Writer(new List<string>()), Classes(pFeatWork, "DLJXGX", "DLTBGX"), out sPath);
            // The file is read directly in GB2312, and platform newlines are turned into "\n" so
            // that the assertion holds on any system.
            Assert.Contains("\n8\n2011,2012,2013,2014,2015,2016,2017,2018\nPolygonEnd\n", File.ReadAllText(sPath, GB2312).Replace(System.Environment.NewLine, "\n"));

            // Without its boundary line layer the parcel layer writes no record, but its table is closed.
            sText = Export(Writer(new List<string>()), Classes(pFeatWork, "DLTBGX"), out _);
            Assert.Contains("AttributeBegin\nDLTBGX\nTableEnd\nAttributeEnd\n", sText);
        }

        [Fact]
        public void RenumbersFiltersAndMapsFieldsAsAsked()
        {
            IFeatureWorkspace pFeatWork = Import(Sample());
            VCTWriter pWriter = Writer(new List<string>());
            // ResetBSM numbers the exported features from 1 across all classes in order: the point
            // gets 1 and the XZDWGX feature gets 2.
            pWriter.ResetBSM = true;
            string sText = Export(pWriter, Classes(pFeatWork, "LXDWGX", "XZDWGX"), out _);
            Assert.Contains("PointBegin\n1\n2001030100\n", sText);
            Assert.Contains("LXDWGX\n1,2001030100,0101,12.5\nTableEnd\nXZDWGX\n2,2001020100,1003,5\nTableEnd\n", sText);

            // With StrictTopo on, parcels still find their boundary lines by their stored codes.
            pWriter = Writer(new List<string>());
            pWriter.ResetBSM = true;
            string sPath;
            sText = Export(pWriter, Classes(pFeatWork, "DLJXGX", "DLTBGX"), out sPath);
            // The SSTBBSM values still hold the original parcel codes 3001 and 3002, not the new 5
            // and 6.
            Assert.Contains("DLJXGX\n1,2001040000,1,3001,\n2,2001040000,1,3001,\n3,2001040000,1,3001,3002\n4,2001040000,1,3002,\nTableEnd\n", sText);
            Assert.Contains("PolygonBegin\n5\n2001010100\n地类图斑更新\n", sText);
            // As the assertions show, renumbering maps 2004 to 1, 2001 to 2, 2002 to 3 and 2003 to
            // 4; parcel 3001 (now 5) therefore references 2,3,0,1.
            Assert.Contains("\n4\n2,3,0,1\n6\n", sText);
            Assert.Contains("\n2\n3,-4\nPolygonEnd\n", sText);
            IFeatureWorkspace pAgain = NewWorkspace();
            Assert.True(new VCTReader(sPath, pAgain).ExecuteImport());
            // Re-import matches the source only after the parcel codes in the dump are replaced by
            // their new numbers.
            Assert.Equal(Dump(pFeatWork.OpenFeatureClass("DLTBGX")).Replace("3001|", "5|").Replace("3002|", "6|"), Dump(pAgain.OpenFeatureClass("DLTBGX")));

            pWriter = Writer(new List<string>());
            // The filter keeps only parcels with DLBM '0101'. That drops 3001, whose DLBM is 0103,
            // and keeps 3002.
            pWriter.DicFilter["DLTBGX"] = "DLBM = '0101'";
            sText = Export(pWriter, Classes(pFeatWork, "DLJXGX", "DLTBGX"), out _);
            Assert.DoesNotContain("\n3001\n2001010100\n", sText);
            Assert.Contains("DLTBGX\n3002,", sText);

            // The source class names the standard field DLBM XZDLBM.
            pFeatWork = Import(Sample().Replace("XZDWGX,4\nBSM,Int,10\nYSDM,Char,10\nDLBM,", "XZDWGX,4\nBSM,Int,10\nYSDM,Char,10\nXZDLBM,"));
            pWriter = Writer(new List<string>());
            // The map is keyed by the standard field name and gives the source field, so the DLBM
            // column is filled from XZDLBM and its value 1003 still appears.
            pWriter.DicFieldMap["XZDWGX"] = new Dictionary<string, string> { { "DLBM", "XZDLBM" } };
            sText = Export(pWriter, Classes(pFeatWork, "XZDWGX"), out _);
            Assert.Contains("XZDWGX\n4001,2001020100,1003,5\nTableEnd\n", sText);
        }

        [Fact]
        public void WritesAnnotationAndTheSharedZJTable()
        {
            IFeatureWorkspace pFeatWork = NewWorkspace();
            IFields pFields = new FieldsClass();
            // The fields are added in this order, so OBJECTID is index 0, BSM 1, YSDM 2, ZJNR 3,
            // FontSize 4 and CharacterSpacing 5, which are the indexes that set_Value uses below.
            foreach (var f in new[] { ("OBJECTID", esriFieldType.esriFieldTypeOID), ("BSM", esriFieldType.esriFieldTypeInteger), ("YSDM", esriFieldType.esriFieldTypeString), ("ZJNR", esriFieldType.esriFieldTypeString), ("FontSize", esriFieldType.esriFieldTypeDouble), ("CharacterSpacing", esriFieldType.esriFieldTypeDouble) })
            {
                IFieldEdit pField = new FieldClass();
                pField.Name_2 = f.Item1;
                pField.Type_2 = f.Item2;
                ((IFieldsEdit)pFields).AddField((IField)pField);
            }
            IFeatureClass pAnnoClass = pFeatWork.CreateFeatureClass("ZJGX", pFields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            IFeatureBuffer pBuffer = pAnnoClass.CreateFeatureBuffer();
            pBuffer.set_Value(1, 5001);
            pBuffer.set_Value(2, "2001019000");
            pBuffer.set_Value(3, "示例注记");
            pBuffer.set_Value(4, 8.0);
            pBuffer.set_Value(5, 100.0);
            stdole.IFont pFont = new stdole.StdFontClass { Name = "宋体", Bold = true };
            IPoint pPoint = new PointClass();
            pPoint.PutCoords(X0 + 50, Y0 + 120);
            TextElementClass pText = new TextElementClass { Text = "示例注记", Geometry = pPoint };
            // Red = 255 alone is written as the colour 255,0,0, and Bold is written as weight 700.
            // The angle 30 follows the point's coordinates.
            pText.Symbol = new TextSymbolClass { Font = (stdole.IFontDisp)pFont, Color = new RgbColorClass { Red = 255 }, Angle = 30 };
            ((IAnnotationFeature)pBuffer).Annotation = pText;
            IFeatureCursor pCursor = pAnnoClass.Insert(true);
            pCursor.InsertFeature(pBuffer);
            pCursor.Flush();

            string sText = Export(Writer(new List<string>()), Classes(pFeatWork, "ZJGX"), out _);

            // The annotation class ZJGX is written under the table name ZJ, which has three
            // fields.
            Assert.Contains("FeatureCodeBegin\n2001019000,注记更新,Annotation,0,0,0,ZJ\nFeatureCodeEnd\nTableStructureBegin\nZJ,3\nBSM,Int,10\n", sText);
            Assert.Contains("AnnotationBegin\n5001\n2001019000\n注记更新\n宋体\n255,0,0\n700,0,F\n8\n100\n示例注记\n1\n39500050.000000,4400120.000000,30.000000\nAnnotationEnd\n", sText);
            // The attribute row holds only BSM, YSDM and ZJNR. FontSize and CharacterSpacing go
            // into the annotation record, not the table.
            Assert.Contains("AttributeBegin\nZJ\n5001,2001019000,示例注记\nTableEnd\nAttributeEnd\n", sText);
        }

        [Fact]
        public void WritesNothingForAFeatureWithoutBSMOrAnEmptyDictionary()
        {
            IFeatureWorkspace pFeatWork = Import(Sample());
            IPoint pPoint = new PointClass();
            pPoint.PutCoords(X0 + 10, Y0 + 10);
            // This feature has no BSM, so it is left out with a log message, and only the sample's
            // point 1001 is written.
            Insert(pFeatWork.OpenFeatureClass("LXDWGX"), pPoint, "DLBM", "0102");
            List<string> log = new List<string>();

            string sText = Export(Writer(log), Classes(pFeatWork, "LXDWGX"), out _);

            Assert.Contains("PointBegin\n1001\n2001030100\n零星地物更新\n1\n39500150.000000,4400050.000000\nPointEnd\n", sText);
            Assert.Contains("标识码为空", log);

            string sPath = Path.Combine(NewDir(), "none.vct");
            // An empty dictionary makes ExecuteWrite return false before any file is created.
            Assert.False(Writer(log).ExecuteWrite(new Dictionary<string, IFeatureClass>(), sPath));
            Assert.False(File.Exists(sPath));
        }
    }
}
