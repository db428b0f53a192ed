/*
 * Document entity pairing a required document type with an optional supplier.
 */
namespace Shared.Data.Entities;

public class Document
{
    public DocumentType DocumentType { get; set; } = null!;
    public Supplier? Supplier { get; set; }
}
