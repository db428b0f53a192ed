/*
 * Filter type for inventory queries; it declares no members.
 */
namespace Shared.Data.Filters;

public class InventoryFilter
{
}
