/*
 * Declares an async lookup of report files by type id, with a tracking flag.
 */
using Shared.Data.Entities;

namespace Reporting.Interfaces;

public interface IReportFileService
{
    Task<List<ReportFile>> GetByTypeIdAsync(string typeId, bool tracking);
}
