// Stand-in for ArcGIS's ArcObjects (ESRI.ArcGIS.esriSystem and ESRI.ArcGIS.ADF): the host GIS
// system is not rebuilt here. Only the members that UpdateVCT names are declared.
namespace ESRI.ArcGIS.esriSystem
{
    public enum esriUnits
    {
        esriMeters,
        esriDecimalDegrees
    }

    public interface IName
    {
        object Open();
    }

    /// <summary>
    /// Connection properties. The in-memory stand-in connects to nothing, so it holds none.
    /// </summary>
    public interface IPropertySet
    {
    }

    /// <summary>
    /// Class id of a feature class's behaviour. The stand-in gives every class plain behaviour.
    /// </summary>
    public class UID
    {
    }
}

namespace ESRI.ArcGIS.ADF
{
    public class ComReleaser
    {
        /// <summary>
        /// Nothing to release: every stand-in object lives in managed memory.
        /// </summary>
        public static void ReleaseCOMObject(object o)
        {
        }
    }
}
