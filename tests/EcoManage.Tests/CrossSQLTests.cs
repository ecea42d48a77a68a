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
                SQLActions.createDatabase(path);
                SQLActions2.createDatabase(path);
            });
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void RowsAreInsertedQueriedUpdatedAndDeleted()
        {
            SQLActions.insert(new KeyRoomDeviceData { SESInfoID = 1, RoomID = 2, DeviceID = 3, Room = "Den" });
            SQLActions.insert(new KeyRoomDeviceData { SESInfoID = 1, RoomID = 5, DeviceID = 4, Room = "Hall" });

            KeyRoomDeviceData den = SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData WHERE SESInfoID = ? AND RoomID = ?", 1, 2).Single();
            Assert.Equal("Den", den.Room);
            den.UserSetPoint = 72;
            SQLActions.update(den);
            Assert.Equal(72, SQLActions.query<KeyRoomDeviceData>("SELECT * FROM `KeyRoomDeviceData` WHERE `PKey` = ?", new object[] { den.PKey }).Single().UserSetPoint);

            SQLActions.deleteRow(den);
            Assert.Equal(new[] { "Hall" }, SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData").Select(d => d.Room));
            SQLActions.deleteTable<KeyRoomDeviceData>();
            Assert.Empty(SQLActions.query<KeyRoomDeviceData>("SELECT * FROM KeyRoomDeviceData"));
        }

        [Fact]
        public void KeysAreGeneratedOnlyWhereTheCodeInsertsWithoutOne()
        {
            SQLActions2.insert<DeviceGroup>(new DeviceGroup { GroupName = "Lamps", SESInfoID = 1, RoomID = 2, Type = DeviceGroupType.Outlet });
            SQLActions2.insert(new OutletNameOverride { PKey = 7, Name = "Desk" });

            DeviceGroup group = SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup` WHERE `GroupName` = ? AND `RoomID` = ? AND `SESInfoID` = ?", "Lamps", 2, 1).Single();
            Assert.True(group.GroupID > 0);
            Assert.Equal(DeviceGroupType.Outlet, group.Type);
            Assert.Equal("Desk", SQLActions2.query<OutletNameOverride>("SELECT * FROM `OutletNameOverride` WHERE `PKey` = ?", 7).Single().Name);

            SQLActions2.query<DeviceGroup>("DELETE FROM `DeviceGroup` WHERE `GroupID` = ?", group.GroupID);
            Assert.Empty(SQLActions2.query<DeviceGroup>("SELECT * FROM `DeviceGroup`"));
        }

        [Fact]
        public void ResetEmptiesTheTablesWhichStayUsable()
        {
            SQLActions.insert(new KeyRoomPropertyData { SESInfoID = 1, RoomID = 2, RoomName = "Den" });
            SQLActions2.deleteTable<KeyChainBackup>();
            SQLActions2.insert<KeyChainBackup>(new KeyChainBackup { ValueKey = "Home@Arriving home", Value = "Home@Arriving home" });

            Initializer.resetDatabases();

            Assert.Empty(SQLActions.query<KeyRoomPropertyData>("SELECT * FROM KeyRoomPropertyData"));
            Assert.Empty(SQLActions2.query<KeyChainBackup>("SELECT * FROM KeyChainBackup"));
            SQLActions2.insert(new KeyHashStore { KeyHash = "abc" });
            Assert.Equal("abc", SQLActions2.query<KeyHashStore>("SELECT * FROM KeyHashStore").Single().KeyHash);
        }
    }
}
