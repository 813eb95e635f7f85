/*
 * Defines the supported database kinds and a value-type bundle of per-run settings: connection
 * name and string, rollback and stop-on-error flags, and a status proxy.
 */
using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.DataTools
{
    public enum DatabaseType
    {
        SqlServer = 1,
        Oracle = 2
    }

    public struct RunParameters
    {
        public string ConnectionName;
        public string ConnectionString;
        public bool GlobalRollBackOnSuccess;
        public bool GlobalRollBackOnError;
        public bool StopOnError;
        public bool RollbackLastError;
        public StatusProxy StatusProxyList;
    }
}
