/*
 * Shared helpers for the UpdateVCT tests. Each test gets fresh temporary folders and its own
 * in-memory geodatabase. It writes VCT text in GB2312 for VCTReader and reads exported files back
 * through VCTWriter. Ring and Insert build rows the way a host program would, and Dump turns a
 * feature class into one text line per row so tests can compare contents as strings. Ring adds X0
 * and Y0 to coordinates and Dump subtracts them, so tests work with small numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using UpdateVCT;
using Xunit;

namespace UpdateVCT.Tests
{
    /// <summary>
    /// Tests that join the "VCT" collection share one TemplateFixture, built before the first of
    /// them runs, and xUnit does not run the tests of one collection in parallel.
    /// </summary>
    [CollectionDefinition("VCT")]
    public class VctCollection : ICollectionFixture<TemplateFixture>
    {
    }

    /// <summary>
    /// The program that uses the library ships dbstructure.xml beside its .exe. Under dotnet test
    /// the running .exe is the SDK's test host, so the template is copied to its folder.
    /// </summary>
    public class TemplateFixture
    {
        public TemplateFixture()
        {
            // Overwrite is true, so a template left from an earlier run is replaced instead of
            // making File.Copy throw.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbstructure.xml"), Path.Combine(Application.StartupPath, "dbstructure.xml"), true);
        }
    }

    public static class VctTestKit
    {
        /// <summary>
        /// The VCT text handed to Reader and the exported file read by Export both use this
        /// encoding, so Chinese names survive the round trip.
        /// </summary>
        public static readonly Encoding GB2312 = Encoding.GetEncoding("GB2312");
        /// <summary>
        /// Ring(0,0, 10,0) places vertices at (39500000, 4400000) and (39500010, 4400000), and Dump
        /// prints them back as "0 0,10 0".
        /// </summary>
        public const double X0 = 39500000;
        public const double Y0 = 4400000;

        /// <summary>
        /// examples/sample.vct, with \n line ends.
        /// </summary>
        public static string Sample()
        {
            // Line ends are normalised so expected text written with \n compares equal whether or
            // not the file holds CRLF.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.vct"), GB2312).Replace("\r\n", "\n");
        }

        public static string NewDir()
        {
            // A GUID-named folder under the temp path keeps each call's files apart from every
            // other test.
            string sDir = Path.Combine(Path.GetTempPath(), "UpdateVCT.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        public static IFeatureWorkspace NewWorkspace()
        {
            IWorkspaceName pName = new FileGDBWorkspaceFactoryClass().Create(NewDir(), "test.gdb", null, 0);
            return (IFeatureWorkspace)((IName)pName).Open();
        }

        public static VCTReader Reader(string vctText, IFeatureWorkspace pFeatWork, IList<string> log)
        {
            string sPath = Path.Combine(NewDir(), "in.vct");
            File.WriteAllText(sPath, vctText, GB2312);
            VCTReader pReader = new VCTReader(sPath, pFeatWork);
            // The log list collects each message the reader raises, so a test can assert on it
            // after ExecuteImport.
            pReader.eventLogMsg += log.Add;
            return pReader;
        }

        /// <summary>
        /// A new geodatabase holding what the VCT text imports.
        /// </summary>
        public static IFeatureWorkspace Import(string vctText)
        {
            IFeatureWorkspace pFeatWork = NewWorkspace();
            // The assertion fails the calling test at once if the import reports failure; the
            // reader's messages go to a throwaway list.
            Assert.True(Reader(vctText, pFeatWork, new List<string>()).ExecuteImport());
            return pFeatWork;
        }

        /// <summary>
        /// The named classes of the workspace that exist, keyed by standard name.
        /// </summary>
        public static Dictionary<string, IFeatureClass> Classes(IFeatureWorkspace pFeatWork, params string[] names)
        {
            Dictionary<string, IFeatureClass> pClasses = new Dictionary<string, IFeatureClass>();
            foreach (string sName in names)
            {
                // Each name is opened without a catch, so every name passed must exist in the
                // workspace.
                pClasses.Add(sName, pFeatWork.OpenFeatureClass(sName));
            }
            return pClasses;
        }

        public static VCTWriter Writer(IList<string> log)
        {
            VCTWriter pWriter = new VCTWriter();
            // Each writer gets its own fresh TemporaryDirectory, so nothing it puts there is
            // shared between tests.
            pWriter.TemporaryDirectory = NewDir();
            pWriter.eventLogMsg += log.Add;
            return pWriter;
        }

        /// <summary>
        /// Runs the export and gives the file's text, with \n line ends.
        /// </summary>
        public static string Export(VCTWriter pWriter, Dictionary<string, IFeatureClass> pClasses, out string sPath)
        {
            sPath = Path.Combine(NewDir(), "out.vct");
            Assert.True(pWriter.ExecuteWrite(pClasses, sPath));
            return File.ReadAllText(sPath, GB2312).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Every row of the class, one a line: its values (text quoted, dates as yyyy-MM-dd) and
        /// its shape, with coordinates taken from X0 and Y0. A polygon gives each exterior ring in
        /// brackets followed by its holes in parentheses.
        /// </summary>
        public static string Dump(IFeatureClass pFeatureClass)
        {
            StringBuilder sb = new StringBuilder();
            IFeatureCursor pCursor = pFeatureClass.Search(null, false);
            IFeature pFeature;
            while ((pFeature = pCursor.NextFeature()) != null)
            {
                for (int i = 0; i < pFeature.Fields.FieldCount; i++)
                {
                    esriFieldType eType = pFeature.Fields.get_Field(i).Type;
                    // Object ids and the shape are left out of the value list; for example, a text
                    // NAME and an integer CODE give 'a'|3| before the shape.
                    if (eType != esriFieldType.esriFieldTypeOID && eType != esriFieldType.esriFieldTypeGeometry)
                    {
                        object oValue = pFeature.get_Value(i);
                        sb.Append(oValue is string ? "'" + oValue + "'" : oValue is DateTime ? ((DateTime)oValue).ToString("yyyy-MM-dd") : oValue.ToString()).Append('|');
                    }
                }
                IPolygon4 pPolygon = pFeature.Shape as IPolygon4;
                if (pPolygon != null)
                {
                    // The exterior bag yields the clockwise rings in the order added, and each
                    // one's holes are the counter-clockwise rings it contains, so a hole outside
                    // every exterior ring is never printed.
                    IEnumGeometry pExteriors = (IEnumGeometry)pPolygon.ExteriorRingBag;
                    IRing pExterior;
                    while ((pExterior = pExteriors.Next() as IRing) != null)
                    {
                        sb.Append('[').Append(Coords(pExterior)).Append(']');
                        IEnumGeometry pInteriors = (IEnumGeometry)pPolygon.get_InteriorRingBag(pExterior);
                        IGeometry pInterior;
                        while ((pInterior = pInteriors.Next()) != null)
                        {
                            sb.Append('(').Append(Coords(pInterior)).Append(')');
                        }
                    }
                }
                else
                {
                    sb.Append(Coords(pFeature.Shape));
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }

        private static string Coords(IGeometry pGeometry)
        {
            IPointCollection pPoints = pGeometry as IPointCollection;
            // A geometry that is not a point collection is taken to be a single point; get_Point
            // hands back copies, so reading them leaves the shape untouched.
            IList<IPoint> pList = pPoints == null ? new List<IPoint> { (IPoint)pGeometry } : Enumerable.Range(0, pPoints.PointCount).Select(pPoints.get_Point).ToList();
            return string.Join(",", pList.Select(p => (p.X - X0) + " " + (p.Y - Y0)));
        }

        public static IRing Ring(params double[] xy)
        {
            object opt = Type.Missing;
            IRing pRing = new RingClass();
            // xy holds x,y pairs in order. Listing them clockwise, as in Ring(0,0, 0,10, 10,10,
            // 10,0), makes an exterior ring; counter-clockwise makes a hole.
            for (int i = 0; i < xy.Length; i += 2)
            {
                IPoint pPoint = new PointClass();
                pPoint.PutCoords(X0 + xy[i], Y0 + xy[i + 1]);
                ((IPointCollection)pRing).AddPoint(pPoint, ref opt, ref opt);
            }
            // Close repeats the first vertex when the last differs, so Ring(0,0, 10,0, 10,10) ends
            // with four vertices.
            pRing.Close();
            return pRing;
        }

        /// <summary>
        /// Adds a row the way a host program fills a class: a buffer through an insert cursor.
        /// </summary>
        public static void Insert(IFeatureClass pFeatureClass, IGeometry pShape, params object[] nameValues)
        {
            IFeatureBuffer pBuffer = pFeatureClass.CreateFeatureBuffer();
            pBuffer.Shape = pShape;
            // nameValues alternates field name and value, as in Insert(fc, shape, "NAME", "a",
            // "CODE", 3); FindField turns each name into the index set_Value needs.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                pBuffer.set_Value(pFeatureClass.FindField((string)nameValues[i]), nameValues[i + 1]);
            }
            IFeatureCursor pCursor = pFeatureClass.Insert(true);
            pCursor.InsertFeature(pBuffer);
            // Insert(true) asks for a buffering cursor, and Flush writes the buffered row into the
            // class.
            pCursor.Flush();
        }
    }
}
