/*
 * Declares supplier lookup by id with named includes, supplier update, and paged search by page,
 * page size, optional term and SupplierFilter.
 */
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Shared.Interfaces;

public interface ISupplierService
{
    Task<Supplier> FindByIdAsync(Guid id, string[] includes);
    Task UpdateAsync(Supplier supplier);
    Task<PaginatedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? searchTerm, SupplierFilter filter);
}
