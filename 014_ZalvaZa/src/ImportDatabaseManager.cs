/*
 * Declares an import manager holding only an empty public constructor.
 */
using BradeRio;
using System.Threading.Tasks;
using Tasks = System.Threading.Tasks.Task;

namespace ZalvaZa
{
    public class ImportDatabaseManager
    {
        public ImportDatabaseManager()
        {
           
        }
    }
}
