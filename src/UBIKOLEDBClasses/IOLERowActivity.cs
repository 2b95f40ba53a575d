namespace CYVIVEX.Interface.Module.OLEDB
{
    /// <summary>
    /// Marks the activities that provide a row to the EditOLEValue activities within them
    /// </summary>
    public interface IOLERowActivity
    {
    }
}
