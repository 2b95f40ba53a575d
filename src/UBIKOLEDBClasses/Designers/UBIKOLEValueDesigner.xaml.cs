namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the value activity
    /// </summary>
    public partial class UBIKOLEValueDesigner
    {
        public UBIKOLEValueDesigner()
        {
            InitializeComponent();
        }
    }
}
