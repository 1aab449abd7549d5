/*
 * Gives repositories one helper that runs a parameterized SQL statement and maps every row through
 * a caller's function, and one that reads a value column that may be NULL.
 */
using Bratevik.WebApi.Models;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace Bratevik.WebApi.DAL.Repositories
{
    /// <summary>
    /// Reads the management database named by the apiService connection string.
    /// A connection is opened for each query, never in the constructor.
    /// </summary>
    public abstract class ManagementRepository
    {
        /// <summary>
        /// All rows are mapped while the reader is open, so map must copy values out of the record;
        /// the returned list outlives the connection.
        /// </summary>
        protected List<T> Query<T>(string sql, Func<IDataRecord, T> map, params NpgsqlParameter[] parameters)
        {
            // Read on each call; a missing entry makes the indexer give null, so the
            // ConnectionString access throws.
            var connectionString = ConfigurationManager.ConnectionStrings[Definitions.ConnectionStrings.ApiServiceConnectionString].ConnectionString;
            var rows = new List<T>();
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(map(reader));
                }
            }
            return rows;
        }

        protected static T? NullableColumn<T>(IDataRecord record, string column) where T : struct
        {
            var value = record[column];
            // DBNull becomes null and other values are unboxed, so the column's type must be
            // exactly T, e.g. a boolean column for bool.
            return value == DBNull.Value ? (T?)null : (T)value;
        }
    }
}
