/*
 * Stand-in for the Jet OLE DB provider (System.Data.OleDb over an Access database), which Mono
 * does not implement and which no Jet engine backs here. It holds the members DBManager and VideoDB
 * use, over SQLite through Mono.Data.Sqlite. The connection string's Data Source becomes the
 * database file, its backslashes read as folder separators as Jet reads them. The project's Access
 * SQL runs as written; only what SQLite lacks is translated: TOP n, the COUNTER (AutoNumber) key,
 * Yes/No columns that are never null, and parameters, which bind by position with a placeholder
 * name used twice taken as one parameter, as in Access. Errors come out as OleDbException with
 * Jet's error code.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Date = 7
    }

    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string file = ((string)builder["Data Source"]).Replace('\\', '/');
            Sqlite = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=60");
        }

        public void Open()
        {
            Jet.Run(() => { Sqlite.Open(); return 0; });
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }

    public sealed class OleDbTransaction
    {
    }

    public sealed class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter this[string name]
        {
            get { return Items.First(p => p.ParameterName == name); }
        }

        public OleDbParameter Add(string name, OleDbType type)
        {
            OleDbParameter parameter = new OleDbParameter { ParameterName = name };
            Items.Add(parameter);
            return parameter;
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter parameter = new OleDbParameter { ParameterName = name, Value = value };
            Items.Add(parameter);
            return parameter;
        }
    }

    public sealed class OleDbCommand
    {
        private readonly string query;
        private readonly OleDbConnection connection;

        public OleDbCommand(string query, OleDbConnection connection)
        {
            this.query = query;
            this.connection = connection;
        }

        public OleDbCommand(string query, OleDbConnection connection, OleDbTransaction transaction) : this(query, connection)
        {
        }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            return Jet.Run(() => Prepare().ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return Jet.Run(() => Prepare().ExecuteScalar() ?? DBNull.Value);
        }

        public OleDbDataReader ExecuteReader()
        {
            return Jet.Run(() => new OleDbDataReader(Prepare().ExecuteReader()));
        }

        /// <summary>
        /// Translates the Access SQL and binds the parameters in order to its distinct
        /// placeholders.
        /// </summary>
        private SqliteCommand Prepare()
        {
            List<string> names = new List<string>();
            string sql = Regex.Replace(query, @"'(?:[^']|'')*'|@\w+", m =>
            {
                if (m.Value[0] == '\'')
                    return m.Value;
                string name = m.Value.ToLowerInvariant();
                if (!names.Contains(name))
                    names.Add(name);
                return "@p" + names.IndexOf(name);
            });
            if (names.Count > Parameters.Items.Count)
                throw new OleDbException("No value given for one or more required parameters.", Jet.E_FAIL);

            SqliteCommand command = new SqliteCommand(Jet.Translate(sql), connection.Sqlite);
            for (int i = 0; i < names.Count; i++)
            {
                object value = Parameters.Items[i].Value;
                command.Parameters.AddWithValue("@p" + i, value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss.fffffff") : value);
            }
            return command;
        }
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool HasRows
        {
            get { return reader.HasRows; }
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public bool Read()
        {
            return Jet.Run(() => reader.Read());
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }

    public class OleDbException : ExternalException
    {
        public OleDbException(string message, int errorCode) : base(message, errorCode)
        {
        }
    }

    internal static class Jet
    {
        internal const int E_FAIL = -2147467259;
        private const int TABLE_NOT_FOUND = -2147217865;
        private static readonly Regex SelectTop = new Regex(@"\bSELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);

        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex.Message.Contains("no such table") ? TABLE_NOT_FOUND : E_FAIL);
            }
        }

        /// <summary>
        /// Rewrites what SQLite lacks: "SELECT TOP n ..." becomes "SELECT ... LIMIT n" at the end
        /// of its own (sub)query, "COUNTER PRIMARY KEY" an autoincrementing key, and a YesNo
        /// column one that is No unless set.
        /// </summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bCOUNTER\s+PRIMARY\s+KEY\b", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bYesNo\b", "YesNo NOT NULL DEFAULT 0", RegexOptions.IgnoreCase);
            for (Match top = SelectTop.Match(sql); top.Success; top = SelectTop.Match(sql))
            {
                int end = top.Index + top.Length, depth = 0;
                for (; end < sql.Length && depth >= 0; end++)
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                if (depth < 0)
                    end--;
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            return sql;
        }
    }
}
