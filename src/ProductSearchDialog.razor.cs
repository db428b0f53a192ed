/*
 * Shows a searchable, paged product picker inside a MudBlazor dialog and closes with the chosen
 * product's entity as the result. The table fetches its rows through ServerReload. That method
 * gets every product matching ProductFilter, narrows them by the current search text in memory,
 * looks up stock for all the remaining products and then cuts out the requested page. Typing in
 * the search box stores the text in _searchTerm and asks the captured table reference to reload.
 * Clicking a row sets selectedProduct, which highlights that row and enables Confirm.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;
using Shared.Common.Models;

namespace Server.Client.Dialogs;

public class ProductSearchDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the dialog host. Both Cancel and Confirm close through it, so the component only
    /// works when opened through the dialog service.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Passed unchanged to ProductService.GetAllAsync on every reload. The search text is applied
    /// afterwards in memory, not through this filter.
    /// </summary>
    [Parameter] public ProductFilter ProductFilter { get; set; } = default!;
    /// <summary>
    /// Set only by the table's SelectedItemChanged callback. It drives the highlighted row and the
    /// Confirm button's Disabled state, and it is what Confirm returns.
    /// </summary>
    private ProductModel? selectedProduct { get; set; }
    private List<ProductModel> products { get; set; } = new();
    [Inject] private IProductService ProductService { get; set; } = default!;
    [Inject] private IInventoryService InventoryService { get; set; } = default!;
    /// <summary>
    /// Assigned by the reference capture during rendering and null before the first render, which
    /// is why OnSearchChanged checks it before reloading.
    /// </summary>
    private MudTable<ProductModel>? _table;
    /// <summary>
    /// Read by ServerReload on each reload. A null or empty value means no text filtering.
    /// </summary>
    private string? _searchTerm;

    /// <summary>
    /// Blazor diffs successive renders by these sequence numbers, so each must stay fixed in the
    /// code. New elements need numbers not already used in this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "ContentStyle", "padding: 0; margin: 0");
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(4);
            title.AddComponentParameter(5, "Align", Align.Center);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(7, "Pesquisa Produto")));
            title.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTable<ProductModel>>(9);
            // The table calls ServerReload whenever it needs a page: on the first load, when the
            // page changes, and on ReloadServerData. It passes the zero-based page index and the
            // page size in TableState.
            content.AddComponentParameter(10, "ServerData", new Func<TableState, CancellationToken, Task<TableData<ProductModel>>>(ServerReload));
            content.AddComponentParameter(11, "Dense", true);
            content.AddComponentParameter(12, "Hover", true);
            // This becomes state.PageSize. For example, with 100 rows per page, page index 2 skips
            // the first 200 filtered products.
            content.AddComponentParameter(13, "RowsPerPage", 100);
            content.AddComponentParameter(14, "Breakpoint", Breakpoint.None);
            content.AddComponentParameter(15, "RowClass", "cursor-pointer");
            // Evaluated for every row. It returns "selected" only for the row whose Id matches
            // selectedProduct.
            content.AddComponentParameter(16, "RowClassFunc", new Func<ProductModel, int, string>(SelectedRowClassFunc));
            content.AddComponentParameter(17, "Class", "scrollTable");
            content.AddComponentParameter(18, "SelectedItem", selectedProduct);
            // The callback is created with this dialog as receiver, so a row click re-renders the
            // dialog, and Confirm's Disabled state is recomputed with the new selection.
            content.AddComponentParameter(19, "SelectedItemChanged", EventCallback.Factory.Create<ProductModel>(this, value => { selectedProduct = value; }));
            content.AddAttribute(20, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudTextField<string>>(21);
                toolbar.AddComponentParameter(22, "Placeholder", "Pesquisar");
                toolbar.AddComponentParameter(23, "Adornment", Adornment.Start);
                toolbar.AddComponentParameter(24, "AdornmentIcon", Icons.Material.Filled.Search);
                toolbar.AddComponentParameter(25, "IconSize", Size.Medium);
                toolbar.AddComponentParameter(26, "Class", "mt-0");
                // With Immediate on and a 300 ms debounce, this fires once typing pauses. No Value
                // is bound, so the typed text reaches the dialog only through this callback.
                toolbar.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
                toolbar.AddComponentParameter(80, "Immediate", true);
                toolbar.AddComponentParameter(81, "DebounceInterval", 300d);
                toolbar.AddComponentParameter(82, "Clearable", true);
                toolbar.CloseComponent();
            }));
            content.AddAttribute(27, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(28);
                header.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(30, "Referência")));
                header.CloseComponent();
                header.OpenComponent<MudTh>(32);
                header.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, "Nome")));
                header.CloseComponent();
                header.OpenComponent<MudTh>(36);
                header.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "Stock Atual")));
                header.CloseComponent();
            }));
            content.AddAttribute(39, "RowTemplate", (RenderFragment<ProductModel>)(context => row =>
            {
                row.OpenComponent<MudTd>(40);
                row.AddComponentParameter(41, "DataLabel", "Referencia");
                row.AddAttribute(42, "ChildContent", (RenderFragment)(cell => cell.AddContent(43, context.Reference)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(45);
                row.AddComponentParameter(46, "DataLabel", "Nome");
                row.AddAttribute(47, "ChildContent", (RenderFragment)(cell => cell.AddContent(48, context.Name)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(50);
                row.AddComponentParameter(51, "DataLabel", "Stock Atual");
                // "0.######" prints up to six decimals and drops trailing zeros. For example,
                // 12.500 shows as "12.5" and 3 shows as "3".
                row.AddAttribute(52, "ChildContent", (RenderFragment)(cell => cell.AddContent(53, context.CurrentStock.ToString("0.######"))));
                row.CloseComponent();
            }));
            content.AddAttribute(54, "NoRecordsContent", (RenderFragment)(noRecords =>
            {
                noRecords.OpenComponent<MudText>(55);
                noRecords.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, "No matching records found")));
                noRecords.CloseComponent();
            }));
            content.AddAttribute(58, "LoadingContent", (RenderFragment)(loading =>
            {
                loading.OpenComponent<MudText>(59);
                loading.AddAttribute(60, "ChildContent", (RenderFragment)(text => text.AddContent(61, "Loading...")));
                loading.CloseComponent();
            }));
            content.AddAttribute(62, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(63);
                pager.AddComponentParameter(64, "HideRowsPerPage", true);
                // The pager fills in the placeholders. For example, page index 1 of 250 matches
                // shows "101-200 de 250".
                pager.AddComponentParameter(65, "InfoFormat", "{first_item}-{last_item} de {all_items}");
                pager.CloseComponent();
            }));
            // Keeps _table pointing at the rendered table so the search handler can trigger a
            // reload.
            content.AddComponentReferenceCapture(83, component => _table = (MudTable<ProductModel>)component);
            content.CloseComponent();
        }));
        builder.AddAttribute(66, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(67);
            actions.AddComponentParameter(68, "Color", Color.Primary);
            actions.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(70, "ChildContent", (RenderFragment)(text => text.AddContent(71, "Cancelar")));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(73);
            actions.AddComponentParameter(74, "Color", Color.Primary);
            actions.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // Recomputed on every render. It stays disabled until a row has been selected.
            actions.AddComponentParameter(76, "Disabled", selectedProduct is null);
            actions.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// The term is stored before reloading because ReloadServerData calls ServerReload, which reads
    /// _searchTerm. Reversing the order would reload with the previous term.
    /// </summary>
    private async Task OnSearchChanged(string value)
    {
        _searchTerm = value;
        if (_table is not null)
        {
            await _table.ReloadServerData();
        }
    }

    /// <summary>
    /// Stock is requested for every filtered product, not just the current page. TotalItems is the
    /// count after filtering, so the pager reflects matches rather than all products.
    /// </summary>
    private async Task<TableData<ProductModel>> ServerReload(TableState state, CancellationToken token)
    {
        // Load products from the service
        List<Product> data = await ProductService.GetAllAsync(ProductFilter);
        // Case-insensitive substring match on Reference or Name. For example, "abc" matches a
        // Reference of "XABC1".
        if (!string.IsNullOrEmpty(_searchTerm))
        {
            data = data.Where(p => p.Reference.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase)
                                   || p.Name.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase)).ToList();
        }
        // Every product returned must have an Id, since .Value is read on it directly.
        List<Guid> productIds = data.Select(p => p.Id!.Value).ToList();

        // Load current stock for all products
        Dictionary<Guid, decimal> productStocks = await InventoryService.GetCurrentStockForProductsAsync(productIds, new InventoryFilter());

        // Create ProductModel items with current stock
        int totalItems = data.Count;
        // With PageSize 100 and Page 1, products 100 to 199 are taken. A page past the end gives
        // an empty array. The Select builds the ProductModel objects only when the table
        // enumerates Items.
        var items = data.Skip(state.Page * state.PageSize)
            .Take(state.PageSize)
            .ToArray()
            .Select(p =>
            {
                ProductModel product = new(p);
                // A product missing from the stock dictionary keeps whatever CurrentStock the
                // ProductModel constructor gave it.
                if (productStocks.TryGetValue(product.Id!.Value, out decimal stock))
                {
                    product.CurrentStock = stock;
                }
                return product;
            });

        return new TableData<ProductModel>()
        {
            TotalItems = totalItems,
            Items = items
        };
    }

    private void RowClickEvent(TableRowClickEventArgs<ProductModel> tableRowClickEventArgs)
    {
    }

    /// <summary>
    /// Matches by Id rather than by reference, so a freshly built model for the selected product
    /// still counts as selected after a reload. rowNumber is not used.
    /// </summary>
    private string SelectedRowClassFunc(ProductModel element, int rowNumber)
    {
        if (selectedProduct != null && selectedProduct.Id == element.Id)
        {
            return "selected";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Closes the dialog as cancelled, with no product in the result.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// Guards against a call with no selection even though the button is disabled then. The result
    /// carries the entity from GetEntity rather than the table's model.
    /// </summary>
    private void Confirm()
    {
        if (selectedProduct is null)
        {
            return;
        }
        MudDialog.Close(DialogResult.Ok(selectedProduct.GetEntity()));
    }
}
