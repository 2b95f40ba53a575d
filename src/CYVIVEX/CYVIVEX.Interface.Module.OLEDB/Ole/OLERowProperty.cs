namespace CYVIVEX.Interface.Module.OLEDB
{
    using System.Activities;
    using System.Data;
    using CYVIVEX.WorkflowBase.Activities.Interface;

    /// <summary>
    /// Class to hold a data row as a property
    /// </summary>
    public class OLERowProperty : NestedExecutionProperty<DataRow>, System.Activities.IExecutionProperty
    {
        DataRow m_row;

        /// <summary>
        /// Row Name
        /// </summary>
        public const string Name = "OLERowProperty";

        /// <summary>
        /// Initializes a new instance of the <see cref="OLERowProperty" /> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public OLERowProperty(DataRow row)
        {
            // The row is stored as given, without a null check; NewRow starts false until set.
            this.m_row = row;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [new row].
        /// </summary>
        /// <value><c>true</c> if [new row]; otherwise, <c>false</c>.</value>
        public bool NewRow { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>The row.</value>
        public DataRow Row
        {
            get
            {
                return m_row;
            }
            set
            {
                // Replacing the row leaves NewRow unchanged, so callers must keep the two
                // consistent themselves.
                m_row = value;
            }
        }
    }
}
