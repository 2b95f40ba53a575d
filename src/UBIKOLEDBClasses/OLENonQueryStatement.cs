/*
 * Marks statement text as meant for ExecuteNonQueryStatement rather than as a query.
 */
using System.Data.OleDb;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLENonQueryStatement : OLEStatement
    {
        public OLENonQueryStatement(string statement) : base(statement) 
        {
        }
    }
}
