/*
 * Per-terminal print settings for three outputs, documents, pallet labels and packaging labels,
 * each with its own printer terminal id, printer name, report and copy count. The copy counts are
 * ints and default to 0.
 */
namespace Shared.Data.Entities;

public class Terminal
{
    public Guid? DocumentPrinterTerminalId { get; set; }
    public string? DocumentPrinter { get; set; }
    public string? DocumentReport { get; set; }
    public int DocumentNumCopies { get; set; }
    public Guid? PalletLabelPrinterTerminalId { get; set; }
    public string? PalletLabelPrinter { get; set; }
    public string? PalletLabelReport { get; set; }
    public int PalletLabelNumCopies { get; set; }
    public Guid? PackagingLabelPrinterTerminalId { get; set; }
    public string? PackagingLabelPrinter { get; set; }
    public string? PackagingLabelReport { get; set; }
    public int PackagingLabelNumCopies { get; set; }
}
