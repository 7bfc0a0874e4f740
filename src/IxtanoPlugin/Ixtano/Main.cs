/*
 * Logs the organization and menu fetched through PluginContext's Ixtano clients at start, and
 * disposes their REST clients at stop. Run needs PluginContext.Initialize first, because it uses
 * the clients without null checks. Stop also copes with clients that were never built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace Plugin.Ixtano {
    /// <summary>
    ///     Работа плагина с Ixtano: организация терминала и меню
    /// </summary>
    public static class Main {
        public static void Run(Stack<IDisposable> subscriptions) {
            var organization = PluginContext.OrganizationClient.GetOrganization();
            // GetOrganization can return null, and the ?. then logs null for the name and the INN.
            Log.Information("Организация: {OrganizationName}, ИНН: {Inn}", organization?.Name, organization?.Inn);
            var products = PluginContext.MenuItemsClient.GetMenuItems()
                .Select(item => new { item.Id, item.Name, item.Ikpu, item.PackageCode, item.Units })
                .ToList();
            Log.Information("Меню: {Count} продуктов {@Products}", products.Count, products);
        }

        public static void Stop() {
            PluginContext.MenuItemsClient?.RestClient.Dispose();
            PluginContext.OrganizationClient?.RestClient.Dispose();
        }
    }
}
