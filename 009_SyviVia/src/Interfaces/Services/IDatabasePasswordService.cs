using SyviVia.Model;
using System;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.Services;
public interface IDatabasePasswordService : IDisposable
{
    string DatabasePath { get; set; }

    /// <summary>
    /// Determines wherever the database is password protected or not
    /// </summary>
    /// <returns>True means that the database file IS protected and False otherwise</returns>
    Task<bool> IsPasswordProtected();

    /// <summary>
    /// Check if the password is the password of the database file.
    /// </summary>
    /// <param name="password">The database password</param>
    /// <param name="removePasswordAfter">Wherever to remove the database password after test, or keep the password in memory.</param>
    /// <returns>True if password matches, otherwise returns False</returns>
    Task<bool> CheckPassword(string password, bool removePasswordAfter);

    Task<bool> AddPassword(string password);
}
