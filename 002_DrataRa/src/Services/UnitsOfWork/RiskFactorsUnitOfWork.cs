/*
 * Manages risk factors, which have a Description and soft deletion. It finds, updates, lists and
 * adds risk factors, and checks descriptions for duplicates. Lookups and listings read through the
 * inherited Set and GetUndeleted helpers, and each write saves the context at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public class RiskFactorsUnitOfWork : BaseDesertUnitOfWork, IRiskFactorsUnitOfWork
    {
        public RiskFactorsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public RiskFactor FindRiskFactor(RiskFactor riskFactor)
        {
            return Set<RiskFactor>().Find(riskFactor.Id);
        }

        public bool UpdateRiskFactor(RiskFactor riskFactor)
        {
            // Find looks up the primary key, which is served from tracked entities first, and only
            // Description is copied onto the stored row.
            var riskFactorInDb = FindRiskFactor(riskFactor);
            if (riskFactorInDb is null) { return false; }
            riskFactorInDb.Description = riskFactor.Description;

            Set<RiskFactor>().Update(riskFactorInDb);
            // Returns true only when the save reports at least one affected row.
            return SaveDbContext() > 0;
        }

        public List<RiskFactor> GetAllRiskFactors()
        {
            return GetUndeleted<RiskFactor>().AsNoTracking()
                .OrderBy(item => item.Description)
                .ToList();
        }

        public bool DescriptionRiskAlreadyExists(int riskId, string description)
        {
            // Compares case-insensitively and ignores the risk with riskId, so renaming a risk to
            // its own description in different case is not counted as a duplicate.
            return GetUndeleted<RiskFactor>().Where(risk => !(risk.Id == riskId)).Where(risk => risk.Description.ToLower() == description.ToLower()).Any();
        }

        public RiskFactor AddRiskFactor(string riskName)
        {
            // Null or empty names return null without touching the database. A name of only spaces
            // is still added.
            if (string.IsNullOrEmpty(riskName))
            {
                return null;
            }


            var risk = Set<RiskFactor>().Add(new RiskFactor() { Description = riskName }).Entity;
            if (dbContext.SaveChanges() > 0)
            {
                return risk;
            }

            return null;
        }
    }
}
