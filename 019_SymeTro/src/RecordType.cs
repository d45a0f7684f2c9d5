/*
 * Values count from zero in declared order, so unknown is the default.
 */
namespace SymeTro
{
    internal enum RecordType
    {
        unknown,
        MainRecord,
        SubRecord,
        TurbineCheck,
        PatientInfo,
        QuickTest,
        Symptoms

    }
}
