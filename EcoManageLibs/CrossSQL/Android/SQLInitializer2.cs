using System.Collections.Generic;
using SQLite;

namespace CrossSQL.Android
{
	/// <summary>
	/// SQLActions2 over sqlite-net's SQLiteConnection on the database file.
	/// </summary>
	public class SQLInitializer2 : SQLActions2
	{
		/// <summary>
		/// Null until createDatabaseAction runs, and every other action here uses it, so the
		/// database must be opened first.
		/// </summary>
		SQLiteConnection connection;

		protected override void createDatabaseAction(string path)
		{
			connection = new SQLiteConnection(path);
		}

		protected override void createTableAction<T>()
		{
			// sqlite-net creates the table if it is missing. On an existing table it adds new
			// columns and keeps the rows.
			connection.CreateTable<T>();
		}

		// Empties the table; Initializer.resetDatabases creates the tables again, which keeps those that exist.
		protected override void deleteTableAction<T>()
		{
			connection.DeleteAll<T>();
		}

		protected override List<T> queryAction<T>(string sql, object[] args)
		{
			return connection.Query<T>(sql, args);
		}

		protected override void insertAction(object row)
		{
			connection.Insert(row);
		}

		protected override void updateAction(object row)
		{
			connection.Update(row);
		}

		protected override void deleteRowAction(object row)
		{
			connection.Delete(row);
		}
	}
}
