using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Clients.Ixtano.Models;
using Ixtano.Services;
using Plugin.Extension;
using Resto.Front.Api;
using Serilog;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// iiko's log (the iikoFront stand-in's, into a string), a logger that writes into it through IikoSink,
    /// and the Ixtano services stand-in on a free port of 127.0.0.1, started by Start().
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public const string OrganizationId = "5b0f3e2a-8c1d-4e6f-9a7b-0c2d4e6f8a10";
        public static readonly string ConfigPath = Path.Combine(
            Path.GetDirectoryName(typeof(Ixtano.PluginContext).Assembly.Location), Ixtano.PluginContext.ConfigFileName);

        public readonly StringWriter IikoLog = new StringWriter();
        public readonly ILogger Logger;
        public readonly IxtanoConfig Config;
        private readonly int _port;
        private IxtanoServer _server;

        public TestHost()
        {
            // Port 0 makes the OS pick a free port; the probe is stopped at once so that
            // IxtanoServer can bind that port in Start.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = $"http://127.0.0.1:{_port}";
            Config = new IxtanoConfig
            {
                MenuUrl = url, MenuToken = "menu-token", OrganizationUrl = url, OrganizationToken = "organization-token",
                TerminalId = OrganizationId
            };
            PluginContext.Log = new ConsoleLog(IikoLog);
            PluginContext.Operations = new HostOperations();
            Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger();
        }

        public TestHost Start(string productsFile = "products.json")
        {
            // products.json and organizations.json are read from the test output directory;
            // passing another productsFile lets a test serve its own menu answer.
            var data = AppDomain.CurrentDomain.BaseDirectory;
            _server = new IxtanoServer(_port, Path.Combine(data, productsFile), Path.Combine(data, "organizations.json"),
                Config.MenuToken, Config.OrganizationToken);
            return this;
        }

        public void WriteConfigFile()
        {
            using (var file = File.Create(ConfigPath))
                new XmlSerializer(typeof(IxtanoConfig)).Serialize(file, Config);
        }

        public void Dispose()
        {
            _server?.Dispose();
            // File.Delete does nothing when the file is absent, so this also works for tests that
            // never called WriteConfigFile.
            File.Delete(ConfigPath);
        }
    }
}
