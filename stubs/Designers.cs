// Stand-in for the module's WPF activity designers (src/UBIKOLEDBClasses/Designers/), which build for net48 only:
// the type names the [Designer] attributes name, for the net10.0 build.
namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    public class UBIKOLEScopeDesigner
    {
    }

    public class UBIKOLETableDesigner
    {
    }

    public class UBIKOLEQueryDesigner
    {
    }

    public class UBIKOLERowDesigner
    {
    }

    public class UBIKOLEValueDesigner
    {
    }

    public class UBIKOLENonQueryDesigner
    {
    }

    public class UBIKOLEDefaultDesigner
    {
    }
}
