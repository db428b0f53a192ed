/*
 * Tests the supplier search dialog. It lists the stored suppliers, narrows them by typed text,
 * keeps Confirmar disabled until a row is picked and returns the chosen supplier.
 */
using Bunit;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.Filters;

namespace Server.Client.Dialogs.Tests;

public class SupplierSearchDialogTests : DialogTest
{
    [Fact]
    public async Task SearchListsMatchingSuppliersAndConfirmReturnsTheChosenOne()
    {
        // Added out of code order; the backend sorts by Code before paging.
        Backend.Suppliers.Add(new Supplier { Id = Guid.NewGuid(), Code = "F002", Name = "Quinta do Vale" });
        Backend.Suppliers.Add(new Supplier { Id = Guid.NewGuid(), Code = "F001", Name = "Aviário Central" });
        Backend.Suppliers.Add(new Supplier { Id = Guid.NewGuid(), Code = "F003", Name = "Ovos do Vale" });

        var dialog = await OpenAsync<SupplierSearchDialog>(new DialogParameters { ["SupplierFilter"] = new SupplierFilter() });
        Page.WaitForAssertion(() => Assert.Equal(3, Page.FindAll("tbody tr").Count));

        // "vale" matches two names case-insensitively in the backend search, leaving F002 and F003
        // in code order.
        await InputAsync(".mud-toolbar input", "vale");
        Page.WaitForAssertion(() => Assert.Equal(["F002", "F003"], Page.FindAll("tbody tr td:first-child").Select(td => td.TextContent)));
        Assert.True(Button("Confirmar").HasAttribute("disabled"));

        // The second remaining row is F003, Ovos do Vale.
        await ClickAsync(() => Page.FindAll("tbody tr")[1]);
        await ClickAsync("Confirmar");

        var result = await dialog.Result;
        Assert.Equal("Ovos do Vale", ((Supplier)result!.Data!).Name);
    }
}
