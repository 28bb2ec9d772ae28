/*
 * Checks the free-trial export counter, the paid length limit, and the expiry test on the licence
 * client's cached .ini and .key files. Each test runs against a fresh application-data folder from
 * the base class.
 */
using System.IO;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Permission.Tests
{
    public class RuleTests : TestAppData
    {
        [Fact]
        public void TrialExportsAreCountedIntoTheFileUntilTheLimit()
        {
            // Starting from an encrypted 0, each export check raises the stored count: the first
            // two calls still allow, and the third stores 3 and returns false, after which a new
            // rule reports no free use.
            File.WriteAllText(PathUtils.UseExportNumFilePath, FTPUtl.DesEncrypt("0"));
            var freeRule = new FreeRuleImpl(null);

            Assert.True(freeRule.LimitFreeNum());
            Assert.True(freeRule.LimitExportFreeNum());
            Assert.True(freeRule.LimitExportFreeNum());
            Assert.False(freeRule.LimitExportFreeNum());
            Assert.Equal("3", FTPUtl.DesDecrypt(File.ReadAllText(PathUtils.UseExportNumFilePath)));
            Assert.False(new FreeRuleImpl(null).LimitFreeNum());
        }

        [Fact]
        public void MissingOrUndecryptableCounterFileMeansNoFreeUse()
        {
            // With no counter file both checks return false and the export check does not create
            // the file; plain text that fails to decrypt also means no free use.
            var freeRule = new FreeRuleImpl(null);
            Assert.False(freeRule.LimitFreeNum());
            Assert.False(freeRule.LimitExportFreeNum());
            Assert.False(File.Exists(PathUtils.UseExportNumFilePath));

            File.WriteAllText(PathUtils.UseExportNumFilePath, "not encrypted");
            Assert.False(new FreeRuleImpl(null).LimitFreeNum());
        }

        [Fact]
        public void ExportLongerThanTwoMinutesIsOverTheLimit()
        {
            var buyRule = new BuyRuleImpl();

            // 3600 frames at 30 fps is 120 seconds, exactly two minutes, and still within the
            // limit; one frame more is over it.
            Assert.False(buyRule.LimitTotalTimeRule(3600, 30));
            Assert.True(buyRule.LimitTotalTimeRule(3601, 30));
        }

        [Theory]
        [InlineData("[General]\nlicenseCode=x\n", "key", true)]
        [InlineData("[General]\nactivationCode=abc\n", "key", false)]
        [InlineData("[General]\n", "", false)]
        public void ActivationExpiresWhenTheKeyFileHasContentAndTheIniHasNoActivationCode(string ini, string key, bool expired)
        {
            // An activation counts as expired only when the .key file has content and the .ini has
            // no activationCode; an activation code or an empty key file means not expired.
            this.WriteActivationFiles(ini, key);

            Assert.Equal(expired, new ProductRegisterCommand(this).CheckingExpired());
        }
    }
}
