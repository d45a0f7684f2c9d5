/*
 * Checks the activation-code authorization against a MariaDB server. It covers refusals for a bad
 * e-mail, a bad IP, an unknown user or an unknown code, and failures to reach the user or log
 * database. LorreLiaDatabase is a class fixture built once for LorreLiaTests. It prepares the
 * schema and a known user, and provides one working connection string and one naming a database
 * that is never created. Each test gives ValneviaCodesAutorizzation the user database first and
 * the log database second. Where the log can be written, the test then checks that the Result
 * logged for its e-mail equals the returned error number.
 */
using LorreLia;
using MySql.Data.MySqlClient;
using Xunit;
using Code = LorreLia.ValneviaProduct.ValneviaProductCode;

namespace DrataRa.Tests;

/// <summary>
/// Creates on MariaDB the tables that the activation-code check reads and writes: users and tblicenceslog
/// </summary>
public class LorreLiaDatabase
{
    public const int KnownUser = 7;

    public LorreLiaDatabase()
    {
        // DRATARA_TEST_MYSQL, when set, replaces the default local server string.
        var builder = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("DRATARA_TEST_MYSQL")
                                                       ?? "Server=127.0.0.1;Port=3306;Database=drataratest;Uid=dratara;Pwd=dratara;");
        // Clearing the database lets the first connection open on the server alone, so
        // lorrelia_test can be created even when it doesn't exist yet.
        builder.Database = "";
        using (var server = new MySqlConnection(builder.ConnectionString))
        {
            server.Open();
            new MySqlCommand("CREATE DATABASE IF NOT EXISTS lorrelia_test", server).ExecuteNonQuery();
        }

        builder.Database = "lorrelia_test";
        ConnectionString = builder.ConnectionString;
        // lorrelia_missing is never created, so connections built from MissingDatabase fail to
        // open.
        builder.Database = "lorrelia_missing";
        MissingDatabase = builder.ConnectionString;

        using var connection = new MySqlConnection(ConnectionString);
        connection.Open();
        // IF NOT EXISTS and INSERT IGNORE let the fixture run again on a database kept from
        // earlier runs, with no error and no duplicate user.
        foreach (var sql in new[]
                 {
                     "CREATE TABLE IF NOT EXISTS users (ID int PRIMARY KEY)",
                     "CREATE TABLE IF NOT EXISTS tblicenceslog (LOGDate datetime, SerNo varchar(64), LicNo int, email varchar(128), " +
                     "UserID int, Result int, IpNumber varchar(32), IpReqNumber varchar(64))",
                     $"INSERT IGNORE INTO users (ID) VALUES ({KnownUser})"
                 })
        {
            new MySqlCommand(sql, connection).ExecuteNonQuery();
        }
    }

    public string ConnectionString { get; }

    public string MissingDatabase { get; }

    /// <summary>
    /// Result written in the log for the last request of this e-mail
    /// </summary>
    public int LoggedResult(string email)
    {
        using var connection = new MySqlConnection(ConnectionString);
        connection.Open();
        var command = new MySqlCommand("SELECT Result FROM tblicenceslog WHERE email=@email ORDER BY LOGDate DESC LIMIT 1", connection);
        command.Parameters.AddWithValue("@email", email);
        // When no row matches, ExecuteScalar gives null and Convert.ToInt32 turns that into 0, so
        // a missing log entry reads as result 0.
        return Convert.ToInt32(command.ExecuteScalar());
    }
}

public class LorreLiaTests : IClassFixture<LorreLiaDatabase>
{
    private readonly LorreLiaDatabase _db;

    public LorreLiaTests(LorreLiaDatabase db)
    {
        _db = db;
    }

    /// <summary>
    /// A new GUID on each call keeps every e-mail unique, so LoggedResult sees only this test's row
    /// even though tblicenceslog keeps rows across runs.
    /// </summary>
    private static string NewEmail() => $"u{Guid.NewGuid():N}@example.org";

    [Theory]
    [InlineData("not-an-email", "10.0.0.1", -16)]
    [InlineData(null, "300.1.2.3", -23)]
    public void BadEmailOrIpIsRefusedAndLogged(string email, string ip, int error)
    {
        // A null e-mail in the data stands for a valid, unique address, so the second case is
        // refused only because of its out-of-range IP.
        email ??= NewEmail();
        var check = new ValneviaCodesAutorizzation(_db.ConnectionString, _db.ConnectionString);

        var product = check.requestAutorizzation(LorreLiaDatabase.KnownUser, email, "ABCD-EFGH-1234", ip);

        Assert.Equal(Code.notRecognized, product.productCode);
        Assert.Equal(error, product.errorNumber);
        Assert.Equal(error, _db.LoggedResult(email));
    }

    [Fact]
    public void UnknownUserIsRefused()
    {
        var email = NewEmail();

        var product = new ValneviaCodesAutorizzation(_db.ConnectionString, _db.ConnectionString)
            .requestAutorizzation(999, email, "ABCD-EFGH-1234", "10.0.0.1");

        Assert.Equal(-15, product.errorNumber);
        Assert.Equal(-15, _db.LoggedResult(email));
    }

    [Fact]
    public void UnknownRequestOfAKnownUserIsRefusedWithoutUnlockCode()
    {
        var email = NewEmail();

        var product = new ValneviaCodesAutorizzation(_db.ConnectionString, _db.ConnectionString)
            .requestAutorizzation(LorreLiaDatabase.KnownUser, email, "ABCD-EFGH-1234", "192.168.1.20");

        Assert.Equal(Code.notRecognized, product.productCode);
        Assert.NotEqual(0, product.errorNumber);
        Assert.Equal("", product.unlockCode);
        // The error number, whatever it is, must also be the Result stored in the log.
        Assert.Equal(product.errorNumber, _db.LoggedResult(email));
    }

    [Fact]
    public void UnreachableUserDatabaseIsAnInternalErrorStillLogged()
    {
        var email = NewEmail();

        var product = new ValneviaCodesAutorizzation(_db.MissingDatabase, _db.ConnectionString)
            .requestAutorizzation(LorreLiaDatabase.KnownUser, email, "ABCD-EFGH-1234", "10.0.0.1");

        // The user database can't be opened, yet the request is still logged with the same -119.
        Assert.Equal(-119, product.errorNumber);
        Assert.StartsWith("internal error on email verifing", product.errorMessage);
        Assert.Equal(-119, _db.LoggedResult(email));
    }

    [Fact]
    public void UnwritableLogTurnsTheAnswerIntoALogError()
    {
        // With the log database missing there is no row to read back, and the log failure takes
        // the place of the refusal that "bad-email" would otherwise get.
        var product = new ValneviaCodesAutorizzation(_db.ConnectionString, _db.MissingDatabase)
            .requestAutorizzation(LorreLiaDatabase.KnownUser, "bad-email", "ABCD-EFGH-1234", "10.0.0.1");

        Assert.Equal(-119, product.errorNumber);
        Assert.StartsWith("internal error on saving LOG", product.errorMessage);
    }
}
