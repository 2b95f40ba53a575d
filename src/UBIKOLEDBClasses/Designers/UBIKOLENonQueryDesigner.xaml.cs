namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the non-query statement activity
    /// </summary>
    public partial class UBIKOLENonQueryDesigner
    {
        public UBIKOLENonQueryDesigner()
        {
            InitializeComponent();
        }
    }
}
