/*
 * Wraps a Product, reading its id, reference and name straight from it, so changes to the entity
 * show here. CurrentStock is held only on the model, and GetEntity returns the same wrapped
 * instance.
 */
using Shared.Data.Entities;

namespace Shared.Common.Models;

public class ProductModel
{
    private readonly Product _product;

    public ProductModel(Product product)
    {
        _product = product;
    }

    public Guid? Id => _product.Id;
    public string Reference => _product.Reference;
    public string Name => _product.Name;
    public decimal CurrentStock { get; set; }

    public Product GetEntity() => _product;
}
