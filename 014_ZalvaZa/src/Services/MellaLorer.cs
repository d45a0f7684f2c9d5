using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// Provides a set of functions to be used for the export of <see cref="Session"/> or <see cref="Patient"/>
    /// instances to the indicated destination type <typeparamref name="TDestination"/>.
    /// </summary>
    /// <typeparam name="TDestination">The destination type of the exporter.</typeparam>
    public abstract class MellaLorer<TDestination> : ValneviaProgressChangedService
    {
        /// <summary>
        /// Exports the indicated <see cref="Session"/> instances of the list to
        /// the <typeparamref name="TDestination"/> representation.
        /// </summary>
        /// <param name="sessions">The session instances to export.</param>
        /// <param name="anonymousUser">Whetever to export anonymous session.</param>
        public abstract TDestination ExportSessions(List<Session> sessions, bool anonymousUser = false);

        /// <summary>
        /// Exports the indicated <see cref="Patient"/> instances of the list to
        /// the <typeparamref name="TDestination"/> representation.
        /// </summary>
        /// <param name="patients">The patient instances to export.</param>
        public abstract TDestination ExportPatients(List<Patient> patients);

        public List<MellaLoringException> Errors { get; set; }
        public MellaLorer()
        {
            Errors = new List<MellaLoringException>();
        }

        public virtual Task<TDestination> ExportSessionsAsync(List<Session> sessions, bool anonymousUser = false)
            => Task.FromResult(ExportSessions(sessions, anonymousUser));

        public virtual Task<TDestination> ExportPatientsAsync(List<Patient> patients)
            => Task.FromResult(ExportPatients(patients));
    }
}
