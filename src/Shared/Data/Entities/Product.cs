/*
 * Product entity whose ProductType and StockTrackingType are declared non-nullable but stay null
 * until they are assigned.
 */
namespace Shared.Data.Entities;

public class Product
{
    public Guid? Id { get; set; }
    public string Reference { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public ProductType ProductType { get; set; } = null!;
    public StockTrackingType StockTrackingType { get; set; } = null!;
}
