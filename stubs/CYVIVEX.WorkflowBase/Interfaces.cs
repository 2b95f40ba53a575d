// Stand-in for the CYVIVEX platform (CYVIVEX.Injection, CYVIVEX.Interface.Data.Kernel), which can't be had here:
// only the members the OLE DB module uses.
using System.Data;

namespace CYVIVEX.Injection
{
    /// <summary>
    /// Marks a plug-in that the platform discovers through MEF
    /// </summary>
    public interface ICyvivexPlugin
    {
    }
}

namespace CYVIVEX.Interface.Data.Kernel
{
    /// <summary>
    /// Describes a column of a table
    /// </summary>
    public interface IColumnDescriptor
    {
        string Name { get; }
        string ParameterName { get; }
        DbType Type { get; }
        bool IsPrimary { get; }
    }

    /// <summary>
    /// Marks a data set that is kept in a file
    /// </summary>
    public interface IFileBasedDataSet
    {
    }
}
