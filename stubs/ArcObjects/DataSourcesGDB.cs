// Stand-in for ArcGIS's ArcObjects workspace factories (ESRI.ArcGIS.DataSourcesGDB): each one
// names a workspace that opens in memory. Nothing is written to disk.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public abstract class WorkspaceFactoryBase : IWorkspaceFactory
    {
        private esriWorkspaceType m_Type;

        protected WorkspaceFactoryBase(esriWorkspaceType type)
        {
            m_Type = type;
        }

        /// <summary>
        /// The workspace's PathName is the folder joined with the name.
        /// </summary>
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            return new WorkspaceName(System.IO.Path.Combine(parentDirectory, name), m_Type, connectionProperties);
        }
    }

    public class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public FileGDBWorkspaceFactoryClass() : base(esriWorkspaceType.esriLocalDatabaseWorkspace)
        {
        }
    }

    public class AccessWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public AccessWorkspaceFactoryClass() : base(esriWorkspaceType.esriLocalDatabaseWorkspace)
        {
        }
    }

    public class SdeWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        public SdeWorkspaceFactoryClass() : base(esriWorkspaceType.esriRemoteDatabaseWorkspace)
        {
        }
    }
}
