// What the database knows of the RFID turbines: how many trials each was used for, whether a single-patient (disposable)
// turbine already served another patient, and the usage sent to the web API as analytics.
using Microsoft.EntityFrameworkCore;
using BradeRio;
using SyviVia;
using IxvaNia.V5;

namespace DrataRa.Services.RFIDTurbine;

public class RFIDTurbineService
{
    private readonly ValneviaDbContext _dbContext;

    public RFIDTurbineService(ValneviaDbContext dbContext) => _dbContext = dbContext;

    private IQueryable<TrialTurbine> UsedTurbines => _dbContext.TrialTurbines.Where(t => !t.Deleted && !t.Trial.Deleted && !t.Trial.Session.Deleted);

    public Task<int> GetTurbineTrialCountAsync(string serialNumber)
        => UsedTurbines.CountAsync(t => t.SerialRFID == serialNumber);

    /// <summary>A disposable turbine is allowed only for the patient it was first used with; a reusable one always.</summary>
    public async Task<bool> IsAnAllowedTurbineForTheUserAsync(TurbineType turbineType, string serialNumber, int patientId)
    {
        if (turbineType != TurbineType.Disposable)
        {
            return true;
        }
        return !await UsedTurbines.AnyAsync(t => t.SerialRFID == serialNumber && t.Trial.Session.PatientId != patientId);
    }

    /// <summary>Trials done with each turbine; null when no turbine was used.</summary>
    public async Task<RFIDTurbineAnalyticsRequest> GetRFIDTurbineAnalyticsRequestAsync()
    {
        var usages = await UsedTurbines.GroupBy(t => t.SerialRFID)
                                       .Select(g => new RFIDTurbineUsage { SerialNumber = g.Key, TrialCount = g.Count() })
                                       .ToListAsync();
        return usages.Count == 0 ? null : new RFIDTurbineAnalyticsRequest { Turbines = usages };
    }
}
