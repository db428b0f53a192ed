/*
 * Tests the product search dialog. It lists each product with its summed stock, narrows the list
 * by typed text and returns the chosen product, or closes as canceled.
 */
using Bunit;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Server.Client.Dialogs.Tests;

public class ProductSearchDialogTests : DialogTest
{
    [Fact]
    public async Task ListsProductsWithStockFiltersBySearchAndConfirmReturnsTheChosenOne()
    {
        var eggs = new Product { Id = Guid.NewGuid(), Reference = "OV-L", Name = "Ovos Classe L" };
        var trays = new Product { Id = Guid.NewGuid(), Reference = "TAB30", Name = "Tabuleiro 30" };
        Backend.Products.AddRange([eggs, trays]);
        // The backend sums movements per product: 120 − 20.5 = 99.5 for OV-L, and 7 for TAB30.
        Backend.StockMovements.AddRange([(eggs.Id.Value, 120m), (eggs.Id.Value, -20.5m), (trays.Id.Value, 7m)]);

        var dialog = await OpenAsync<ProductSearchDialog>(new DialogParameters { ["ProductFilter"] = new ProductFilter() });
        Page.WaitForAssertion(() => Assert.Equal(["OV-L|Ovos Classe L|99.5", "TAB30|Tabuleiro 30|7"],
            Page.FindAll("tbody tr").Select(tr => string.Join("|", tr.QuerySelectorAll("td").Select(td => td.TextContent)))));

        // Typing "tab" is expected to leave only TAB30.
        await InputAsync(".mud-toolbar input", "tab");
        Page.WaitForAssertion(() => Assert.Equal(["TAB30"], Page.FindAll("tbody tr td:first-child").Select(td => td.TextContent)));

        await ClickAsync(() => Page.Find("tbody tr"));
        await ClickAsync("Confirmar");

        var result = await dialog.Result;
        // This is the same instance as the stored one, because the backend copies the list but not
        // the products.
        Assert.Same(trays, result!.Data);
    }

    [Fact]
    public async Task CancelClosesAsCanceled()
    {
        var dialog = await OpenAsync<ProductSearchDialog>(new DialogParameters { ["ProductFilter"] = new ProductFilter() });

        await ClickAsync("Cancelar");

        Assert.True((await dialog.Result)!.Canceled);
    }
}
