/*
 * Starts the plugin inside the iiko front host and tears it down on unload. The constructor sets
 * up Serilog with a Sentry sink and an iiko sink, initializes the Ixtano plugin context and the
 * view session, runs the Ixtano main logic with a shared subscription stack, and then logs details
 * about the host terminal. Dispose reverses this: it stops the main logic, disposes the
 * subscriptions, shuts down the view session and flushes the logger. Each Dispose step has its own
 * try block, so one failure does not stop the later steps.
 */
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
        /// <summary>
        /// Ixtano.Main.Run receives this stack. Dispose pops it until empty, so subscriptions are
        /// disposed in the reverse order of how they were pushed.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint() {
            subscriptions = new Stack<IDisposable>();
            // One try covers all startup steps, so a throw skips every remaining step and the
            // constructor still returns. The error goes to the host log because Serilog may not be
            // configured yet.
            try {
                // Runs first so the static Serilog logger exists before ShowCashRegisterData
                // writes to it.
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
                // Warning level meets the Sentry MinimumEventLevel, so this is sent as an event
                // rather than only recorded as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", "iiko-ixtano", "0.5.24", "dev");
                var terminal = PluginContext.Operations.GetHostTerminal();
                var restaurant = PluginContext.Operations.GetHostRestaurant();
                var deliverySettings = PluginContext.Operations.GetHostDeliverySettings();
                var hostAgentId = PluginContext.Operations.GetHostAgentId();
                var pointOfSales = PluginContext.Operations.GetHostTerminalPointsOfSale();
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
                var deliverySection = PluginContext.Operations.GetDeliverySection();
                // The @ prefix makes Serilog destructure each object into structured properties.
                // HostAgentId is rendered as a plain scalar.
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
            // Replaces the global Log.Logger. The enriched properties are attached to every log
            // event from every sink.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", "iiko-ixtano")
                .Enrich.WithProperty("SourceName", "plugin")
                .Enrich.WithProperty("ReleaseVersion", "0.5.24")
                .Enrich.WithProperty("ReleaseType", "dev")
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = "https://PUBLIC_KEY@sentry.example/49";
                    options.SendDefaultPii = true;
                    options.StackTraceMode = StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 300;
                    options.Environment = "dev";
                    options.Release = "0.5.24";
                    // Information and above become breadcrumbs (the latest 300 are kept). Warning
                    // and above are sent as Sentry events.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", "iiko-ixtano");
                    options.DefaultTags.Add("SourceName", "plugin");
                    options.DefaultTags.Add("ReleaseVersion", "0.5.24");
                    options.DefaultTags.Add("ReleaseType", "dev");
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Adds host-agent, terminal and restaurant identifiers as default tags, so Sentry events
        /// can be grouped per installation.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions options) {
            var hostAgentId = PluginContext.Operations.GetHostAgentId();
            options.DefaultTags.Add("HostAgentId", hostAgentId.ToString());
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        ///     вызывается при выгрузке плагина
        /// </summary>
        public void Dispose() {
            try {
                // Stop runs before the subscriptions are disposed. InvalidComObjectException is
                // ignored silently. Any other exception is logged and shutdown continues.
                Ixtano.Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException) {
                // skip
            }
            catch (Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }
            // Each Pop is disposed inside its own try, so a throwing subscription does not keep
            // the rest from being disposed.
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
            // Flushes after all the other steps so their Serilog messages are delivered. The final
            // message uses the host log because Serilog is closed at this point.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
