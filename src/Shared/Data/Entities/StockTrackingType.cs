/*
 * Stock tracking type entity identified only by a string code, empty by default.
 */
namespace Shared.Data.Entities;

public class StockTrackingType
{
    public string Code { get; set; } = string.Empty;
}
