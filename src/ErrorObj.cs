/*
 * Holds one error record as two public strings, a type and a description, both filled by the
 * constructor.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.esriSystem;



namespace UpdateVCT
{
    //Define the object for Mismatch Errors Table
    public class ErrorObj
    {
        public string Type = "";
        public string ErrDesc = "";

        /// <summary>
        /// The only constructor stores its arguments as given, null included, so the empty-string
        /// defaults above are always overwritten.
        /// </summary>
        public ErrorObj(string type, string desc)
        {
            Type = type;
            ErrDesc = desc;
        }
    }

}
