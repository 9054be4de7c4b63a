// Stand-in for ArcGIS's ArcObjects geoprocessing (ESRI.ArcGIS.Geoprocessor, AnalysisTools,
// DataManagementTools). The geoprocessing tools belong to the host GIS system and do not run
// here: Execute only says so through the messages.
using System.Collections.Generic;

namespace ESRI.ArcGIS.Geoprocessor
{
    public class Geoprocessor
    {
        private IList<string> m_Messages = new List<string>();

        public object Execute(object process, object trackCancel)
        {
            m_Messages.Add(process.GetType().Name + ": geoprocessing tools do not run in the ArcObjects stand-in");
            return null;
        }

        public int MessageCount
        {
            get { return m_Messages.Count; }
        }

        public string GetMessage(int index)
        {
            return m_Messages[index];
        }
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    public class Identity
    {
        public object in_features { get; set; }
        public object identity_features { get; set; }
        public object join_attributes { get; set; }
        public object relationship { get; set; }
        public object out_feature_class { get; set; }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    public class PolygonToLine
    {
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }
}
