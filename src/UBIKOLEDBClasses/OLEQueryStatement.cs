/*
 * Marks statement text as a row-returning query, as used by OLEQueryDescriptor.
 */
using System.Data.OleDb;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEQueryStatement : OLEStatement
    {
        public OLEQueryStatement(string statement) : base(statement)
        {
        }
    }
}
