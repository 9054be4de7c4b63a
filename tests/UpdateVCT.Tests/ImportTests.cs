/*
 * Tests for VCTReader, which reads VCT exchange text into a geodatabase workspace. Each test takes
 * the shared sample from VctTestKit, changes it by plain string replacement, runs ExecuteImport,
 * and then checks the result. The checks look at the feature classes through Dump, at spatial
 * reference factory codes, at the reader's Errors list and at the message log. Reader, Import,
 * NewWorkspace, Sample and Dump are the kit's static helpers, imported with using static.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static UpdateVCT.Tests.VctTestKit;

namespace UpdateVCT.Tests
{
    /// <summary>
    /// xUnit does not run test classes that share the "VCT" collection in parallel with each other.
    /// </summary>
    [Collection("VCT")]
    public class ImportTests
    {
        [Fact]
        public void ImportsPointsLinesAndPolygonsWithTheirValuesAndProjection()
        {
            IFeatureWorkspace pFeatWork = NewWorkspace();
            List<string> log = new List<string>();

            // ExecuteImport reports success as a bool; log collects messages that start with a
            // kind, such as "错误||" or "消息||", as later asserts show.
            Assert.True(Reader(Sample(), pFeatWork, log).ExecuteImport());

            // Dump writes one line per feature: attribute values joined by "|", text in single
            // quotes, then the geometry.
            Assert.Equal("1001|'2001030100'|'0101'|12.5|150 50\n", Dump(pFeatWork.OpenFeatureClass("LXDWGX")));
            Assert.Equal("4001|'2001020100'|'1003'|5|20 150,180 150\n", Dump(pFeatWork.OpenFeatureClass("XZDWGX")));
            // The boundary line class is checked only by its count.
            Assert.Equal(4, pFeatWork.OpenFeatureClass("DLJXGX").FeatureCount(null));
            // 3001: lines 2001 and 2002 forwards, then the hole 2004; 3002: 2003 forwards, 2002 backwards.
            Assert.Equal(
                "3001|'2001010100'|'00000001'|'0103'|'灌木林地'|9100|2026-05-01|[100 100,100 0,0 0,0 100,100 100](30 30,60 30,60 60,30 60,30 30)\n" +
                "3002|'2001010100'|'00000002'|'0101'|'水田'|10000|2026-05-01|[100 0,100 100,200 100,200 0,100 0]\n",
                Dump(pFeatWork.OpenFeatureClass("DLTBGX")));
            // Zone 39 of the 3-degree Gauss-Kruger zones, with zone numbers in the coordinates.
            Assert.Equal(2363, ((IGeoDataset)pFeatWork.OpenFeatureClass("DLTBGX")).SpatialReference.FactoryCode);
            // Any message with the error prefix would fail this test.
            Assert.DoesNotContain(log, m => m.StartsWith("错误"));
        }

        [Fact]
        public void ReportsZonesThatDisagree()
        {
            // Two zones in one file: one point in zone 40, every other coordinate in zone 39.
            VCTReader pReader = Reader(Sample().Replace("39500150.000000,4400050.000000\nPointEnd", "40500150.000000,4400050.000000\nPointEnd"), NewWorkspace(), new List<string>());
            // Zones that disagree do not stop the import; they are recorded in Errors instead.
            Assert.True(pReader.ExecuteImport());
            // Only one error is recorded for the mixed zones.
            Assert.Single(pReader.Errors);
            Assert.StartsWith("VCT中既包含多个带号（39，40）的数据，其中39带数据所占比例为", pReader.Errors[0].ErrDesc);

            // Zone 12 has no projection, so the header's meridian 117 (zone 39) is taken.
            IFeatureWorkspace pFeatWork = NewWorkspace();
            // Replace changes every occurrence, so all coordinates, the point included, now carry
            // zone 12.
            pReader = Reader(Sample().Replace("39500", "12500"), pFeatWork, new List<string>());
            Assert.True(pReader.ExecuteImport());
            // Assert.Single both checks that there is exactly one error and returns it for the
            // message check.
            Assert.Equal("中央经线所在带号与实际坐标数据的带号不匹配，前者为39，后者为12", Assert.Single(pReader.Errors).ErrDesc);
            Assert.Equal(2363, ((IGeoDataset)pFeatWork.OpenFeatureClass("DLTBGX")).SpatialReference.FactoryCode);
        }

        [Fact]
        public void TakesTheHeaderUnitMeridianAndSeparator()
        {
            // Coordinates without a zone number: the header's meridian 117 gives the 3-degree system by meridian.
            IFeatureWorkspace pFeatWork = Import(Sample().Replace("39500", "500"));
            // With "500" in place of "39500", the coordinates have no zone prefix.
            Assert.Equal(2384, ((IGeoDataset)pFeatWork.OpenFeatureClass("DLTBGX")).SpatialReference.FactoryCode);

            // Degrees give the geographic system.
            pFeatWork = Import(Sample().Replace("39500", "500").Replace("Unit:M", "Unit:D"));
            Assert.Equal(4610, ((IGeoDataset)pFeatWork.OpenFeatureClass("DLTBGX")).SpatialReference.FactoryCode);

            IFeatureWorkspace pComma = Import(Sample());
            // Every comma in the text becomes a semicolon, the header included, so matching dumps
            // show that the reader takes its separator from the text rather than assuming a comma.
            pFeatWork = Import(Sample().Replace(",", ";"));
            foreach (string sName in new[] { "LXDWGX", "DLJXGX", "XZDWGX", "DLTBGX" })
            {
                // The dumps are compared class by class, so a mismatch points to the class that
                // differs.
                Assert.Equal(Dump(pComma.OpenFeatureClass(sName)), Dump(pFeatWork.OpenFeatureClass(sName)));
            }
        }

        [Fact]
        public void LogsParcelsWhoseBoundaryLineHasAnotherFeatureCode()
        {
            List<string> log = new List<string>();
            // 3001 walks line 2002 forwards; 3002 walks it backwards, which is not checked.
            string sText = Sample().Replace("2002\n2001040000\n", "2002\n2001020100\n");

            Assert.True(Reader(sText, NewWorkspace(), log).ExecuteImport());

            // The log entry must match exactly, including the count and the identifier list.
            Assert.Contains("错误||地类图斑更新(DLTBGX)存在不符合TOPO1描述的要素1个,标识码有3001", log);
        }

        [Fact]
        public void RenamesSkipsAndEmptiesClassesAsAsked()
        {
            IFeatureWorkspace pFeatWork = NewWorkspace();
            List<string> log = new List<string>();
            NameMap pNameMap = new NameMap();
            pNameMap["DLTBGX"] = "TB";
            VCTReader pReader = Reader(Sample(), pFeatWork, log);
            // The map renames DLTBGX to TB, and FeatureDataset places the created classes in a
            // dataset named GX.
            pReader.LayerNameMap = pNameMap;
            pReader.FeatureDataset = "GX";
            Assert.True(pReader.ExecuteImport());
            IFeatureClass pParcels = pFeatWork.OpenFeatureClass("TB");
            Assert.Equal("GX", pParcels.FeatureDataset.Name);
            // A COMException here shows that no class was created under the source name.
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => pFeatWork.OpenFeatureClass("DLTBGX"));

            // Without DelExist an existing class is left as it is.
            string sOneParcel = Sample().Replace("3001,2001010100,00000001,0103,灌木林地,9100.00,20260501\n", "");
            pReader = Reader(sOneParcel, pFeatWork, log);
            pReader.LayerNameMap = pNameMap;
            Assert.True(pReader.ExecuteImport());
            Assert.Contains("消息||图层已经存在：TB", log);
            // The class keeps the two parcels from the first import, so the new text was not
            // written into it.
            Assert.Equal(2, pParcels.FeatureCount(null));

            // With DelExist it is emptied and filled again, here inside an editing session.
            pReader = Reader(sOneParcel, pFeatWork, log);
            pReader.LayerNameMap = pNameMap;
            pReader.DelExist = true;
            pReader.InEditingSession = true;
            Assert.True(pReader.ExecuteImport());
            // One feature means the class was emptied before 3002 was written again.
            Assert.Equal(1, pParcels.FeatureCount(null));
            // The editing session the import used is no longer open when it returns.
            Assert.False(((IWorkspaceEdit)pFeatWork).IsBeingEdited());
        }

        [Fact]
        public void SimplifyMendsAPolygonWhoseHoleIsListedFirst()
        {
            IFeatureWorkspace pFeatWork = NewWorkspace();
            VCTReader pReader = Reader(Sample().Replace("4\n2001,2002,0,2004", "4\n2004,0,2001,2002"), pFeatWork, new List<string>());
            pReader.Simplify = true;

            Assert.True(pReader.ExecuteImport());

            // StartsWith checks only parcel 3001, which must match the first test's polygon.
            Assert.StartsWith("3001|'2001010100'|'00000001'|'0103'|'灌木林地'|9100|2026-05-01|[100 100,100 0,0 0,0 100,100 100](30 30,60 30,60 60,30 60,30 30)\n", Dump(pFeatWork.OpenFeatureClass("DLTBGX")));
        }

        [Fact]
        public void FailsWithoutThePointSection()
        {
            List<string> log = new List<string>();

            // Renaming the section marker makes the import fail and log that the point section is
            // missing.
            Assert.False(Reader(Sample().Replace("PointBegin", "Points"), NewWorkspace(), log).ExecuteImport());

            Assert.Contains("错误||PointBegin部分丢失", log);
        }

        [Fact]
        public void CutsTextToItsWidthAndLeavesABlankNumberEmpty()
        {
            // DLMC is declared without a width, which keeps its text whole.
            string sText = Sample().Replace("3001,2001010100,00000001,0103,灌木林地,9100.00,", "3001,2001010100,000000019,0103,灌木林地, ,").Replace("DLMC,Char,60", "DLMC,Char");

            IFeatureWorkspace pFeatWork = Import(sText);

            IFeature pParcel = pFeatWork.OpenFeatureClass("DLTBGX").Search(null, false).NextFeature();
            // "000000019" is cut to its eight-character width, giving "00000001".
            Assert.Equal("00000001", pParcel.get_Value(pParcel.Fields.FindField("TBBH")));
            // A blank numeric value is stored as DBNull rather than zero.
            Assert.Equal(DBNull.Value, pParcel.get_Value(pParcel.Fields.FindField("TBMJ")));
            Assert.Equal("灌木林地", pParcel.get_Value(pParcel.Fields.FindField("DLMC")));
        }
    }
}
