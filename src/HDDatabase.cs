using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using MySqlConnector;

/// <summary>
/// Data access of the framework. Runs SQL text, and the text and parameters of the SqlCommand objects the pages
/// build, on the application database (connection string "MaxBlox" of web.config; MariaDB through MySqlConnector).
/// </summary>
public class HDDatabase
{
    #region connection
    // read once: the configuration doesn't change while the application runs
    private static string connectionString;

    private MySqlConnection OpenConnection()
    {
        // Read on first use. Two requests racing here both store the same string.
        if (connectionString == null)
            connectionString = ConfigurationManager.ConnectionStrings["MaxBlox"].ConnectionString;
        // A new connection on each call; callers dispose it, which hands it back to
        // MySqlConnector's pool.
        MySqlConnection con = new MySqlConnection(connectionString);
        con.Open();
        return con;
    }

    // The same command for MariaDB: its text, and each parameter's name and value
    private MySqlCommand ToMySqlCommand(SqlCommand cmd, MySqlConnection con, MySqlTransaction tran)
    {
        MySqlCommand myCmd = new MySqlCommand(cmd.CommandText, con, tran);
        foreach (SqlParameter p in cmd.Parameters)
            myCmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
        return myCmd;
    }
    #endregion

    #region queries
    /// <summary>Rows of the query as the first table of a DataSet; null when the query fails.</summary>
    public DataSet GetDataset(string sql)
    {
        try
        {
            DataSet ds = new DataSet();
            // GetDataTable throws on failure, and it has logged the error before the catch below
            // returns null.
            ds.Tables.Add(GetDataTable(sql));
            return ds;
        }
        catch (Exception)
        {
            return null; // GetDataTable has logged it
        }
    }

    /// <summary>Rows of the query.</summary>
    public DataTable GetDataTable(string sql)
    {
        try
        {
            DataTable dt = new DataTable();
            using (MySqlConnection con = OpenConnection())
            using (MySqlDataAdapter da = new MySqlDataAdapter(sql, con))
            {
                da.Fill(dt);
            }
            return dt;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("HDDatabase.GetDataTable: " + ex.Message + " SQL: " + sql);
            // Logged, then rethrown with its stack intact; the caller decides what the user sees.
            throw;
        }
    }

    /// <summary>First column of the first row of the query, "" when there is none.</summary>
    public string GetColumnValue(string sql)
    {
        try
        {
            using (MySqlConnection con = OpenConnection())
            using (MySqlCommand cmd = new MySqlCommand(sql, con))
            {
                object value = cmd.ExecuteScalar();
                // No row and a NULL value both give "", so a caller can't tell them apart.
                return (value == null || value == DBNull.Value) ? "" : value.ToString();
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("HDDatabase.GetColumnValue: " + ex.Message + " SQL: " + sql);
            throw;
        }
    }

    /// <summary>Value of a column of the first row of a table meeting the condition, "" when there is none.</summary>
    public string GetColumnValue(string table, string column, string where)
    {
        // column, table and where go into the SQL as they are; the caller quotes any values in
        // where.
        return GetColumnValue("select " + column + " from " + table + " where " + where);
    }
    #endregion

    #region commands
    /// <summary>Runs the text and parameters of the command; returns the number of rows affected.</summary>
    public int ExecuteCmdObj(SqlCommand cmd)
    {
        // A single command still runs in its own transaction.
        return ExecuteCmdObjs(new ArrayList(new object[] { cmd }));
    }

    /// <summary>Runs the commands (SqlCommand) in one transaction: all of them or none.</summary>
    public int ExecuteCmdObjs(ArrayList commands)
    {
        int rows = 0;
        using (MySqlConnection con = OpenConnection())
        using (MySqlTransaction tran = con.BeginTransaction())
        {
            // Tracks the running command so the log names the statement that failed.
            SqlCommand current = null;
            try
            {
                foreach (SqlCommand cmd in commands)
                {
                    current = cmd;
                    using (MySqlCommand myCmd = ToMySqlCommand(cmd, con, tran))
                    {
                        // The count is summed over all commands.
                        rows += myCmd.ExecuteNonQuery();
                    }
                }
                // Commits only after every command has run; an empty list commits nothing and
                // returns 0.
                tran.Commit();
            }
            catch (Exception ex)
            {
                // Rolled back before logging, so no partial set of commands stays in the database.
                tran.Rollback();
                LogWriter.WriteLog("HDDatabase.ExecuteCmdObjs: " + ex.Message + (current != null ? " SQL: " + current.CommandText : ""));
                throw;
            }
        }
        return rows;
    }
    #endregion
}
