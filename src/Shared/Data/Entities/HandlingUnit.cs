/*
 * Handling unit with an optional type id, an integer counter and a label code.
 */
namespace Shared.Data.Entities;

public class HandlingUnit
{
    public Guid? Id { get; set; }
    public Guid? HandlingUnitTypeId { get; set; }
    public int Counter { get; set; }
    public string LabelCode { get; set; } = string.Empty;
}
