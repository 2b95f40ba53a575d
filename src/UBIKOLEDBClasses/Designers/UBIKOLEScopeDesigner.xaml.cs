namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    /// <summary>
    /// Designer of the database scopes
    /// </summary>
    public partial class UBIKOLEScopeDesigner
    {
        public UBIKOLEScopeDesigner()
        {
            InitializeComponent();
        }
    }
}
