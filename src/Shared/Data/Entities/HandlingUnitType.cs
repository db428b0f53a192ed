/*
 * Handling unit type identified by Code; the Pallet constant is the pallet code.
 */
namespace Shared.Data.Entities;

public class HandlingUnitType
{
    public const string Pallet = "pallet";

    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
