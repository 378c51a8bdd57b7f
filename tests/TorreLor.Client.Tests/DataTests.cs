/*
 * Checks the client's local data layer against throwaway database files: login records and the
 * full-cache flag, project-member insert and delete, the user cache, file-permission lookup, and
 * recovery of the shared database from its backup. Each test makes a fresh personal database with
 * NewPersonalDb. Tests that go through the running program first put it where that code reads it,
 * in TestClient.Main or in Cache. What TestClient.OwnDbs hands out is disposed after each test,
 * because xUnit builds a new instance of the class for every test and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TorreLor.Client.Common;
using TorreLor.Client.Module.login;
using TorreLor.Client.Module.project;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class DataTests : IDisposable
    {
        // Each test puts its own databases into the running program; they are given back after it.
        private readonly IDisposable programDbs = TestClient.OwnDbs();
        /// <summary>
        /// xUnit calls this after every test; it gives the program back the databases the test
        /// replaced.
        /// </summary>
        public void Dispose() { programDbs.Dispose(); }

        /// <summary>
        /// A random file name under the temp folder gives each call its own file, and
        /// InitPersonalDataTable creates the personal tables before anything is read or written.
        /// </summary>
        internal static DbBase NewPersonalDb()
        {
            var db = new DbBase("Data Source=" + Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db"));
            DataOperation.InitPersonalDataTable(db);
            return db;
        }

        [Fact]
        public void SaveLoginRecordWritesTheFirstLoginAndAsksForTheFullCache()
        {
            var db = NewPersonalDb();
            // saveLoginRecord works on the main form's personal database, so the test's file must
            // be installed there first.
            TestClient.Main.PersonalDB = db;
            // FULL_CACHE is static and another test may have left it true; without this reset the
            // final assertion could pass without saveLoginRecord setting it.
            ConstOperation.FULL_CACHE = false;

            LoginRecord.saveLoginRecord("u1001");

            var rows = db.Query<Login_record>();
            Assert.Single(rows);
            Assert.Equal("u1001", rows[0].user_id);
            Assert.True(ConstOperation.FULL_CACHE);
        }

        [Fact]
        public void ProjectMemberInsertRefusesADuplicateAndDeleteRemovesTheRow()
        {
            var db = NewPersonalDb();
            var mb = new Project_Member { pi_id = "pi", proj_id = "p1", user_id = "u1", role_id = "r" };

            // Inserting the same member a second time reports false, and deleting reports true
            // once, then false when no row is left.
            Assert.True(ProjectMemberDAL.Insert(mb, db));
            Assert.False(ProjectMemberDAL.Insert(mb, db));
            Assert.True(ProjectMemberDAL.Delete(mb, db));
            Assert.False(ProjectMemberDAL.Delete(mb, db));
            Assert.Empty(db.Query<Project_Member>());
        }

        [Fact]
        public void CacheUsersToLocalReplacesTheRows()
        {
            var db = NewPersonalDb();
            InitDataBase.CacheUsersToLocal(db, new List<User_info> { new User_info { User_id = "a" }, new User_info { User_id = "b" } });
            // The second call replaces the cached users rather than appending, so only "c"
            // remains.
            InitDataBase.CacheUsersToLocal(db, new List<User_info> { new User_info { User_id = "c" } });

            Assert.Equal(new[] { "c" }, db.Query<User_info>().Select(u => u.User_id).ToArray());
        }

        [Fact]
        public void SaveLoginRecordAsksForTheFullCacheOnlyAfterMoreThanSevenDays()
        {
            var db = NewPersonalDb();
            TestClient.Main.PersonalDB = db;
            // A record exactly seven days old: saving again must update the date to today but not
            // ask for the full cache; the eight-day case below must ask for it.
            db.Insert(new Login_record { user_id = "u1001", login_time = DateTime.Now.AddDays(-7).ToShortDateString() });
            ConstOperation.FULL_CACHE = false;

            LoginRecord.saveLoginRecord("u1001");
            Assert.False(ConstOperation.FULL_CACHE);
            Assert.Equal(DateTime.Now.ToShortDateString(), db.Query<Login_record>().Single().login_time);

            // With the stored date set eight days back, more than seven days have passed, so the
            // next save sets FULL_CACHE.
            db.Update(new Login_record { user_id = "u1001", login_time = DateTime.Now.AddDays(-8).ToShortDateString() });
            LoginRecord.saveLoginRecord("u1001");
            Assert.True(ConstOperation.FULL_CACHE);
        }

        [Fact]
        public void GetFilePermsReadsTheFileRowElseTheNearestCachedParentOfThatGroup()
        {
            // getFilePerms reads from Cache.PersonalOtherDB, so the test's file is installed
            // there.
            var db = Cache.PersonalOtherDB = NewPersonalDb();
            db.Insert(new File_perms { Pi_id = "pi", File_id = "top", Perms_type = "top" });
            db.Insert(new File_perms { Pi_id = "pi", File_id = "mid", Perms_type = "mid" });
            db.Insert(new File_perms { Pi_id = "other", File_id = "f", Perms_type = "other" });

            // "f" has no row in group "pi", so the lookup walks the parent list "top,mid,low":
            // "low" has no row and "mid" is the nearest that does. The "other" row for "f" belongs
            // to another group and is not used.
            Assert.Equal("mid", Cache.getFilePerms("pi", "f", "u1", "top,mid,low").Perms_type);
            Assert.Equal("other", Cache.getFilePerms("other", "f", "u1", "top").Perms_type);
        }

        [Fact]
        public void InitDataBaseRestoresABrokenSharedDatabaseFromTheBackup()
        {
            var main = TestClient.Main;
            // InitDataBase is private to FrmMain, so reflection is used to call it.
            var init = typeof(FrmMain).GetMethod("InitDataBase", BindingFlags.NonPublic | BindingFlags.Instance);
            var file = Path.Combine(System.Windows.Forms.Application.StartupPath, "DmsDataBase.db");
            // Deleting both the database and its .bak makes the first call start from nothing.
            File.Delete(file);
            File.Delete(file + ".bak");
            init.Invoke(main, null);
            main.CommonDB.Insert(new Sys_config { key = "k", value = "v" });
            // The final assertion relies on this call, made on a healthy file, leaving a backup
            // that holds the inserted row.
            init.Invoke(main, null);
            // Releases the file so that it can be overwritten next.
            main.CommonDB.Dispose();
            // 4096 'x' characters are not a valid database, so the next call must detect this and
            // restore from the .bak file.
            File.WriteAllText(file, new string('x', 4096));

            init.Invoke(main, null);
            Assert.Equal("v", main.CommonDB.Query<Sys_config>().Single().value);
        }
    }
}
