using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Module.login;
using TorreLor.Client.Module.project;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class DataTests
    {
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
            FrmMain.GetInstance().PersonalDB = db;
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
            InitDataBase.CacheUsersToLocal(db, new List<User_info> { new User_info { User_id = "c" } });

            Assert.Equal(new[] { "c" }, db.Query<User_info>().Select(u => u.User_id).ToArray());
        }
    }
}
