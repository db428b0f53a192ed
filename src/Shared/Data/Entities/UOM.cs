/*
 * Unit of measure with a name; ToString returns that name for display.
 */
namespace Shared.Data.Entities;

public class UOM
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;

    public override string ToString() => Name;
}
