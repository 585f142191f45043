/*
 * Checks the registry settings store under the current user. Values written with AppSettings.write
 * read back, and a missing value or section yields the caller's default. DeleteSection empties a
 * key but keeps it. UseSessionPassword follows two values in the "Settings" section. Each test
 * cleans up in finally, so a failed assertion leaves no keys behind.
 */
using Microsoft.Win32;
using melleVan.Core;
using Xunit;

namespace ngadminX.Tests
{
    public class AppSettingsTests
    {
        /// <summary>
        /// The first two tests write only below this subkey, so one tree delete removes everything
        /// they created.
        /// </summary>
        private const string Section = "ngadminX.Tests";

        [Fact]
        public void WrittenValuesReadBackAndMissingOnesGiveTheDefault()
        {
            try
            {
                AppSettings.write(Section, "Text", "value");
                AppSettings.write(Section, "Number", 42);

                Assert.Equal("value", AppSettings.read(Section, "Text", ""));
                Assert.Equal(42, AppSettings.read(Section, "Number", 0));
                Assert.Equal("fallback", AppSettings.read(Section, "Missing", "fallback"));
                // A section that was never written also gives the default, not only a missing name
                // inside an existing section.
                Assert.Equal(7, AppSettings.read("NoSuchSection", "Number", 7));
            }
            finally
            {
                // Passing false means no exception is thrown when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Barracuda\ngadmin\" + Section, false);
            }
        }

        [Fact]
        public void DeleteSectionEmptiesTheSectionButKeepsIt()
        {
            try
            {
                // The nested key gives DeleteSection both a subkey and a value to clear.
                AppSettings.write(Section + "\\Sub", "Inner", "x");
                AppSettings.write(Section, "Outer", "y");

                AppSettings.DeleteSection(Section);

                Assert.True(AppSettings.SectionExisting(Section));
                Assert.False(AppSettings.SectionExisting(Section + "\\Sub"));
                Assert.Equal("", AppSettings.read(Section, "Outer", ""));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Barracuda\ngadmin\" + Section, false);
            }
        }

        [Fact]
        public void SessionPasswordIsUsedUnlessSwitchedOffWithoutOneTimePasswords()
        {
            try
            {
                // Expects neither value to be set beforehand: with none present the answer is
                // true.
                Assert.True(AppSettings.UseSessionPassword());

                AppSettings.write("Settings", "sessionpwd", 0);
                Assert.False(AppSettings.UseSessionPassword());

                // With "OTPusage" set to 1, the result is true again even though "sessionpwd" is
                // still 0.
                AppSettings.write("Settings", "OTPusage", 1);
                Assert.True(AppSettings.UseSessionPassword());
            }
            finally
            {
                // Only the two values are removed; the rest of the "Settings" section is left as
                // it was.
                AppSettings.delete("Settings", "sessionpwd");
                AppSettings.delete("Settings", "OTPusage");
            }
        }
    }
}
