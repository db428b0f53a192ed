/*
 * Lot of one product, linked by ProductId, with an optional lay date, producer code and supplier
 * lot code; ToString returns Code, so lists display the code.
 */
namespace Shared.Data.Entities;

public class Lot
{
    public Guid? Id { get; set; }
    public Guid ProductId { get; set; }
    public string Code { get; set; } = string.Empty;
    public DateTime? LayDate { get; set; }
    public string? EggProducerCode { get; set; }
    public string? SupplierLotCode { get; set; }

    public override string ToString() => Code;
}
