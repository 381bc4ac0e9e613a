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
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            var access = MAccessAssist.VerifyAccess(dir, "BELLETO");

            Assert.NotNull(access);
            Assert.False(access.IsAccess);
            var key0 = Path.Combine(dir, "BELLETO" + MAccess.Key0Extensions);
            Assert.True(File.Exists(key0));
            Assert.False(File.Exists(Path.Combine(dir, "BELLETO" + MAccess.Key1Extensions)));
            var stored = (MAccess)SerializeCom.BinaryDeSerialize(key0);
            Assert.False(stored.IsAccess);
            Assert.Equal(access.MacAddress, stored.MacAddress);
        }

        [Fact]
        public void WithTestAccessOnAndNoKeyFileTheClientRefuses()
        {
            var config = BELLETO.Model.Common.GlobalManager.ConfigM;
            var before = config["IsTestAccess"];
            config["IsTestAccess"] = "True";
            try
            {
                Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BELLETO.key1")));

                Assert.False(new AccessOperator().InitAccessObj());
            }
            finally
            {
                config["IsTestAccess"] = before ?? "True";
            }
        }
    }
}
