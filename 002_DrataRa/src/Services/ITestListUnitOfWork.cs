/*
 * Pages the rows of the test list by page number and page size under a search configuration, and
 * loads the spirometry details for one session.
 */
using SyviVia.Interfaces;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.ViewModels;

namespace DrataRa.Services;

public interface ITestListUnitOfWork : IBaseDesertUnitOfWork
{
    Task<IEnumerable<TestListElementViewModel>> GetTestsListAsync(int page, int elementsEachPage, TestSearchConfiguration searchConfiguration);
    Task<SpirometryDetails> GetSpirometryDetailsAsync(int sessionId);
}
