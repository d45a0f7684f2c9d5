/*
 * Declares synchronous symptom storage: listing, adding by name, updating, finding, and checking
 * whether a description is already taken for a symptom id.
 */
using SyviVia.Interfaces;
using BradeRio;
using System.Collections.Generic;

namespace DrataRa.Interfaces.UnitsOfWork
{
    public interface ISymptomUnitOfWork : IBaseDesertUnitOfWork
    {
        List<Symptom> GetAllSymptoms();
        Symptom AddSymptom(string symptomName);
        bool UpdateSymptom(Symptom symptom);
        Symptom FindSymptom(Symptom symptom);
        bool DescriptionSymptomAlreadyExists(int symptomId, string description);
    }
}
