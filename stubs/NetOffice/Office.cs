// Stand-in for NetOffice.OfficeApi, the API that all Office hosts share. The report writer only
// imports its namespaces; the add-in's ribbon and command bar types come here as it needs them.
namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}

namespace NetOffice.OfficeApi.Tools
{
    // The report writer imports this namespace and calls nothing in it.
    public static class ToolsNamespace { }
}

namespace NetOffice.OfficeApi.Tools.Utils
{
    // The report writer imports this namespace and calls nothing in it.
    public static class UtilsNamespace { }
}
