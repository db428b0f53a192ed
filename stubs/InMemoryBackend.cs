// Stand-in for the application's server API and database, which are not in this repository:
// the eight services the dialogs are handed, kept in memory over lists that the caller fills.
using Microsoft.Extensions.DependencyInjection;
using Reporting.Interfaces;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Stubs;

public class InMemoryBackend : IUOMService, ILotService, IHandlingUnitTypeService, ISupplierService,
    IProductService, IInventoryService, ITerminalPrinterService, IReportFileService
{
    public List<UOM> UOMs { get; } = new();
    public List<Lot> Lots { get; } = new();
    public List<HandlingUnitType> HandlingUnitTypes { get; } = new();
    public List<Supplier> Suppliers { get; } = new();
    public List<Product> Products { get; } = new();
    public List<(Guid ProductId, decimal Quantity)> StockMovements { get; } = new();
    public List<TerminalPrinter> TerminalPrinters { get; } = new();
    public List<ReportFile> ReportFiles { get; } = new();

    // Hands this backend in as each of the services the dialogs inject.
    public void AddTo(IServiceCollection services)
    {
        services.AddSingleton<IUOMService>(this);
        services.AddSingleton<ILotService>(this);
        services.AddSingleton<IHandlingUnitTypeService>(this);
        services.AddSingleton<ISupplierService>(this);
        services.AddSingleton<IProductService>(this);
        services.AddSingleton<IInventoryService>(this);
        services.AddSingleton<ITerminalPrinterService>(this);
        services.AddSingleton<IReportFileService>(this);
    }

    Task<List<UOM>> IUOMService.GetAllAsync() => Task.FromResult(UOMs.ToList());

    public Task<List<Lot>> GetAllAsync(LotFilter filter) =>
        Task.FromResult(Lots.Where(l => l.ProductId == filter.ProductId).ToList());

    Task<List<HandlingUnitType>> IHandlingUnitTypeService.GetAllAsync() => Task.FromResult(HandlingUnitTypes.ToList());

    public Task<Supplier> FindByIdAsync(Guid id, string[] includes)
    {
        var stored = Suppliers.First(s => s.Id == id);
        return Task.FromResult(new Supplier
        {
            Id = stored.Id,
            Code = stored.Code,
            Name = stored.Name,
            SupplierLayingHouses = stored.SupplierLayingHouses.ToList()
        });
    }

    public Task UpdateAsync(Supplier supplier)
    {
        Suppliers[Suppliers.FindIndex(s => s.Id == supplier.Id)] = supplier;
        return Task.CompletedTask;
    }

    public Task<PaginatedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? searchTerm, SupplierFilter filter)
    {
        var matching = Suppliers.Where(s => string.IsNullOrEmpty(searchTerm)
            || s.Code.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)
            || s.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)).ToList();
        return Task.FromResult(new PaginatedResult<Supplier>
        {
            TotalItems = matching.Count,
            Items = matching.OrderBy(s => s.Code).Skip((page - 1) * pageSize).Take(pageSize).ToList()
        });
    }

    public Task<List<Product>> GetAllAsync(ProductFilter filter) => Task.FromResult(Products.ToList());

    public Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter filter) =>
        Task.FromResult(StockMovements.Where(m => productIds.Contains(m.ProductId))
            .GroupBy(m => m.ProductId)
            .ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity)));

    public Task<List<TerminalPrinter>> GetAllAsync(string[] includes, bool tracking) => Task.FromResult(TerminalPrinters.ToList());

    public Task<List<ReportFile>> GetByTypeIdAsync(string typeId, bool tracking) =>
        Task.FromResult(ReportFiles.Where(r => r.TypeId == typeId).ToList());
}
