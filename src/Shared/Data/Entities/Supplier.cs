/*
 * Supplier with a code and a name; SupplierLayingHouses starts as an empty list, so Add works
 * without a null check.
 */
namespace Shared.Data.Entities;

public class Supplier
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<SupplierLayingHouse> SupplierLayingHouses { get; set; } = new();
}
