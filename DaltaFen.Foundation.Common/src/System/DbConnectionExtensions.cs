/*
 * Runs one SQL text on an IDbConnection through a new command that is disposed afterwards,
 * returning the affected row count or the first cell cast directly to T.
 */
using System.Data;

namespace System
{
	public static class DbConnectionExtensions
	{
		public static int ExecuteNonQuery(this IDbConnection connection, string text)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = text;

				return command.ExecuteNonQuery();
			}
		}

		public static T ExecuteScalar<T>(this IDbConnection connection, string text)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = text;

				return (T)command.ExecuteScalar();
			}
		}
	}
}
