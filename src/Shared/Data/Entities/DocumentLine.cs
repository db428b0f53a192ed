/*
 * Document line entity: the required product and its ordered quantity.
 */
namespace Shared.Data.Entities;

public class DocumentLine
{
    public Product Product { get; set; } = null!;
    public decimal OrderedQuantity { get; set; }
}
