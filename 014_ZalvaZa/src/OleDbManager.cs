using System;
using System.Data;
using System.Data.OleDb;

namespace ZalvaZa
{
    /// <summary> Implements a class to interact with a JetOledb Database for reading data and performing commands</summary>
    internal class OleDbManager
    {
        private string _connectionString = string.Empty;

        private OleDbConnection _dbConnection;

        /// <summary>
        /// Sets the connection.
        /// </summary>
        /// <param name="dbPath">The database path.</param>
        /// <param name="psw">The pws.</param>
        public string SetConnection(string dbPath, string psw)
        {
            _connectionString = "Provider=Microsoft.ACE.OLEDB.16.0;Data Source=" + dbPath + ";Jet OLEDB:Database Password=" + psw;

            return _connectionString;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        internal void CloseConnection(OleDbConnection connection)
        {
            try
            {
                if (connection != null)
                    connection.Close();
            }
            catch (Exception e)
            {
                var stack = e.StackTrace;
                Utils.writeLog($"{e.Message} {stack}");
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="dbPath">The database path.</param>
        /// <param name="psw">The PSW.</param>
        /// <returns>OleDbConnection.</returns>
        internal OleDbConnection OpenConnection(string dbPath, string psw)
        {
            var connectionString = "Provider=Microsoft.ACE.OLEDB.16.0;Data Source=" + dbPath + ";Jet OLEDB:Database Password=" + psw;
            _dbConnection = new OleDbConnection(connectionString);
            try
            {
                _dbConnection.Open();
            }
            catch (Exception e)
            {
                var stack = e.StackTrace;
                Utils.writeLog($"{e.Message} {stack}");
                _dbConnection = null;
            }

            return _dbConnection;
        }

        /// <summary>
        /// Gets the data table.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The query.</param>
        /// <returns>DataTable.</returns>
        internal DataTable GetDataTable(OleDbConnection connection, string query)
        {
            var dataTable = new DataTable();
            try
            {
                var adapter = new OleDbDataAdapter(new OleDbCommand(query, connection));
                adapter.Fill(dataTable);
            }
            catch (Exception e)
            {
                var stack = e.StackTrace;
                Utils.writeLog($"{e.Message} {stack}");
                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// Commands the execute.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The query.</param>
        /// <returns>int.</returns>
        internal int CommandExecute(OleDbConnection connection, string query)
        {
            try
            {
                using (var command = new OleDbCommand(query, connection))
                    return command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                var stack = e.StackTrace;
                Utils.writeLog($"{e.Message} {stack}");
                throw;
            }
        }
    }
}
