using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;

namespace Plugin {
    /// <summary>
    ///     Точка входа плагина для iiko 
    /// </summary>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin {
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint() {
            subscriptions = new Stack<IDisposable>();
            try {
                InitializeComponents();
                ViewSession.Initialize();
                Ixtano.Main.Run(subscriptions);
                ShowCashRegisterData();
            }
            catch (Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void ShowCashRegisterData() {
            try {
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", "iiko-ixtano", "0.5.24", "dev");
                var terminal = PluginContext.Operations.GetHostTerminal();
                var restaurant = PluginContext.Operations.GetHostRestaurant();
                var deliverySettings = PluginContext.Operations.GetHostDeliverySettings();
                var hostAgentId = PluginContext.Operations.GetHostAgentId();
                var pointOfSales = PluginContext.Operations.GetHostTerminalPointsOfSale();
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
                var deliverySection = PluginContext.Operations.GetDeliverySection();
                Log.Warning("Информация об устрйостве:\n " +
                    "Terminal: {@Terminal}\n " +
                    "Restaurant: {@Restaurant}\n " +
                    "DeliverySettings: {@DeliverySettings}\n " +
                    "HostAgentId: {HostAgentId}\n " +
                    "PointOfSales: {@PointOfSales}\n " +
                    "HostTerminalSettings: {@HostTerminalSettings}\n " +
                    "TerminalsGroup: {@TerminalsGroup}\n " +
                    "RestaurantSection: {@RestaurantSection}",
                    terminal, restaurant, deliverySettings, hostAgentId, pointOfSales, hostTerminalSettings, terminalsGroup, deliverySection);
            }
            catch (Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents() {
            InitializeLogger();
            Ixtano.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", "iiko-ixtano")
                .Enrich.WithProperty("SourceName", "plugin")
                .Enrich.WithProperty("ReleaseVersion", "0.5.24")
                .Enrich.WithProperty("ReleaseType", "dev")
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://PUBLIC_KEY@sentry.example/49";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = "dev";
                    item.Release = "0.5.24";
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", "iiko-ixtano");
                    item.DefaultTags.Add("SourceName", "plugin");
                    item.DefaultTags.Add("ReleaseVersion", "0.5.24");
                    item.DefaultTags.Add("ReleaseType", "dev");
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions item) {
            var hostAgentId = PluginContext.Operations.GetHostAgentId();
            item.DefaultTags.Add("HostAgentId", hostAgentId.ToString());
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        ///     вызывается при выгрузке плагина
        /// </summary>
        public void Dispose() {
            try {
                Ixtano.Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException) {
                // skip
            }
            catch (Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }
            while (subscriptions.Any()) {
                try {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException) {
                    // skip
                }
                catch (Exception e) {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            try {
                ViewSession.Shutdown();
            }
            catch (Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
