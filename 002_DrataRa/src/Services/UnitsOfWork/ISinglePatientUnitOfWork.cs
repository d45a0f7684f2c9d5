/*
 * Holds one patient, a settable current session and import procedure notes. It provides
 * asynchronous initialization and reloads the patient from the database.
 */
using BradeRio;
using ZalvaZa.Models;
using System.Threading.Tasks;

namespace DrataRa.Services.UnitsOfWork
{
    public interface ISinglePatientUnitOfWork
    {
        Session Session { get; set; }
        Patient Patient { get; }

        ImportProcedureNotes ImportProcedureNotes { get; }

        Task Initialize();

        Patient ReloadPatientFromDatabase();
    }
}
