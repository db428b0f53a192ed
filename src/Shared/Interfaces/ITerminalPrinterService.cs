/*
 * Declares an async call that returns all terminal printers, with includes and a tracking flag.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ITerminalPrinterService
{
    Task<List<TerminalPrinter>> GetAllAsync(string[] includes, bool tracking);
}
