/*
 * Tests of the client's licence check when there is no key1 licence file. The first test runs
 * MAccessAssist on a fresh temporary folder and reads back the key0 file it writes. The second
 * runs AccessOperator in the application's base directory with the shared IsTestAccess setting
 * switched on, then restores the setting and deletes the key0 it caused.
 */
using System;
using System.IO;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Main;
using PERegister.Model;
using Xunit;

namespace BELLETO.Tests
{
    public class AccessTests
    {
        [Fact]
        public void WithoutAKey1TheClientWritesAKey0AndIsNotGranted()
        {
            // A new GUID-named folder, so no key file from another run can be found there.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            var access = MAccessAssist.VerifyAccess(dir, "BELLETO");

            Assert.NotNull(access);
            Assert.False(access.IsAccess);
            var key0 = Path.Combine(dir, "BELLETO" + MAccess.Key0Extensions);
            Assert.True(File.Exists(key0));
            Assert.False(File.Exists(Path.Combine(dir, "BELLETO" + MAccess.Key1Extensions)));
            // The key0 is read back with SerializeCom's binary deserializer; the stored MAccess
            // must refuse access and carry the same MAC address as the returned one.
            var stored = (MAccess)SerializeCom.BinaryDeSerialize(key0);
            Assert.False(stored.IsAccess);
            Assert.Equal(access.MacAddress, stored.MacAddress);
        }

        // At start (App.AppStartup) without a licence: the client writes its
        // BELLETO.key0 beside it, names it for the registration dialog, and refuses.
        [Fact]
        public void WithTestAccessOnAndNoKeyFileTheClientWritesAndNamesAKey0AndRefuses()
        {
            var config = BELLETO.Model.Common.GlobalManager.ConfigM;
            var before = config["IsTestAccess"];
            config["IsTestAccess"] = "True";
            var key0 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BELLETO" + MAccess.Key0Extensions);
            try
            {
                // Precondition: a key1 in the base directory would count as a licence and the
                // client would not refuse.
                Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BELLETO.key1")));
                var access = new AccessOperator();

                Assert.False(access.InitAccessObj());
                Assert.True(File.Exists(key0));
                Assert.Equal(key0, access.FileName);
            }
            finally
            {
                // A setting that had no value is put back as "True" rather than left empty.
                config["IsTestAccess"] = before ?? "True";
                File.Delete(key0);
            }
        }
    }
}
