/*
 * Async loading of result detail rows for one patient and trial type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface ISpirometryResultDetailUnitOfWork: IBaseDesertUnitOfWork
{
    Task<List<SpirometryResultDetailListElementViewModel>> LoadPatientResultDetails(int patientId, TrialTypeCode trialType);
}
