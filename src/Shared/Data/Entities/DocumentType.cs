/*
 * Document type entity carrying an OperationType value from Shared.Data.ValueObjects.
 */
using Shared.Data.ValueObjects;

namespace Shared.Data.Entities;

public class DocumentType
{
    public OperationType OperationType { get; set; }
}
