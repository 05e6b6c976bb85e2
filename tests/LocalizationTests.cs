/*
 * Checks that LocalizationManager picks its text file from CurrentUICulture, keeps what it loaded
 * until debug mode is switched on, and round-trips its encrypted format. Each test starts from a
 * fresh singleton and en-US, and Dispose puts the culture and the debug flag back, because both
 * are process-wide.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Belravio;
using Xunit;

public class LocalizationTests : GameTest
{
    readonly CultureInfo culture = CultureInfo.CurrentUICulture;

    public LocalizationTests()
    {
        NewInstance();
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
    }

    public override void Dispose()
    {
        CultureInfo.CurrentUICulture = culture;
        NativePlugin.localizeDbg = 0;
        base.Dispose();
    }

    // The singleton is made once per process: drop it so the next use sets it up again.
    static void NewInstance()
    {
        // Clears the private static _instance field by reflection, so the next Instance access
        // builds a manager that reads the culture again.
        typeof(Singleton<LocalizationManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, null);
    }

    static string Review => LocalizationManager.Instance.GetText("review_dialog_button_close");

    [Fact]
    public void TextComesFromTheSystemLanguageFile()
    {
        Assert.Equal("Not now", Review);

        NewInstance();
        CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
        Assert.Equal("あとで", Review);
    }

    [Fact]
    public void UnknownKeyThrowsAndDebugModeReloadsOnEveryLookup()
    {
        Assert.Throws<KeyNotFoundException>(() => LocalizationManager.Instance.GetText("no_such_key"));

        Assert.Equal("Not now", Review);
        // The instance already loaded English, so a culture change alone leaves the text as it
        // was; with localizeDbg at 1, each GetText reads the file again.
        CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
        Assert.Equal("Not now", Review);

        NativePlugin.localizeDbg = 1;
        Assert.Equal("あとで", Review);
    }

    [Fact]
    public void EncryptedFileDecryptsToTheSameJson()
    {
        // The second string is 16 ASCII characters, so 16 UTF-8 bytes; the first includes
        // multi-byte characters.
        foreach (string json in new[] { "{\"k\":\"あいうえお\"}", "{\"sixteen\":\"ab\"}" }) // one with a whole block
        {
            Assert.Equal(json, LocalizationManager.DecryptLocalizeFile(LocalizationManager.EncryptLocalizeFile(json)));
        }
    }
}
