/*
 * Declares product lookup: one async call returns the products a filter selects.
 */
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface IProductService
{
    Task<List<Product>> GetAllAsync(ProductFilter filter);
}
