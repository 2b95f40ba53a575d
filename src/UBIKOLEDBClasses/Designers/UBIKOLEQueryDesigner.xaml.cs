namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the query scope
    /// </summary>
    public partial class UBIKOLEQueryDesigner
    {
        public UBIKOLEQueryDesigner()
        {
            InitializeComponent();
        }
    }
}
