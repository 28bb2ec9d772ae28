/*
 * Drives the registration command against the licence client that InstallStandIn copies into the
 * cache folder. The tests check the boolean results, the messages mapped from the client's result
 * codes, and the files left behind. The base class gives each test a fresh application-data folder
 * and also serves as the logger, so Logged holds only that test's lines.
 */
using System.IO;
using MovieMaker.Common.Utls;
using MovieMaker.Models.OperationFlow;
using Xunit;

namespace MovieMaker.Permission.Tests
{
    /// <summary>
    /// ProductRegisterCommand through the stand-in licence client, run as a process.
    /// </summary>
    public class RegistrationTests : TestAppData
    {
        private const string LICENSE_KEY = "ABCDE-FGHIJ-KLMNO-PQRST-UVW";

        private readonly ProductRegisterCommand _Register;

        public RegistrationTests()
        {
            // The test object is passed as the logger, so library log lines land in Logged.
            this._Register = new ProductRegisterCommand(this);
        }

        [Fact]
        public void OnlineActivationIsRefusedWithTheMappedMessage()
        {
            this.InstallStandIn();
            string error;

            // Dropping the first character leaves 26 characters with "BCDE" as the first group;
            // this is refused with the key-format message and nothing logged.
            Assert.False(this._Register.Activate(LICENSE_KEY.Substring(1), out error));
            Assert.Equal("Invalid license key.Please copy & paste your license key to the edit box.", error);
            Assert.Empty(this.Logged);

            Assert.False(this._Register.Activate(LICENSE_KEY, out error));
            // The well-formed key gets past the format check and is refused with the message
            // carrying Error Code:1.
            Assert.Equal("Invalid license code or activation code. (Error Code:1)", error);
        }

        [Fact]
        public void StatusIsFreeAndNotRegistered()
        {
            this.InstallStandIn();
            RegisterResponseEntity entity;
            int result;

            // Without activation info the status reads Free, the product name is set, and the
            // edition is cached in pasCheck_mt_edition, where a second new command also finds
            // Free.
            Assert.False(this._Register.IsRegister(out entity));
            Assert.Equal("Free", entity.VersionInfo);
            Assert.Equal("SolreVio MovieMaker", entity.ProductName);
            Assert.Equal("Free", File.ReadAllText(Path.Combine(PathUtils.PasCheckCachePath, "pasCheck_mt_edition")));
            Assert.Equal("Free", new ProductRegisterCommand(this).Get_mt_edition());
            // CheckRegister hands back the client's raw result code and leaves a pasCheckDate file
            // in the cache folder.
            Assert.False(this._Register.CheckRegister(out result));
            Assert.Equal((int)ERROR_CODE_ENUM.ERROR_FAILED_TO_GET_LICENSE_KEY_INFO, result);
            Assert.True(File.Exists(Path.Combine(PathUtils.PasCheckCachePath, "pasCheckDate")));
        }

        [Fact]
        public void StartUpCheckPassesWithoutActivationAndFailsWhenItExpired()
        {
            this.InstallStandIn();
            string error;

            // With no activation files, the start-up check passes with an empty message; once an
            // .ini without activationCode and a non-empty .key exist, it fails with the expiry
            // message.
            Assert.True(this._Register.CheckingOnline(out error));
            Assert.Equal(string.Empty, error);

            this.WriteActivationFiles("[General]\n", "key");
            Assert.False(this._Register.CheckingOnline(out error));
            Assert.Equal("Your license has expired or been disabled. Please contact customer support.", error);
        }

        [Fact]
        public void OfflineActivationGivesARequestCodeAndRefusesTheActivationCode()
        {
            this.InstallStandIn();
            string error;

            // The request code is non-empty and depends on the licence key: changing only the
            // first letter from A to Z gives a different code.
            string requestCode = this._Register.GetEncryptedLicenseInformation(LICENSE_KEY);
            Assert.NotEqual(string.Empty, requestCode);
            Assert.NotEqual(requestCode, this._Register.GetEncryptedLicenseInformation("ZBCDE-FGHIJ-KLMNO-PQRST-UVW"));

            Assert.False(this._Register.ActiveOffline(LICENSE_KEY, "12345", out error));
            Assert.Equal("Invalid license code or activation code. (Error Code:5)", error);
        }

        [Fact]
        public void WithoutTheLicenceClientActivationIsRefused()
        {
            string error;

            // No client is installed in this test, so activation fails with code -2 and the
            // library logs that the executable is missing, in lower case.
            Assert.False(this._Register.Activate(LICENSE_KEY, out error));
            Assert.Equal("Invalid license code or activation code. (Error Code:-2)", error);
            Assert.Contains("Info moviemaker.pascheck.exe not exist.", this.Logged);
        }
    }
}
