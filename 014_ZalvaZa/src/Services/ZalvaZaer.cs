using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// Provides a set of functions to be used for the conversion of <typeparamref name="TSource"/> to
    /// <see cref="Session"/> or <see cref="Patient"/> instances.
    /// </summary>
    /// <typeparam name="TSource">Import type.</typeparam>
    public abstract class ZalvaZaer<TSource> : ValneviaProgressChangedService
    {
        protected TSource Source { get; }
        protected bool Stopped { get; set; }

        /// <summary>
        /// Converts the indicated content to a <see cref="Session"/> instances list.
        /// </summary>
        /// <param name="sessionCountFromSource">The number of session founded in the source.</param>
        public abstract IEnumerable<Session> ConvertToSessions(out int sessionCountFromSource);

        /// <summary>
        /// Converts the indicated content to a <see cref="Patient"/> instances list.
        /// </summary>
        /// <param name="patientCountFromSource">The number of patient founded in the source.</param>
        public abstract IEnumerable<Patient> ConvertToPatients(out int patientCountFromSource);

        internal ZalvaZaer(TSource source) => Source = source;
    }
}
