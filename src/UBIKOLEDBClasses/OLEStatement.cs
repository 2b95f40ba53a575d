/*
 * Holds statement text, set at construction and changeable afterwards.
 */
using System.Data.OleDb;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public abstract class OLEStatement
    {
        public string Statement { get; set; }
        public OLEStatement(string statement)
        {
            Statement = statement;
        }
    }
}
