/*
 * Tests the dialog that sets a terminal's printers and report files for documents, pallet labels
 * and packaging labels. Each select is opened by its position and an option is chosen by its exact
 * text. The tests check which options each select offers, and that Gravar writes the choices onto
 * the Terminal while Cancelar writes none. The backend filters report files by TypeId, so each
 * report select should offer only its own type.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Data.Entities;

namespace Server.Client.Dialogs.Tests;

public class TerminalSettingsDialogTests : DialogTest
{
    /// <summary>
    /// The index counts every MudSelect on the dialog in render order. The select opens on mouse
    /// down, and the trimmed item texts of the open popover are returned.
    /// </summary>
    private async Task<string[]> OpenSelectAsync(int index)
    {
        await FireAsync(() => Page.FindAll(".mud-select .mud-input-control")[index], element => element.MouseDownAsync(new MouseEventArgs()));
        return Page.WaitForElements(".mud-popover-open .mud-list-item").Select(item => item.TextContent.Trim()).ToArray();
    }

    /// <summary>
    /// Single throws if no item, or more than one, has that text.
    /// </summary>
    private Task ChooseAsync(string option) =>
        ClickAsync(() => Page.FindAll(".mud-popover-open .mud-list-item").Single(item => item.TextContent.Trim() == option));

    [Fact]
    public async Task OffersPrintersAndReportsAndSavesTheChoicesOnTheTerminal()
    {
        var office = Guid.NewGuid();
        var warehouse = Guid.NewGuid();
        Backend.TerminalPrinters.AddRange([
            new TerminalPrinter { Id = Guid.NewGuid(), TerminalId = office, Name = "Laser Escritório" },
            new TerminalPrinter { Id = Guid.NewGuid(), TerminalId = warehouse, Name = "Zebra Cais" }]);
        Backend.ReportFiles.AddRange([
            new ReportFile { Id = "guia", Name = "Guia de Remessa", TypeId = "documents" },
            new ReportFile { Id = "palete", Name = "Etiqueta Palete", TypeId = "palletLabels" },
            new ReportFile { Id = "caixa", Name = "Etiqueta Caixa", TypeId = "packagingLabels" }]);
        // The pallet label printer is preset, so the select at index 2 should show Zebra Cais once
        // the dialog has loaded.
        var terminal = new Terminal { PalletLabelPrinterTerminalId = warehouse, PalletLabelPrinter = "Zebra Cais" };

        var dialog = await OpenAsync<TerminalSettingsDialog>(new DialogParameters { ["Terminal"] = terminal });
        Page.WaitForAssertion(() => Assert.Equal("Zebra Cais", Page.FindAll(".mud-select input")[2].GetAttribute("value")));

        // The document printer select lists the printers of every terminal, not just one.
        Assert.Equal(["Laser Escritório", "Zebra Cais"], await OpenSelectAsync(0));
        await ChooseAsync("Laser Escritório");
        Assert.Equal(["Guia de Remessa"], await OpenSelectAsync(1));
        await ChooseAsync("Guia de Remessa");
        // Index 3 is the pallet label report; the pallet printer at index 2 keeps its preset
        // value.
        Assert.Equal(["Etiqueta Palete"], await OpenSelectAsync(3));
        await ChooseAsync("Etiqueta Palete");
        Assert.Equal(["Etiqueta Caixa"], await OpenSelectAsync(5));
        await ChooseAsync("Etiqueta Caixa");
        // The dialog has one number input, which sets the document copy count.
        await InputAsync("input[type=number]", "2");
        await ClickAsync("Gravar");
        await dialog.Result;

        // The chosen printer's TerminalId is stored with its name, and the report is stored by its
        // Id.
        Assert.Equal((office, "Laser Escritório", "guia", 2), (terminal.DocumentPrinterTerminalId, terminal.DocumentPrinter, terminal.DocumentReport, terminal.DocumentNumCopies));
        Assert.Equal((warehouse, "Zebra Cais", "palete"), (terminal.PalletLabelPrinterTerminalId, terminal.PalletLabelPrinter, terminal.PalletLabelReport));
        // The packaging printer was never chosen, so it stays null while its report is set.
        Assert.Equal((null, null, "caixa"), (terminal.PackagingLabelPrinterTerminalId, terminal.PackagingLabelPrinter, terminal.PackagingLabelReport));
    }

    [Fact]
    public async Task CancelClosesAsCanceledAndLeavesTheTerminalAsItWas()
    {
        Backend.ReportFiles.Add(new ReportFile { Id = "guia", Name = "Guia de Remessa", TypeId = "documents" });
        var terminal = new Terminal { DocumentNumCopies = 1 };

        var dialog = await OpenAsync<TerminalSettingsDialog>(new DialogParameters { ["Terminal"] = terminal });
        Assert.Equal(["Guia de Remessa"], await OpenSelectAsync(1));
        await ChooseAsync("Guia de Remessa");
        await InputAsync("input[type=number]", "3");
        await ClickAsync("Cancelar");

        Assert.True((await dialog.Result)!.Canceled);
        // Choices made before Cancelar are not written back: the report stays null, and the copy
        // count stays 1 although 3 was typed.
        Assert.Equal((null, 1), (terminal.DocumentReport, terminal.DocumentNumCopies));
    }
}
