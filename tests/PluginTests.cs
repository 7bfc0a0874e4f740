using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Clients.Ixtano.Clients;
using Clients.Ixtano.Extensions;
using Clients.Ixtano.Models;
using LazyCache;
using RestSharp;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StartLogsOrganizationMenuAndBannerAndStopEndsWithPluginStopped()
        {
            using (var host = new TestHost().Start())
            {
                host.WriteConfigFile();
                var plugin = new EntryPoint();
                // The log is read right after construction, so all start-up logging must be
                // finished by then.
                var started = host.IikoLog.ToString();
                Assert.Contains("\"Ixtano Chilonzor\", ИНН: \"301234567\"", started);
                Assert.Contains("Ikpu: \"10202001001000000\", PackageCode: \"1507441\"", started);
                Assert.Contains("[WARN] Start project:\"iiko-ixtano\"", started);
                Assert.Contains("[WARN] Информация об устрйостве", started);
                // The Bearer token for the menu service must not leak into iiko's log.
                Assert.DoesNotContain(host.Config.MenuToken, started);
                plugin.Dispose();
                // EndsWith requires the stop message to be the last line written.
                Assert.EndsWith("[INFO] Plugin stopped." + Environment.NewLine, host.IikoLog.ToString());
            }
        }

        [Fact]
        public void PluginContextReadsIxtanoConfigXmlOrTakesDefault()
        {
            using (var host = new TestHost())
            {
                host.WriteConfigFile();
                Ixtano.PluginContext.Initialize();
                Assert.Equal(host.Config.MenuUrl, Ixtano.PluginContext.Config.MenuUrl);
                // The configured TerminalId is the organization id that OrganizationClient looks
                // up when it is given none.
                Assert.Equal(TestHost.OrganizationId, Ixtano.PluginContext.Config.TerminalId);
                File.Delete(TestHost.ConfigPath);
                Ixtano.PluginContext.Initialize();
                Assert.Equal(IxtanoConfig.Default.MenuUrl, Ixtano.PluginContext.Config.MenuUrl);
            }
        }

        [Fact]
        public void IikoSinkWritesEachLevelIntoIikoLog()
        {
            using (var host = new TestHost())
            {
                host.Logger.Error(new InvalidOperationException("boom"), "with exception");
                host.Logger.Error("error");
                host.Logger.Information("information");
                host.Logger.Warning("warning");
                host.Logger.Debug("debug");
                host.Logger.Fatal(new InvalidOperationException("crash"), "fatal");
                // Error and Fatal map to [ERROR], Information to [INFO], and Warning and Debug to
                // [WARN]. An exception goes on its own line; it was never thrown, so it has no
                // stack trace and adds exactly one line.
                Assert.Equal(
                    new[] { "[ERROR] with exception", "System.InvalidOperationException: boom", "[ERROR] error",
                        "[INFO] information", "[WARN] warning", "[WARN] debug", "[ERROR] fatal",
                        "System.InvalidOperationException: crash" },
                    host.IikoLog.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }

    public class ClientTests
    {
        [Fact]
        public void MenuIsMappedCollapsedAndFoundById()
        {
            using (var host = new TestHost().Start())
            {
                var client = new MenuItemsClient(host.Config, host.Logger);
                Assert.Equal(new[] { "Плов", "Самса", "Чай зелёный" }, client.GetMenuItems().Select(item => item.Name));
                var plov = client.GetProduct(Guid.Parse("3f1c2b9e-5a47-4c1d-9e2a-7b6d8c0f1a21"));
                Assert.Equal(("10202001001000000", "1507441", "шт"), (plov.Ikpu, plov.PackageCode, plov.Units));
                // The random id matches nothing and is dropped. The answer follows menu order, not
                // list order: the tea id comes first in ids but last in the result.
                var ids = new List<Guid> { Guid.Parse("c2d8f6a0-7e19-4b3a-a5c4-6f0e1d2b3a77"), plov.Id, Guid.NewGuid() };
                Assert.Equal(new[] { "Плов", "Чай зелёный" }, client.GetProduct(ids).Select(item => item.Name));
            }
        }

        [Fact]
        public void UnsuccessfulMenuIsEmptyWithoutWarning()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"success\":false,\"message\":\"no menu\",\"data\":null}");
            using (var host = new TestHost().Start(file))
            {
                // A success:false body, although the HTTP call succeeds, gives an empty menu and
                // no warning, unlike the failing-service case.
                Assert.Empty(new MenuItemsClient(host.Config, host.Logger).GetMenuItems());
                Assert.DoesNotContain("[WARN]", host.IikoLog.ToString());
            }
            File.Delete(file);
        }

        [Fact]
        public void FailingMenuServiceGivesEmptyMenuWithWarningAndIsNotCached()
        {
            using (var host = new TestHost())
            {
                var client = new MenuItemsClient(host.Config, host.Logger);
                Assert.Empty(client.GetMenuItems());
                Assert.Contains("[WARN] При попытке получить меню", host.IikoLog.ToString());
                // The same client succeeds once the server is up, so the earlier empty answer was
                // not cached.
                host.Start();
                Assert.Equal(3, client.GetMenuItems().Count());
            }
        }

        [Fact]
        public void OrganizationIsFoundByIdOrConfiguredTerminalId()
        {
            using (var host = new TestHost().Start())
            {
                Assert.Equal("301234567", new OrganizationClient(host.Config, host.Logger).GetOrganization().Inn);
                host.Config.TerminalId = Guid.NewGuid().ToString();
                var client = new OrganizationClient(host.Config, host.Logger);
                // An unknown TerminalId gives null rather than an exception.
                Assert.Null(client.GetOrganization());
                Assert.Equal("Ixtano Chilonzor", client.GetOrganization(TestHost.OrganizationId).Name);
            }
        }
    }

    public class RestClientExtensionsTests
    {
        /// <summary>
        /// Counts "Request failed" lines, one per failed attempt logged.
        /// </summary>
        private static int Retries(TestHost host) => Regex.Matches(host.IikoLog.ToString(), "Request failed").Count;

        [Fact]
        public void SafeExecuteRetriesWhileThereIsNoAnswer()
        {
            using (var host = new TestHost())
            {
                var client = new MenuItemsClient(host.Config, host.Logger).RestClient;
                Assert.False(client.SafeExecute<object>(new RestRequest("/api/v1/products"), host.Logger, 2, 0).IsSuccessful);
                Assert.Equal(2, Retries(host));
                // With a null logger nothing is logged, so the count stays at 2. The successful
                // call at the end adds no line either, which is why the check after it still
                // expects 2.
                Assert.False(client.SafeExecute<object>(new RestRequest("/api/v1/products"), null, 1, 0).IsSuccessful);
                host.Start();
                Assert.True(client.SafeExecute<object>(new RestRequest("/api/v1/products"), host.Logger, 2, 0).IsSuccessful);
                Assert.Equal(2, Retries(host));
            }
        }

        [Fact]
        public void CachedExecuteAnswersSecondCallFromCache()
        {
            // There is no using here, because the host is disposed mid-test while its IikoLog is
            // still read afterwards.
            var host = new TestHost().Start();
            var client = new MenuItemsClient(host.Config, host.Logger).RestClient;
            var cache = new CachingService();
            Assert.True(client.CachedExecute<object>(new RestRequest("/api/v1/products"), host.Logger, cache).IsSuccessful);
            // With the server stopped, the second success can only come from the cache.
            host.Dispose();
            Assert.True(client.CachedExecute<object>(new RestRequest("/api/v1/products"), host.Logger, cache).IsSuccessful);
            Assert.Contains("были взяты из кэша", host.IikoLog.ToString());
        }

        [Fact]
        public void ExecuteTurnsThrownExceptionIntoErrorResponse()
        {
            using (var host = new TestHost())
            {
                // ThrowOnAnyError makes RestSharp throw on the refused connection. The logging
                // Execute extension must turn that into a response carrying ErrorException and an
                // [ERROR] line.
                var client = new RestClient(new RestClientOptions(host.Config.MenuUrl) { ThrowOnAnyError = true });
                Assert.NotNull(client.Execute(new RestRequest("/api/v1/products"), host.Logger).ErrorException);
                Assert.Contains("[ERROR] Get \"/api/v1/products\" failed.", host.IikoLog.ToString());
            }
        }
    }
}
