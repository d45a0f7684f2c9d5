/*
 * Pages any BaseModel type; GetAll takes quantity before page, unlike IUnitOfWork.GetAll.
 */
using BradeRio;

namespace SyviVia.Interfaces
{
    public interface IPagingUnitOfWork<T> where T : BaseModel
    {
        System.Collections.Generic.IEnumerable<T> GetAll(int quantity, int page);
    }
}
