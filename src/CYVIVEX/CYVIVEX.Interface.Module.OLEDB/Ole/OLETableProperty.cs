namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.Activities;
    using System.Data;
    using System.Collections.Generic;
    using CYVIVEX.WorkflowBase.Activities.Interface;

    /// <summary>
    /// class to describe data transactions
    /// </summary>
    public class OLETableProperty : NestedExecutionProperty<DataTable>, System.Activities.IExecutionProperty
    {
        private DataTable m_table;
        /// <summary>
        /// Both lists are created in the constructor and have no setter, so they are never null and
        /// callers fill them in place.
        /// </summary>
        private List<OLEColumnDescriptor> m_columns;
        private List<OLETransactionProperty> m_transactions;

        /// <summary>
        /// The name
        /// </summary>
        public const string Name = "OLETableProperty";

        /// <summary>
        /// Initializes a new instance of the <see cref="OLETableProperty" /> class.
        /// </summary>
        /// <param name="table">The table.</param>
        public OLETableProperty(DataTable table)
        {
            // The table is stored as given and cannot be replaced later.
            this.m_table = table;
            this.m_columns = new List<OLEColumnDescriptor>();
            this.m_transactions = new List<OLETransactionProperty>();
        }

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <value>The table.</value>
        public DataTable Table
        {
            get
            {
                return m_table;
            }
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public List<OLEColumnDescriptor> Columns
        {
            get
            {
                return m_columns;
            }
        }

        /// <summary>
        /// Gets the transactions.
        /// </summary>
        /// <value>The transactions.</value>
        public List<OLETransactionProperty> Transactions
        {
            // Returns the live list, so entries added by one caller are seen by every holder of
            // this property.
            get
            {
                return m_transactions;
            }
        }
    }
}
