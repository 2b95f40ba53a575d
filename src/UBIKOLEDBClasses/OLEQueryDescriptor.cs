/*
 * Describes a result set defined by its own query text: the text replaces the generated SELECT
 * when present, and when no table name is set, the name is taken from the text after FROM.
 */
using System;
using System.Data.OleDb;

namespace CYVIVEX.Interface.Module.OLEDB
{
    public class OLEQueryDescriptor : OLETableDescriptor
    {
        public virtual OLEQueryStatement OLEStatement { get; set; }

        /// <summary>
        /// Reports false, where the base descriptor reports true.
        /// </summary>
        public override bool ExecuteOnDbOpen()
        {
            return false;
        }

        public override string SelectStatement(OLEBase ole)
        {
            if (OLEStatement != null && !string.IsNullOrEmpty(OLEStatement.Statement))
            {
                return OLEStatement.Statement;
            }
            return base.SelectStatement(ole);
        }

        public override string TableName
        {
            get 
            {
                string statement = null;
                if (OLEStatement != null && !string.IsNullOrEmpty(OLEStatement.Statement))
                {
                    statement = OLEStatement.Statement;
                }
                // Example: with no TableName set, SELECT a FROM Orders WHERE x=1 gives Orders, and
                // SELECT * FROM Orders gives Orders through the no-space branch; the match must
                // start after position 0.
                if (string.IsNullOrEmpty(base.TableName) && !string.IsNullOrEmpty(statement))
                {
                    // Parse select statement
                    int pos = statement.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
                    if (pos > 0)
                    {
                        pos += " FROM ".Length;
                        int endPos = statement.IndexOf(" ", pos);
                        if (endPos > 0)
                        {
                            return statement.Substring(pos, endPos - pos);
                        }
                        return statement.Substring(pos);
                    }
                }
                return base.TableName; 
            }
            set
            {
                base.TableName = value;
            }
        }
    }
}
