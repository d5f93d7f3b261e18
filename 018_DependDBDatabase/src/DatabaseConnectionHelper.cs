using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using Dapper;

namespace DependDB.Database
{
	public static class DatabaseConnectionHelper
	{
		/// <summary>
		/// Falls back to the named config string when none is given; the timeout of 0 makes
		/// commands on this connection wait without limit.
		/// </summary>
		public static DbConnection GetOpenConnection(string connectionString = null)
		{
			SqlConnection connection = new SqlConnection(connectionString ?? ConfigurationManager.ConnectionStrings["DependDBDataContextConnectionString"].ConnectionString);
			SqlMapper.SetCommandTimeout(connection, 0);
			connection.Open();
			return connection;
		}
	}
}
