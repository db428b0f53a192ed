/*
 * Printer linked to a terminal through TerminalId; ToString returns Name, so lists display the
 * printer name.
 */
namespace Shared.Data.Entities;

public class TerminalPrinter
{
    public Guid? Id { get; set; }
    public Guid? TerminalId { get; set; }
    public string Name { get; set; } = string.Empty;

    public override string ToString() => Name;
}
