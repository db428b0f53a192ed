/*
 * Backs a dialog where the user pages through suppliers and picks one. A new search term is stored
 * and the table is asked to reload, which calls ServerReload to fetch the matching page from the
 * supplier service using that term and the given filter. Confirm closes the dialog with the
 * selected supplier as its result.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class SupplierSearchDialog
{
    [CascadingParameter]
    IMudDialogInstance? MudDialog { get; set; }
    [Inject]
    private ISupplierService SupplierService { get; set; }
    [Parameter]
    public SupplierFilter SupplierFilter { get; set; }
    public List<Supplier> suppliers { get; set; } = new List<Supplier>();
    public Supplier? selectedSupplier { get; set; }
    private MudTable<Supplier>? _table;
    private string? _searchTerm;
    private async Task OnSearchChanged(string value)
    {
        System.Console.WriteLine($"Search changed: {value}");
        _searchTerm = value;
        // When _table is null the term is only stored, and the next ServerReload uses it.
        if (_table is not null)
        {
            await _table.ReloadServerData();
        }
    }
    private async Task<TableData<Supplier>> ServerReload(TableState state, CancellationToken token)
    {
        System.Console.WriteLine($"SearchTerm: {_searchTerm}, Page: {state.Page}, PageSize: {state.PageSize}");
        // The service is given the table's page plus one, so table page 0 requests page 1.
        var result = await SupplierService.GetPaginatedAsync(state.Page + 1, state.PageSize, _searchTerm, SupplierFilter);
        return new TableData<Supplier>
        {
            TotalItems = result.TotalItems,
            Items = result.Items
        };
    }
    private void RowClickEvent(TableRowClickEventArgs<Product> tableRowClickEventArgs)
    {

    }
    private string SelectedRowClassFunc(Supplier element, int rowNumber)
    {
        // Comparing by Id still marks the row when a reload returns a different instance of the
        // same supplier.
        if (selectedSupplier != null && selectedSupplier.Id == element.Id)
            return "selected";
        return string.Empty;
    }
    private void Confirm()
    {
        // With nothing selected the dialog stays open.
        if (selectedSupplier == null)
            return;
        MudDialog?.Close(DialogResult.Ok(selectedSupplier));
    }
}
