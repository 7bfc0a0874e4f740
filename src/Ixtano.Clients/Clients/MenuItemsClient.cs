/*
 * Fetches the product list from the menu service and turns each item into a ProductDto. The
 * request passes a one-day lifetime and a cache key made of the menu URL and token. Any failure is
 * logged as a warning and gives an empty sequence. Both product lookups call GetMenuItems again
 * and filter the result in memory.
 */
using Clients.Ixtano.Base;
using Clients.Ixtano.Extensions;
using Clients.Ixtano.Interfaces;
using Clients.Ixtano.Models;
using LazyCache;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Clients.Ixtano.Clients
{
    public class MenuItemsClient : BaseClient, IMenuItemsClient
    {
        private readonly string _menuUrl;
        private readonly string _menuToken;

        public MenuItemsClient(IIxtanoConfig ixtanoConfig, ILogger logger, IAppCache appCache = null)
            : base(ixtanoConfig.MenuToken, ixtanoConfig.MenuUrl, logger, appCache)
        {
            _menuUrl = ixtanoConfig.MenuUrl;
            _menuToken = ixtanoConfig.MenuToken;
        }

        public IEnumerable<ProductDto> GetMenuItems()
        {
            try
            {
                var requestProducts = new RestRequest("/api/v1/products")
                {
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                };
                var productsData = RestClient.CachedExecute<ProductsData>(
                    requestProducts,
                    Logger,
                    AppCache,
                    TimeSpan.FromDays(1),
                    $"{_menuUrl}-{_menuToken}");

                var data = productsData?.Data;
                // If the body did not deserialize, or the response itself is null, an exception is
                // raised here, and the catch below turns it into an empty result.
                if (data is null)
                    throw new HttpRequestException(productsData.Content);

                // A response that reports Success false gives an empty result without any log
                // entry.
                if (!data.Success)
                    return Enumerable.Empty<ProductDto>();
                if (productsData.IsSuccessful)
                {
                    // The HashSet drops items that ProductDto's equality treats as duplicates.
                    return new HashSet<ProductDto>(data.Products.Select(item => new ProductDto(item)));
                }
                throw new HttpRequestException(productsData.Content);
            }
            catch (Exception e)
            {
                Logger.Warning("При попытке получить меню из службы Сентория, произошел сбой: {ErrorMessage}", e.Message);
                return Enumerable.Empty<ProductDto>();
            }
        }

        public ProductDto GetProduct(Guid productId)
        {
            return GetMenuItems().FirstOrDefault(item => item.Id == productId);
        }

        public IEnumerable<ProductDto> GetProduct(List<Guid> productIds)
        {
            // Where is lazy, so a null productIds fails only when the caller enumerates the
            // result, outside the try block.
            return GetMenuItems().Where(item => productIds.Contains(item.Id));
        }
    }
}
