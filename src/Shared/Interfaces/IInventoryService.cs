/*
 * Declares an async lookup of current stock amounts, keyed by product id, for the given ids.
 */
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface IInventoryService
{
    Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter filter);
}
