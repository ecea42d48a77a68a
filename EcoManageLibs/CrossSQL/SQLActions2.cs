using System.Collections.Generic;

namespace CrossSQL
{
	/// <summary>
	/// The database of the second set of tables. A platform class (CrossSQL.Android.SQLInitializer2) implements the
	/// actions; its constructor registers it, and the static methods run on the registered instance, one call at a time.
	/// </summary>
	public abstract class SQLActions2
	{
		/// <summary>
		/// This is set by the SQLActions2 constructor, apart from SQLActions.current, so each
		/// database keeps its own registered instance.
		/// </summary>
		static SQLActions2 current;

		protected SQLActions2()
		{
			current = this;
		}

		protected abstract void createDatabaseAction(string path);
		protected abstract void createTableAction<T>();
		protected abstract void deleteTableAction<T>();
		protected abstract List<T> queryAction<T>(string sql, object[] args) where T : new();
		protected abstract void insertAction(object row);
		protected abstract void updateAction(object row);
		protected abstract void deleteRowAction(object row);

		public static void createDatabase(string path)
		{
			// This locks SQLActions.sqlLock, so it waits for calls on the first database and
			// blocks them while it runs.
			lock (SQLActions.sqlLock) current.createDatabaseAction(path);
		}

		public static void createTable<T>()
		{
			lock (SQLActions.sqlLock) current.createTableAction<T>();
		}

		public static void deleteTable<T>()
		{
			lock (SQLActions.sqlLock) current.deleteTableAction<T>();
		}

		public static List<T> query<T>(string sql, params object[] args) where T : new()
		{
			lock (SQLActions.sqlLock) return current.queryAction<T>(sql, args);
		}

		public static void insert<T>(T row)
		{
			lock (SQLActions.sqlLock) current.insertAction(row);
		}

		public static void update(object row)
		{
			lock (SQLActions.sqlLock) current.updateAction(row);
		}

		public static void deleteRow(object row)
		{
			lock (SQLActions.sqlLock) current.deleteRowAction(row);
		}
	}
}
