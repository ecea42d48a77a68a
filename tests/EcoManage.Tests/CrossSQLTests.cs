/*
 * Gives each test its own database in a fresh temporary file, since xUnit builds one instance per
 * test and Dispose deletes the file. Both SQL initializers are wired to that file inside
 * Initializer.initializeSQL. The test then checks key generation and deletion through SQLActions2.
 */
using System;
using System.IO;
using System.Linq;
using CrossSQL;
using CrossSQL.Android;
using CrossSQL.SQLTables;
using EcoManageLibs;
using Xunit;

namespace EcoManage.Tests
{
    // CrossSQL as MainApplication sets it up: both initializers on one database file, all tables created by Initializer.
    [Collection("App")]
    public class CrossSQLTests : IDisposable
    {
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");

        public CrossSQLTests()
        {
            Initializer.initializeSQL(() =>
            {
                Initializer.sqlActions = new SQLInitializer();
                Initializer.sqlActions2 = new SQLInitializer2();
                // Both createDatabase calls get the same path, so the two action sets share one
                // file.
                SQLActions.createDatabase(path);
                SQLActions2.createDatabase(path);
            });
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void KeysAreGeneratedOnlyWhereTheCodeInsertsWithoutOne()
        {
            // DeviceGroup is inserted without a GroupID, so the positive GroupID read back shows
            // that the key was generated. OutletNameOverride keeps the PKey 7 it was given.
            SQLActions2.insert<DeviceGroup>(new DeviceGroup { GroupName = "Lamps", SESInfoID = 1, RoomID = 2, Type = DeviceGroupType.Outlet });
            SQLActions2.insert(new OutletNameOverride { PKey = 7, Name = "Desk" });

            DeviceGroup group = SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `GroupName` = ? AND `RoomID` = ? AND `SESInfoID` = ?", "Lamps", 2, 1).Single();
            Assert.True(group.GroupID > 0);
            Assert.Equal(DeviceGroupType.Outlet, group.Type);
            Assert.Equal("Desk", SQLActions2.query<OutletNameOverride>("SELECT * FROM `OutletNameOverride` WHERE `PKey` = ?", 7).Single().Name);

            SQLActions2.query<DeviceGroup>("DELETE FROM `DeviceGroup` WHERE `GroupID` = ?", group.GroupID);
            Assert.Empty(SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup`"));
        }
    }
}
