/*
 * Product type entity identified only by a string code, empty by default.
 */
namespace Shared.Data.Entities;

public class ProductType
{
    public string Code { get; set; } = string.Empty;
}
