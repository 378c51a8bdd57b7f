/*
 * Builds SQL for an entity type by reflection and runs it through SqlMapper on a DbBase's open
 * connection. The table name is the class name and the columns are its public read-write instance
 * properties, each bound to a parameter of the same name. A SqlQuery adds WHERE text and its
 * parameters to select and delete. KeyAttribute marks the row key used by update and whether
 * insert leaves that column out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TorreLor.Dapper.SQL;

namespace TorreLor.Dapper
{
    /// <summary>
    /// Table access by entity class: the table is named like the class, its columns are the class's properties.
    /// </summary>
    public static class DapperEx
    {
        internal static PropertyInfo[] Columns(Type t)
        {
            // Read-only and write-only properties are left out of every generated statement.
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite).ToArray();
        }

        internal static bool IsAuto(PropertyInfo p)
        {
            var k = p.GetCustomAttribute<KeyAttribute>();
            return k != null && k.Auto;
        }

        private static string Q(string name)
        {
            // Double quotes make the name a quoted identifier in SQLite, so a class or property
            // named like a keyword, such as Order, still works.
            return "\"" + name + "\"";
        }

        private static string InsertSql(Type t)
        {
            // For a class Note with [Key(Auto = true)] Id and Title, this gives: insert into
            // "Note" ("Title") values (@Title).
            var cols = Columns(t).Where(p => !IsAuto(p)).Select(p => p.Name).ToList();
            return "insert into " + Q(t.Name) + " (" + string.Join(",", cols.Select(Q)) + ") values (" + string.Join(",", cols.Select(c => "@" + c)) + ")";
        }

        private static string UpdateSql(Type t)
        {
            var cols = Columns(t);
            // First throws InvalidOperationException when no property carries KeyAttribute; every
            // other column is set, e.g. update "Note" set "Title"=@Title where "Id"=@Id.
            var key = cols.First(p => p.GetCustomAttribute<KeyAttribute>() != null);
            return "update " + Q(t.Name) + " set " + string.Join(",", cols.Where(p => p != key).Select(p => Q(p.Name) + "=@" + p.Name)) + " where " + Q(key.Name) + "=@" + key.Name;
        }

        public static List<T> Query<T>(this DbBase db, SqlQuery<T> sql = null)
        {
            // sql.Where is appended directly after the quoted table name, so it needs its own
            // leading space and keyword.
            return db.DbConnecttion.Query<T>("select * from " + Q(typeof(T).Name) + (sql == null ? "" : sql.Where), sql == null ? null : sql.Param).ToList();
        }

        public static bool Insert<T>(this DbBase db, T t, IDbTransaction transaction = null, int? commandTimeout = null)
        {
            // True only when exactly one row was inserted.
            return db.DbConnecttion.Execute(InsertSql(typeof(T)), t, transaction, commandTimeout) == 1;
        }

        public static bool InsertBatch<T>(this DbBase db, IEnumerable<T> list, IDbTransaction transaction = null, int? commandTimeout = null)
        {
            var items = list.ToList();
            // Dapper runs the statement once per item and adds up the affected rows; an empty list
            // gives 0 == 0, which is true.
            return db.DbConnecttion.Execute(InsertSql(typeof(T)), items, transaction, commandTimeout) == items.Count;
        }

        public static bool Update<T>(this DbBase db, T t, IDbTransaction transaction = null, int? commandTimeout = null)
        {
            return db.DbConnecttion.Execute(UpdateSql(typeof(T)), t, transaction, commandTimeout) > 0;
        }

        public static bool UpdateBatch<T>(this DbBase db, IEnumerable<T> list, IDbTransaction transaction = null, int? commandTimeout = null)
        {
            var items = list.ToList();
            // Uses >= so the result is true when the summed row count reaches the item count; an
            // empty list is true.
            return db.DbConnecttion.Execute(UpdateSql(typeof(T)), items, transaction, commandTimeout) >= items.Count;
        }

        public static bool Delete<T>(this DbBase db, SqlQuery<T> sql = null, IDbTransaction transaction = null)
        {
            // With sql null, every row of the table is deleted; the result is false when no row
            // was deleted.
            return db.DbConnecttion.Execute("delete from " + Q(typeof(T).Name) + (sql == null ? "" : sql.Where), sql == null ? null : sql.Param, transaction) > 0;
        }
    }
}
