namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.Activities;
    using System.Collections.Generic;
    using CYVIVEX.WorkflowBase;
    using CYVIVEX.WorkflowBase.Activities.Interface;

    /// <summary>
    /// Nested Execution property
    /// </summary>
    public class OLEDBProperty : NestedExecutionProperty<OLEBase>, System.Activities.IExecutionProperty
    {
        OLEBase m_ole;
        /// <summary>
        /// Left null by the constructor, so Tables returns null until a list is assigned;
        /// Transactions, by contrast, starts as an empty list.
        /// </summary>
        List<OLETableDescriptor> m_tables;
        List<OLETransactionProperty> m_transactions;

        /// <summary>
        /// The name
        /// </summary>
        public const string Name = "OLEDBProperty";

        /// <summary>
        /// Initializes a new instance of the <see cref="OLEDBProperty" /> class.
        /// </summary>
        /// <param name="ole">The ole.</param>
        public OLEDBProperty(OLEBase ole)
        {
            // The OLE object is stored as given, without a null check, and has no setter, so it
            // stays fixed for the life of this property.
            this.m_ole = ole;
            this.m_transactions = new List<OLETransactionProperty>();
        }

        /// <summary>
        /// Gets the ole.
        /// </summary>
        /// <value>The ole.</value>
        public OLEBase OLEDB
        {
            get
            {
                return m_ole;
            }
        }

        /// <summary>
        /// Gets or sets the tables.
        /// </summary>
        /// <value>The tables.</value>
        public List<OLETableDescriptor> Tables
        {
            get
            {
                return m_tables;
            }
            set
            {
                m_tables = value;
            }
        }

        /// <summary>
        /// Gets or sets the transactions.
        /// </summary>
        /// <value>The transactions.</value>
        public List<OLETransactionProperty> Transactions
        {
            get
            {
                return m_transactions;
            }
            set
            {
                // Assigning replaces the list itself, so anyone holding the previous list no
                // longer sees what this property returns; null is accepted.
                m_transactions = value;
            }
        }
    }
}
