/*
 * Location entity holding only a name, which is empty by default.
 */
namespace Shared.Data.Entities;

public class Location
{
    public string Name { get; set; } = string.Empty;
}
