/*
 * Allocates a quantity of a product, with an optional unit, lot, and origin and destination
 * handling units.
 */
namespace Shared.Data.Entities;

public class DocumentLineAllocation
{
    public decimal Quantity { get; set; }
    public UOM? UOM { get; set; }
    public Product Product { get; set; } = null!;
    public Lot? Lot { get; set; }
    public HandlingUnit? OriginHandlingUnit { get; set; }
    public HandlingUnit? DestinationHandlingUnit { get; set; }
}
