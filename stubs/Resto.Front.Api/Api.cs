// Stand-in for Resto.Front.Api, iikoFront's plug-in API (no registry serves it):
// only the members that the plug-in calls. Log and Operations are set by the host that loads the plug-in.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string text);
        void Warn(string text);
        void Error(string text);
        void Error(string text, Exception exception);
    }

    public sealed class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        Restaurant GetHostRestaurant();
        Guid GetHostAgentId();
        object GetHostDeliverySettings();
        object GetHostTerminalPointsOfSale();
        object GetHostTerminalSettings();
        object GetHostTerminalsGroup();
        object GetDeliverySection();
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}
