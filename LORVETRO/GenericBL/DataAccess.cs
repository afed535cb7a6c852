/*
 * Wraps Npgsql so that each call opens its own connection, binds positional values, runs one
 * action and disposes command and connection again. The three public methods differ only in the
 * delegate they hand to Run, which decides what is read from the command.
 */
using System;
using System.Data;
using Npgsql;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Runs SQL on the WebAdmin database; the values are passed as @p0, @p1, ...
    /// </summary>
    public static class DataAccess
    {
        private static T Run<T>(string connString, string sql, object[] values, Func<NpgsqlCommand, T> action)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(connString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            {
                // Value i becomes parameter pi, so SQL must name @p0, @p1 and so on in the order
                // of the values. A C# null is sent as DBNull.Value, which is SQL NULL.
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                }
                // The connection opens only after binding and closes when the using blocks end,
                // right after the action returns.
                conn.Open();
                return action(cmd);
            }
        }

        public static object ExecuteScalar(string connString, string sql, params object[] values)
        {
            return Run(connString, sql, values, cmd => cmd.ExecuteScalar());
        }

        public static int ExecuteNonQuery(string connString, string sql, params object[] values)
        {
            return Run(connString, sql, values, cmd => cmd.ExecuteNonQuery());
        }

        public static DataSet GetDataSet(string connString, string sql, params object[] values)
        {
            return Run(connString, sql, values, cmd =>
            {
                DataSet ds = new DataSet();
                // Fill leaves an already open connection open, so the outer using still closes it.
                // The first result set lands in Tables[0].
                new NpgsqlDataAdapter(cmd).Fill(ds);
                return ds;
            });
        }
    }
}
