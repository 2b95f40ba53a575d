namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the table scope
    /// </summary>
    public partial class UBIKOLETableDesigner
    {
        public UBIKOLETableDesigner()
        {
            InitializeComponent();
        }
    }
}
