/*
 * Filter type for product queries; it declares no members.
 */
namespace Shared.Data.Filters;

public class ProductFilter
{
}
