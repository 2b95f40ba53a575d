/*
 * Declares the contract an OLE DB source offers: connecting, reading described tables, running
 * non-query statements, looking up loaded tables, queuing changed rows for Update, and reporting
 * errors; IOLEExcel adds header and worksheet information.
 */
using System.Data;
using CYVIVEX.Interface.Data.Kernel;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public interface IOLEDatabase
    {
        string OLEConnectString { get; }
        bool OpenConnection();
        bool ReadDataFromTable(OLETableDescriptor table);
        int ExecuteNonQueryStatement(OLENonQueryStatement statement);
        bool TryGetDataTable(string name, out DataTable table);
        void RegisterForUpdate(DataRow row);
        bool Update();
        string[] ErrorStack();
    }

    public interface IOLEExcel : IOLEDatabase, IFileBasedDataSet
    {
        bool ContainsHeaders { get; }
        string[] WorksheetNames { get; }
    }
}
