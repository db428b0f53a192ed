/*
 * Tests the dialog that asks for a quantity of a product to move from an origin to a destination
 * location. It returns the typed quantity as a decimal and offers Cancelar only when Cancelable is
 * set. Without a destination it shows an "Erro" dialog that OK closes as canceled.
 */
using Bunit;
using MudBlazor;
using Shared.Data.Entities;

namespace Server.Client.Dialogs.Tests;

public class ProductionMovementDialogTests : DialogTest
{
    /// <summary>
    /// Product and origin are always given; destination and Cancelable vary per test.
    /// </summary>
    private static DialogParameters Parameters(Location? destination, bool cancelable) => new()
    {
        ["Product"] = new Product { Name = "Ovos Classe M" },
        ["OriginLocation"] = new Location { Name = "Produção" },
        ["DestinationLocation"] = destination,
        ["Cancelable"] = cancelable
    };

    [Fact]
    public async Task ConfirmReturnsTheTypedQuantity()
    {
        var dialog = await OpenAsync<ProductionMovementDialog>(Parameters(new Location { Name = "Armazém 1" }, cancelable: false));
        // When not cancelable, no Cancelar button is rendered at all.
        Assert.DoesNotContain(Page.FindAll("button"), button => button.TextContent.Trim() == "Cancelar");

        // Typed with a point as the separator, it is expected back as the decimal 12.5.
        await InputAsync("input[inputmode=decimal]", "12.5");
        await ClickAsync("Confirmar");

        var result = await dialog.Result;
        Assert.Equal(12.5m, result!.Data);
    }

    [Fact]
    public async Task CancelShowsWhenCancelable()
    {
        var dialog = await OpenAsync<ProductionMovementDialog>(Parameters(new Location { Name = "Armazém 1" }, cancelable: true));

        await ClickAsync("Cancelar");

        Assert.True((await dialog.Result)!.Canceled);
    }

    [Fact]
    public async Task MissingDestinationShowsTheErrorMessage()
    {
        var dialog = await OpenAsync<ProductionMovementDialog>(Parameters(null, cancelable: false));

        Page.WaitForAssertion(() => Assert.Contains("Parâmetro obrigatório ausente.", Page.Markup));
        Assert.Contains(Page.FindAll(".mud-dialog-title"), title => title.TextContent.Trim() == "Erro");

        await ClickAsync("OK");
        // Closing the error with OK reports the dialog as canceled.
        Assert.True((await dialog.Result)!.Canceled);
    }
}
