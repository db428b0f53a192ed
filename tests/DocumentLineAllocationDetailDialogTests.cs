/*
 * Tests the dialog that edits one allocation of a document line. The tests cover its quantity
 * buttons, cancelling, a missing-parameter error, lot choice and packing for an outgoing document,
 * and a new egg producer code on an incoming raw-egg receipt. Each test builds a product and an
 * allocation and opens the dialog through the overload here, which wraps them in a Document and
 * DocumentLine. It then checks the allocation, which is edited in place, the handling unit list
 * and the backend.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Server.Client.Dialogs.Tests;

public class DocumentLineAllocationDetailDialogTests : DialogTest
{
    /// <summary>
    /// Given to the two products whose tests pick or create lots; the other products use the code
    /// "none".
    /// </summary>
    private static readonly StockTrackingType TrackedByLot = new() { Code = "lot" };

    public DocumentLineAllocationDetailDialogTests()
    {
        // The packing test expects this pallet type's id on the unit it creates.
        Backend.HandlingUnitTypes.Add(new HandlingUnitType { Id = Guid.NewGuid(), Code = HandlingUnitType.Pallet });
        Backend.UOMs.AddRange([new UOM { Id = Guid.NewGuid(), Name = "UN" }, new UOM { Id = Guid.NewGuid(), Name = "DZ" }]);
    }

    /// <summary>
    /// Only the operation type and supplier are set on the document, and only the product and
    /// ordered quantity on the line. orderedQuantity defaults to 0.
    /// </summary>
    private Task<IDialogReference> OpenAsync(OperationType operationType, Product product, DocumentLineAllocation allocation,
        List<HandlingUnit> handlingUnits, decimal orderedQuantity = 0, Supplier? supplier = null) =>
        OpenAsync<DocumentLineAllocationDetailDialog>(new DialogParameters
        {
            ["Document"] = new Document { DocumentType = new DocumentType { OperationType = operationType }, Supplier = supplier },
            ["DocumentLine"] = new DocumentLine { Product = product, OrderedQuantity = orderedQuantity },
            ["DocumentLineAllocation"] = allocation,
            ["HandlingUnits"] = handlingUnits
        });

    /// <summary>
    /// Reads the rendered value attribute of the first decimal input, so assertions compare strings
    /// such as "10".
    /// </summary>
    private string Quantity => Page.Find("input[inputmode=decimal]").GetAttribute("value")!;

    /// <summary>
    /// The pack button is found through its pallet-boxes icon, since it has no text to match.
    /// </summary>
    private Task PackAsync() => ClickAsync(() => Page.Find(".fa-pallet-boxes").Closest("button")!);

    [Fact]
    public async Task QuantityButtonsStayAtOrAboveZeroAndFillTheDifference()
    {
        var product = new Product { Id = Guid.NewGuid(), Name = "Tabuleiro 30", StockTrackingType = new StockTrackingType { Code = "none" } };
        var allocation = new DocumentLineAllocation { Product = product, Quantity = 4 };
        var dialog = await OpenAsync(OperationType.Incoming, product, allocation, [], orderedQuantity: 10);
        // The difference button is expected to read ordered minus allocated, 10 − 4 = 6, so
        // waiting for it waits for the loaded dialog.
        Page.WaitForAssertion(() => Assert.NotNull(Button("6")));

        // "0" sets the quantity to zero, and "-1" must then leave it at 0 rather than going
        // negative.
        await ClickAsync("0");
        await ClickAsync("-1");
        Assert.Equal("0", Quantity);
        await ClickAsync("+1");
        Assert.Equal("1", Quantity);
        // At 1 of 10 ordered, the difference button now reads 9, and clicking it brings the
        // quantity to 10.
        await ClickAsync("9");
        Assert.Equal("10", Quantity);
        await ClickAsync("Confirmar");

        // Confirm returns the very allocation object that was passed in.
        Assert.Same(allocation, (await dialog.Result)!.Data);
        Assert.Equal(10, allocation.Quantity);
    }

    [Fact]
    public async Task CancelClosesAsCanceled()
    {
        var product = new Product { Id = Guid.NewGuid(), Name = "Tabuleiro 30", StockTrackingType = new StockTrackingType { Code = "none" } };
        var dialog = await OpenAsync(OperationType.Incoming, product, new DocumentLineAllocation { Product = product, Quantity = 4 }, []);
        // Waiting for "+1" waits until the dialog has rendered.
        Page.WaitForAssertion(() => Assert.NotNull(Button("+1")));

        await ClickAsync("Cancelar");

        Assert.True((await dialog.Result)!.Canceled);
    }

    [Fact]
    public async Task OutgoingLotProductOffersItsLotsAndPacksOntoTheNextSscc()
    {
        var product = new Product { Id = Guid.NewGuid(), Name = "Ovoproduto", ProductType = new ProductType { Code = "liquid" }, StockTrackingType = TrackedByLot };
        // Two lots belong to the product and one to another product. The backend filters lots by
        // ProductId, so only L-101 and L-102 should be offered.
        Backend.Lots.AddRange([
            new Lot { Id = Guid.NewGuid(), ProductId = product.Id.Value, Code = "L-101" },
            new Lot { Id = Guid.NewGuid(), ProductId = product.Id.Value, Code = "L-102" },
            new Lot { Id = Guid.NewGuid(), ProductId = Guid.NewGuid(), Code = "OUTRO" }]);
        // The origin unit's label is expected to appear in an input, which signals that the dialog
        // has loaded.
        var allocation = new DocumentLineAllocation { Product = product, Quantity = 1, OriginHandlingUnit = new HandlingUnit { LabelCode = "PAL0042" } };
        // One stored unit (it has an Id) at counter 9 and one unsaved unit at counter 1. With
        // these, packing is expected to create a unit with counter 2 and label SSCC00000002.
        var handlingUnits = new List<HandlingUnit> { new() { Id = Guid.NewGuid(), Counter = 9 }, new() { Counter = 1 } };
        var dialog = await OpenAsync(OperationType.Outgoing, product, allocation, handlingUnits);
        Page.WaitForAssertion(() => Assert.Contains(Page.FindAll("input"), input => input.GetAttribute("value") == "PAL0042"));

        // The second select holds the lots. A MudSelect opens on mouse down, not on click.
        await FireAsync(() => Page.FindAll(".mud-select .mud-input-control")[1], element => element.MouseDownAsync(new()));
        Assert.Equal(["L-101", "L-102"], Page.WaitForElements(".mud-popover-open .mud-list-item").Select(item => item.TextContent.Trim()));
        // Picks L-102, the second lot listed.
        await ClickAsync(() => Page.FindAll(".mud-popover-open .mud-list-item")[1]);
        await PackAsync();
        // The second press must be refused with the "Já paletizado" snackbar, because the
        // allocation already has its destination unit.
        await PackAsync();

        Page.WaitForAssertion(() => Assert.Contains("Já paletizado", Page.Find(".mud-snackbar").TextContent));
        Assert.Equal("L-102", allocation.Lot!.Code);
        Assert.Equal(("SSCC00000002", 2, Backend.HandlingUnitTypes[0].Id), (allocation.DestinationHandlingUnit!.LabelCode,
            allocation.DestinationHandlingUnit.Counter, allocation.DestinationHandlingUnit.HandlingUnitTypeId));
        // Two units given plus the one created by the first pack; the refused press added none.
        Assert.Equal(3, handlingUnits.Count);
    }

    [Fact]
    public async Task RawEggReceiptSavesANewProducerCodeOnTheSupplierAndTheLot()
    {
        var supplier = new Supplier { Id = Guid.NewGuid(), Code = "F001", Name = "Aviário Central" };
        // The supplier already has one producer code, and the test adds a second.
        supplier.SupplierLayingHouses.Add(new SupplierLayingHouse { SupplierId = supplier.Id, EggProducerCode = "2PT1234" });
        Backend.Suppliers.Add(supplier);
        var product = new Product { Id = Guid.NewGuid(), Name = "Ovo Cru", ProductType = new ProductType { Code = "rawegg" }, StockTrackingType = TrackedByLot };
        var allocation = new DocumentLineAllocation { Product = product, Quantity = 360, Lot = new Lot { ProductId = product.Id.Value } };
        // The document's supplier is a separate object with its own list, so the dialog must
        // update both it and the backend. The backend's FindByIdAsync hands out copies, so the
        // stored supplier changes only through UpdateAsync.
        var documentSupplier = new Supplier { Id = supplier.Id, Code = supplier.Code, Name = supplier.Name, SupplierLayingHouses = supplier.SupplierLayingHouses.ToList() };
        var dialog = await OpenAsync(OperationType.Incoming, product, allocation, [], supplier: documentSupplier);
        Page.WaitForAssertion(() => Assert.Contains("Código de Produtor", Page.Markup));
        // A raw-egg receipt shows the producer code field and must not show Volume Origem.
        Assert.DoesNotContain("Volume Origem", Page.Markup);

        // The plus button opens a nested dialog. The click task is kept unawaited because it
        // completes only once that dialog closes.
        var adding = ClickAsync(() => Page.Find(".fa-plus").Closest("button")!);
        // Two Confirmar buttons now exist; index 1 is the nested dialog's, disabled while its code
        // is empty.
        Page.WaitForAssertion(() => Assert.True(Button("Confirmar", 1).HasAttribute("disabled")));
        // The nested dialog's code field is the last input on the page.
        await FireAsync(() => Page.FindAll("input").Last(), input => input.InputAsync(new ChangeEventArgs { Value = "2PT5678" }));
        await ClickAsync(() => Button("Confirmar", 1));
        await adding;
        // With no handling units given, incoming packing is expected to create a unit labelled
        // PAL0001.
        await PackAsync();

        Assert.Equal("2PT5678", allocation.Lot.EggProducerCode);
        Assert.Equal(["2PT1234", "2PT5678"], Backend.Suppliers.Single().SupplierLayingHouses.Select(h => h.EggProducerCode));
        Assert.Equal(["2PT1234", "2PT5678"], documentSupplier.SupplierLayingHouses.Select(h => h.EggProducerCode));
        Assert.Equal("PAL0001", allocation.DestinationHandlingUnit!.LabelCode);
    }

    [Fact]
    public async Task MissingParametersShowInternalErrorAndClose()
    {
        // With all four parameters null, the dialog must close as canceled and show an internal
        // error snackbar.
        var dialog = await OpenAsync<DocumentLineAllocationDetailDialog>(new DialogParameters
        {
            ["Document"] = null, ["DocumentLine"] = null, ["DocumentLineAllocation"] = null, ["HandlingUnits"] = null
        });

        Assert.True((await dialog.Result)!.Canceled);
        Page.WaitForAssertion(() => Assert.Contains("Erro interno", Page.Find(".mud-snackbar").TextContent));
    }
}
