namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IPatientRiskFactorUnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Removes the specified patient's risk factor.
        /// </summary>
        /// <param name="IdRiskFactor">Risk factor ID to remove.</param>
        /// <returns>The quantity of found and removed entries.</returns>
        int RemovePatientRiskFactor(int IdRiskFactor, int PatientId);
    }
}
