/*
 * Report file with a string Id, a display name and the TypeId that GetByTypeIdAsync takes.
 */
namespace Shared.Data.Entities;

public class ReportFile
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string TypeId { get; set; } = string.Empty;
}
