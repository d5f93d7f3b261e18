/*
 * Opens and returns a PostgreSQL connection from the given string or the configured one, after
 * setting Dapper's process-wide command timeout to zero.
 */
using System.Configuration;
using System.Data.Common;
using Dapper;
using Npgsql;

namespace DependDB.Database
{
	public static class DatabaseConnectionHelper
	{
		public static DbConnection GetOpenConnection(string connectionString = null)
		{
			NpgsqlConnection connection = new NpgsqlConnection(connectionString ?? ConfigurationManager.ConnectionStrings["DependDBDataContextConnectionString"].ConnectionString);
			SqlMapper.Settings.CommandTimeout = 0;
			connection.Open();
			return connection;
		}
	}
}
