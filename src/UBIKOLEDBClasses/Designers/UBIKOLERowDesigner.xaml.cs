namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the row activities
    /// </summary>
    public partial class UBIKOLERowDesigner
    {
        public UBIKOLERowDesigner()
        {
            InitializeComponent();
        }
    }
}
