// Stand-in for iikoFront, the host that loads the plug-in: sets PluginContext.Log (to the console)
// and PluginContext.Operations (this machine's terminal and restaurant), creates the IFrontPlugin class
// of the assembly named on the command line, waits for Enter or the end of input, then disposes it.
// It does no licensing.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Resto.Front.Api
{
    public static class Host
    {
        public static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog(Console.Out);
            PluginContext.Operations = new HostOperations();
            var pluginType = Assembly.LoadFrom(args[0]).GetExportedTypes()
                .First(type => typeof(IFrontPlugin).IsAssignableFrom(type) && !type.IsAbstract);
            var plugin = (IFrontPlugin)Activator.CreateInstance(pluginType);
            Console.In.ReadLine();
            plugin.Dispose();
        }
    }

    public sealed class ConsoleLog : ILog
    {
        private readonly TextWriter _writer;

        public ConsoleLog(TextWriter writer)
        {
            _writer = writer;
        }

        public void Info(string text) => _writer.WriteLine("[INFO] " + text);

        public void Warn(string text) => _writer.WriteLine("[WARN] " + text);

        public void Error(string text) => _writer.WriteLine("[ERROR] " + text);

        public void Error(string text, Exception exception) => _writer.WriteLine("[ERROR] " + text + Environment.NewLine + exception);
    }

    public sealed class HostOperations : IOperationService
    {
        private static Guid MachineGuid(string part) =>
            new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(part + Environment.MachineName)));

        public Terminal GetHostTerminal() => new Terminal { Id = MachineGuid("terminal"), Name = Environment.MachineName };

        public Restaurant GetHostRestaurant() => new Restaurant { Name = Environment.MachineName, DepartmentCode = Environment.UserName };

        public Guid GetHostAgentId() => MachineGuid("agent");

        public object GetHostDeliverySettings() => new { DeliveryEnabled = false };

        public object GetHostTerminalPointsOfSale() => new[] { new { Id = MachineGuid("pos"), Name = Environment.MachineName } };

        public object GetHostTerminalSettings() => new { Environment.OSVersion.VersionString, Environment.ProcessorCount };

        public object GetHostTerminalsGroup() => new { Id = MachineGuid("group"), Name = Environment.MachineName };

        public object GetDeliverySection() => null;
    }
}
