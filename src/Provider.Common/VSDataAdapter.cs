/*
 * Wraps the provider's DbDataAdapter, which VSConnection.CreateDataAdapter builds with the command
 * as its select command; callers fill through DbDataAdapterInst.
 */
using System.Data.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// Fills data sets from a VSCommand.
    /// </summary>
    public class VSDataAdapter
    {
        private readonly DbDataAdapter m_adapter;

        public VSDataAdapter(DbDataAdapter adapter)
        {
            m_adapter = adapter;
        }

        public DbDataAdapter DbDataAdapterInst
        {
            get { return m_adapter; }
        }
    }
}
