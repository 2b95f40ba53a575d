namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the activities that show their header only
    /// </summary>
    public partial class UBIKOLEDefaultDesigner
    {
        public UBIKOLEDefaultDesigner()
        {
            InitializeComponent();
        }
    }
}
