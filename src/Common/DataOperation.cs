/*
 * Sets up the local SQLite databases: the connection string of the shared database file in the
 * application folder, and the tables of the shared and per-user databases, derived from entity
 * types. InitCommonDataTable and InitPersonalDataTable pass their type lists to CreateTables,
 * which creates missing tables and adds missing columns from the properties DapperEx.Columns
 * reports. DataBaseIsOK runs SQLite's quick_check so a caller can tell whether the file is usable.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TorreLor.Dapper;
using TorreLor.Model;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// The shared database beside the executable and the tables of both local databases, built from the entity classes.
    /// </summary>
    public class DataOperation
    {
        /// <summary>
        /// Tables of the shared database; each type's name becomes its table name.
        /// </summary>
        private static readonly Type[] CommonTables = { typeof(Sys_config), typeof(Sync_config_proj) };

        /// <summary>
        /// Tables of the per-user database.
        /// </summary>
        private static readonly Type[] PersonalTables =
        {
            typeof(User_info), typeof(ExProjItemInfo), typeof(Project_info), typeof(Discard_Project), typeof(Role_info),
            typeof(File_perms), typeof(StaffInfo), typeof(Sys_template), typeof(Project_Member), typeof(Skills_Prompt),
            typeof(Help_Problem), typeof(File_info), typeof(Msg_cache), typeof(Msg_info), typeof(ProjInviteMsgInfo),
            typeof(File_ver_temp), typeof(File_upload), typeof(Ad_tip), typeof(Login_record), typeof(User_disturb),
            typeof(Search_Record), typeof(Search_Tab), typeof(Recent_Enter_Proj), typeof(Pers_Statis_Like), typeof(Sync_file_project)
        };

        public static string ConnectionString
        {
            get { return "Data Source=" + Path.Combine(Application.StartupPath, "DmsDataBase.db"); }
        }

        public static bool DataBaseIsOK(DbBase commonDB)
        {
            try
            {
                // quick_check returns the single row "ok" when it finds no problem; any other
                // first row, no row at all, or an exception counts as not OK.
                return "ok".Equals(commonDB.DbConnecttion.Query<string>("PRAGMA quick_check").FirstOrDefault());
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void InitCommonDataTable(DbBase commonDB)
        {
            CreateTables(commonDB, CommonTables);
        }

        public static void InitPersonalDataTable(DbBase personalDB)
        {
            CreateTables(personalDB, PersonalTables);
        }

        // Creates each missing table and adds the columns an older file lacks, so the columns always match the properties.
        private static void CreateTables(DbBase db, Type[] tables)
        {
            foreach (Type t in tables)
            {
                var cols = DapperEx.Columns(t);
                db.DbConnecttion.Execute("create table if not exists \"" + t.Name + "\" (" + string.Join(",", cols.Select(ColumnDef)) + ")");
                var have = db.DbConnecttion.Query<string>("select name from pragma_table_info(@t)", new { t = t.Name }).ToList();
                // Names are compared case-insensitively, as SQLite treats them, so a property
                // differing only in case is not added again. The key clause is stripped from added
                // columns because SQLite's ALTER TABLE ADD COLUMN cannot add a primary key.
                foreach (var p in cols.Where(p => !have.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
                    db.DbConnecttion.Execute("alter table \"" + t.Name + "\" add column " + ColumnDef(p).Replace(" primary key autoincrement", ""));
            }
        }

        private static string ColumnDef(System.Reflection.PropertyInfo p)
        {
            bool number = p.PropertyType == typeof(int) || p.PropertyType == typeof(long);
            // Only int and long map to integer; every other type, bool and DateTime included, is
            // stored as text. E.g. an int id that DapperEx.IsAuto marks gives "id" integer primary
            // key autoincrement.
            return "\"" + p.Name + "\" " + (number ? "integer" : "text") + (DapperEx.IsAuto(p) ? " primary key autoincrement" : "");
        }
    }
}
