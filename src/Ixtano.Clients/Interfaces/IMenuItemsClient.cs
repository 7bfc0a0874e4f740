/*
 * Product lookups: the full menu, one product by ID, or the products whose IDs are in a list.
 */
using Clients.Ixtano.Models;
using System;
using System.Collections.Generic;

namespace Clients.Ixtano.Interfaces
{
    public interface IMenuItemsClient
    {
        ProductDto GetProduct(Guid productId);
        IEnumerable<ProductDto> GetProduct(List<Guid> productIds);
        IEnumerable<ProductDto> GetMenuItems();
    }
}
