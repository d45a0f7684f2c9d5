namespace ZalvaZa.Services
{
    /// <summary>
    /// Patient Data not fully reported for session into .XML session report file
    /// </summary>
    struct PatientIdentification
    {
        internal string Id;
        internal string LastName;
        internal string FirstName;
        internal string BirthDate;
        internal string Gender;
        internal string EthnicGroup;
        internal string Height;
        internal string Weight;
        internal string SessionDate;
        internal string SessionTime;
        internal string Smoke;

        internal string InteroperabilityProvider;
        internal string MainId;

        internal string IdOperator;
        internal string IdStudy;
    }
}
