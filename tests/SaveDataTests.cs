/*
 * Checks how the save on disk is created, read back and upgraded across launches. It also checks
 * that the launch analytics event carries the day count since day0 and is not logged again when
 * Main reloads on the same day.
 */
using System;
using Belravio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SaveDataTests : GameTest
{
    const string Launch = "[Firebase Analytics stand-in] event launch";

    [Fact]
    public void FirstLaunchStoresNewSaveAndLaterLaunchReadsIt()
    {
        Assert.True(Has(Launch + " (day=0)"));
        // A new save records the current version as firstInstallVersion.
        Assert.Equal("1.1.2", Saved().firstInstallVersion);

        CommonData.saveData.numHint = 3;
        CommonData.saveData.stageCleared[2, 5] = true;
        CommonData.Save();
        // Reloading Main reads the save back without logging launch a second time.
        StandIn.LoadScene("Main");

        Assert.Equal(3, CommonData.saveData.numHint);
        Assert.True(CommonData.saveData.stageCleared[2, 5]);
        Assert.Equal(DateTime.Today, CommonData.saveData.day0);
        Assert.Equal(1, Count(Launch));
    }

    [Fact]
    public void OldSaveGetsVersionAndLaunchIsLoggedWhenTheDayAdvances()
    {
        // Saves written before version 1.1.2 have no firstInstallVersion.
        JObject old = JObject.FromObject(new CommonData.SaveData());
        // Builds a default save without firstInstallVersion and with day0 three days back, and
        // writes it under the package key before Main reloads.
        old.Remove("firstInstallVersion");
        old["day0"] = DateTime.Today.AddDays(-3);
        DataSerializer.SetData(ConstantValue.PACKAGE_NAME, old, false);
        DataSerializer.Apply(null);
        StandIn.LoadScene("Main");

        // A missing version reads as 1.0.0, and day becomes 3, the number of days since day0.
        Assert.Equal("1.0.0", CommonData.saveData.firstInstallVersion);
        Assert.Equal(3, CommonData.day);
        Assert.True(Has(Launch + " (day=3)"));

        StandIn.LoadScene("Main");
        Assert.Equal(1, Count(Launch + " (day=3)"));
        // The filled-in version has been written back to disk.
        Assert.Equal("1.0.0", Saved().firstInstallVersion);
    }
}
