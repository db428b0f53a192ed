/*
 * Pairs a list of items with a separate total count, for paged queries.
 */
namespace Shared.Common.Models;

public class PaginatedResult<T>
{
    public int TotalItems { get; set; }
    public List<T> Items { get; set; } = new();
}
