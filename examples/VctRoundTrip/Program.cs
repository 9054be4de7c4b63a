/*
 * Runs an import-then-export round trip from the command line. VCTReader loads the input file into
 * a newly created geodatabase workspace. The standard layer names in dbstructure.xml then decide
 * which classes to reopen, and VCTWriter writes the reopened classes to the output path. The
 * reader and the writer each report through eventLogMsg, which is wired to the console before each
 * one runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using UpdateVCT;
using valralia.XMLConfig.StdLyr;

namespace VctRoundTrip
{
    /// <summary>
    /// VctRoundTrip.exe IN.vct OUT.vct: the host's part. Imports IN.vct into a new, empty
    /// geodatabase, prints each imported class with its feature count, and writes those classes
    /// out to OUT.vct. The exit code is 0 only when both succeed.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Anything other than exactly two arguments prints the usage line and exits with 2,
            // which keeps it apart from the 1 used for a failed import or export.
            if (args.Length != 2)
            {
                Console.WriteLine("用法：VctRoundTrip.exe IN.vct OUT.vct");
                return 2;
            }
            // UTF-8 without a byte-order mark, so the layer names and log messages printed after
            // this point carry no leading BOM bytes.
            Console.OutputEncoding = new UTF8Encoding(false);
            IWorkspaceName pWorkspaceName = new FileGDBWorkspaceFactoryClass().Create(Path.GetTempPath(), "VctRoundTrip.gdb", null, 0);
            IFeatureWorkspace pFeatWork = (IFeatureWorkspace)((IName)pWorkspaceName).Open();

            VCTReader pReader = new VCTReader(args[0], pFeatWork);
            pReader.eventLogMsg += Console.WriteLine;
            if (!pReader.ExecuteImport())
            {
                return 1;
            }

            LayerStruct pLayerStruct = new LayerStruct();
            pLayerStruct.InitFromXML(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbstructure.xml"));
            Dictionary<string, IFeatureClass> pClasses = new Dictionary<string, IFeatureClass>();
            // Each standard layer in the template is tried in turn. A name that fails to open with
            // a COMException is skipped, so only the classes the import created reach the writer.
            foreach (string sName in pLayerStruct.m_DicStdLayers.Keys)
            {
                try
                {
                    IFeatureClass pFeatureClass = pFeatWork.OpenFeatureClass(sName);
                    pClasses.Add(sName, pFeatureClass);
                    Console.WriteLine("{0}: {1}", sName, pFeatureClass.FeatureCount(null));
                }
                catch (COMException)
                {
                    // Not in IN.vct.
                }
            }

            VCTWriter pWriter = new VCTWriter();
            pWriter.eventLogMsg += Console.WriteLine;
            return pWriter.ExecuteWrite(pClasses, args[1]) ? 0 : 1;
        }
    }
}
