namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.Data;

    /// <summary>
    /// transaction details for a given table
    /// </summary>
    public class OLETransactionProperty
    {
        /// <summary>
        /// Transaction modes
        /// </summary>
        public enum TransactionModes { Edit, Insert };

        /// <summary>
        /// Gets or sets the data row.
        /// </summary>
        /// <value>The data row.</value>
        public DataRow DataRow { get; set; }

        /// <summary>
        /// Gets or sets the data table.
        /// </summary>
        /// <value>The data table.</value>
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the transaction mode.
        /// </summary>
        /// <value>The transaction mode.</value>
        public TransactionModes TransactionMode { get; set; }
    }
}
