/*
 * Stores and queries symptom records through the shared context. Additions and updates save at
 * once and report failure as null or false. Lookups and the duplicate check see only undeleted
 * rows. An update copies only the description onto the tracked entity.
 */
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using System;
using System.Linq;
using System.Collections.Generic;
using DrataRa.Interfaces.UnitsOfWork;
using SyviVia.AdditionalModels;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services.UnitsOfWork {

    public class SymptomUnitOfWork : BaseDesertUnitOfWork, ISymptomUnitOfWork {

        public SymptomUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public Symptom AddSymptom(string symptomName) {
            // Null or empty names add nothing to the context.
            if (string.IsNullOrEmpty(symptomName))
                return null;

            Symptom symptom = Set<Symptom>().Add(new Symptom() {
                Description = symptomName
            }).Entity;

            // SaveChanges returns the number of rows written; zero means the add did not persist,
            // so the unsaved entity is not returned.
            if (dbContext.SaveChanges() > 0)
                return symptom;

            return null;
        }

        /// <summary>
        /// true if the description already exists in the DB, excpect if it the description of symptom with id "symptomId"
        /// </summary>
        /// <param name="symptomId"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public bool DescriptionSymptomAlreadyExists(int symptomId, string description) {

            // Both sides are lowered, so "Fever" matches "fever"; the given id excludes that
            // symptom, and an id no row has checks every undeleted symptom.
            return GetUndeleted<Symptom>().Where(sym => sym.Id != symptomId && sym.Description.ToLower() == description.ToLower()).Any();
        }

        public Symptom FindSymptom(Symptom symptom) {
            return Set<Symptom>().Find(symptom.Id);
        }

        public List<Symptom> GetAllSymptoms() {
            return GetUndeleted<Symptom>().OrderBy(item => item.Description).ToList();
        }

        public bool UpdateSymptom(Symptom symptom) {
            Symptom symptomToUpdate = FindSymptom(symptom);

            if (symptomToUpdate == null)
                return false;

            symptomToUpdate.Description = symptom.Description;

            Set<Symptom>().Update(symptomToUpdate);
            return SaveDbContext() > 0;
        }
    }
}
