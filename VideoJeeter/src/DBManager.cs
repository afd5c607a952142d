/*
 * Wraps ADO.NET OLE DB calls so the rest of the program can run SQL against the Access database
 * with parameters supplied as a name-to-value dictionary. Overloads without a connection open
 * their own connection from Globals.DB_CONNSTRING and close it when the call ends. Overloads that
 * take a connection and transaction leave the connection open, so the caller controls its lifetime
 * and can group several statements. Every overload binds parameters the same way. DateTime values
 * are typed explicitly and everything else goes through AddWithValue.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace VideoJeeter
{
    public static class DBManager
    {
        /// <summary>
        /// Retrieve the connection
        /// </summary>
        public static OleDbConnection GetConnection()
        {
            OleDbConnection cnn = new OleDbConnection(Globals.DB_CONNSTRING);
            // The connection is returned already open. The caller owns it and must close or
            // dispose it, as the using blocks in the methods below do.
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// Retrieve the connection
        /// </summary>
        public static OleDbConnection GetConnection(string connectionstring)
        {
            // A malformed connection string fails here or at Open, as does an unreachable database
            // file. In that case no connection is returned.
            OleDbConnection cnn = new OleDbConnection(connectionstring);
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// Execute non-query of the specified query with the parameters with the specified 
        /// OleDbConnection object
        /// </summary>
        public static int ExecuteNonQuery(OleDbConnection cnn, String query, Dictionary<string, Object> param, OleDbTransaction trans)
        {
            // Binding the command to the caller's transaction is required when cnn has a pending
            // local transaction. Otherwise OLE DB refuses to execute it. Passing null for trans
            // runs the statement outside any transaction.
            OleDbCommand cmd = new OleDbCommand(query, cnn, trans);
            if (param != null && param.Count > 0)
            {
                // OLE DB binds text-command parameters by position, not by name. The dictionary's
                // enumeration order must therefore match the order of the placeholders in the
                // query. The keys only label the parameters.
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        // DateTime values are added with an explicit OleDbType.Date instead of
                        // letting AddWithValue infer the type from the value.
                        cmd.Parameters.Add(p.Key, OleDbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }

            }
            // Returns the number of rows affected. The connection stays open for the caller.
            return cmd.ExecuteNonQuery();

        }
        /// <summary>
        /// Execture non-query of the specified query with the parameters
        /// </summary>
        public static int ExecuteNonQuery(String query, Dictionary<string, Object> param)
        {
            using (OleDbConnection cnn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(query, cnn);
                if (param != null && param.Count > 0)
                {
                    foreach (KeyValuePair<string, object> p in param)
                    {
                        // Only this overload checks for null. A null value is bound as an empty
                        // string, so the parameter still occupies its position.
                        if (p.Value != null) {
                            if (p.Value.GetType() == typeof(DateTime))
                            {
                                cmd.Parameters.Add(p.Key, OleDbType.Date);
                                cmd.Parameters[p.Key].Value = p.Value;
                            }
                            else
                                cmd.Parameters.AddWithValue(p.Key, p.Value);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue(p.Key, "");
                        }
                    }

                }
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Execute scalar of the specifed query and parameters using OleDbConnection object
        /// </summary>
        public static object ExecuteScalar(OleDbConnection cnn, String query, Dictionary<string, Object> param, OleDbTransaction trans)
        {
            OleDbCommand cmd = new OleDbCommand(query, cnn, trans);
            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        cmd.Parameters.Add(p.Key, OleDbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }

            }
            // Returns the first column of the first row. It returns null when the query yields no
            // rows and DBNull when that column holds no value.
            return cmd.ExecuteScalar();
        }
        /// <summary>
        /// Execute scalar of the specified query
        /// </summary>
        public static object ExecuteScalar(String query)
        {
            using (OleDbConnection cnn = DBManager.GetConnection())
            {

                OleDbCommand cmd = new OleDbCommand(query, cnn);
                // The scalar is read into memory before the using block closes the connection, so
                // the returned object remains valid afterwards.
                return cmd.ExecuteScalar();
            }
        }
        /// <summary>
        /// Execute scalar
        /// </summary>
        public static object ExecuteScalar(String query, Dictionary<string, Object> param)
        {
            using (OleDbConnection cnn = DBManager.GetConnection())
            {
                OleDbCommand cmd = new OleDbCommand(query, cnn);
                if (param != null && param.Count > 0)
                {
                    foreach (KeyValuePair<string, object> p in param)
                    {
                        if (p.Value is DateTime)
                        {
                            cmd.Parameters.Add(p.Key, OleDbType.Date);
                            cmd.Parameters[p.Key].Value = p.Value;
                        }
                        else
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }

                }
                return cmd.ExecuteScalar();
            }
        }

        public static OleDbCommand GetCommand(String query, OleDbConnection cnn, Dictionary<string, Object> param)
        {
            // Builds the command without executing it and sets no transaction. cnn must stay open
            // until the caller runs the command.
            OleDbCommand cmd = new OleDbCommand(query, cnn);
            if (param != null && param.Count > 0)
            {
                foreach (KeyValuePair<string, object> p in param)
                {
                    if (p.Value is DateTime)
                    {
                        cmd.Parameters.Add(p.Key, OleDbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }

            }
            return cmd;
        }
    }
}
