using System.Data;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    public static class DataUtility
    {
        /// <summary>
        /// A new table of the given type holding copies of the rows, with their row states.
        /// </summary>
        public static TTable CreateTable<TTable, TRow>(TRow[] rows)
            where TTable : DataTable, new()
            where TRow : DataRow
        {
            TTable table = new TTable();
            foreach (TRow row in rows)
            {
                table.ImportRow(row);
            }
            return table;
        }
    }
}
