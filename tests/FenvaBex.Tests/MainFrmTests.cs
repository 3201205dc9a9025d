using System.Diagnostics;
using FenvaBex.Core;
using FenvaBex.GUI;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class MainFrmTests
{
    private static string ActiveScheme()
    {
        var p = Process.Start(new ProcessStartInfo("powercfg", "/getactivescheme") { UseShellExecute = false, RedirectStandardOutput = true })!;
        return p.StandardOutput.ReadToEnd();
    }

    [Fact]
    public void Start_ScansAnEmptyLibrary_SwitchesPages_MovesAndClosingSavesSettingsAndRestoresTheGameRules()
    {
        string steam = TestEnvironment.NewFolder("steam-start");
        string game = Path.Combine(steam, "steamapps", "common", "Orbit");
        Directory.CreateDirectory(Path.Combine(game, "Orbit_Data"));
        // A copy of sleep stands in for the running game.
        File.Copy("/bin/sleep", Path.Combine(game, "Orbit.exe"));
        File.WriteAllText(Path.Combine(steam, "steamapps", "appmanifest_7.acf"), "\"AppState\"\n{\n \"name\" \"Orbit\"\n \"installdir\" \"Orbit\"\n}");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valve\Steam"))
            key.SetValue("InstallPath", steam);
        string schemeBefore = ActiveScheme();
        using var running = Process.Start(Path.Combine(game, "Orbit.exe"), "30")!;

        try
        {
            MainWindow.Run(s => { s.Games.Clear(); s.AutoPowerPlan = true; }, frm =>
            {
                Assert.Contains(AppSettings.Current.Games, g => g.Name == "Orbit");
                Assert.True(Ui.Field<Panel>(frm, "pnlDashboard").Visible);
                var container = Ui.Field<ROThemeContainer>(frm, "roThemeContainer1");
                Assert.True(MainWindow.WaitFor(() => container.SubHeader.EndsWith("ACTIVE: ORBIT")));
                Assert.Contains("High performance", ActiveScheme());

                var pages = new[] { ("navProfiles", "pnlProfiles"), ("navTools", "pnlTools"), ("navAutoFlush", "pnlAutoFlush"), ("navNetwork", "pnlNetwork"), ("navAbout", "pnlAbout"), ("navDashboard", "pnlDashboard") };
                foreach (var (nav, panel) in pages)
                {
                    Ui.Click(Ui.Field<ROSidebarItem>(frm, nav));
                    Assert.Equal(panel, Assert.Single(pages, p => Ui.Field<Panel>(frm, p.Item2).Visible).Item2);
                }

                var at = frm.Location;
                Ui.Drag(container, new Point(300, 20), new Point(260, 5));
                Assert.Equal(new Point(at.X - 40, at.Y - 15), frm.Location);

                Ui.Field<ROToggle>(frm, "startAsAdminToggle").Checked = true;
                var close = container.CloseButtonRect;
                Ui.Click(container, new Point(close.X + close.Width / 2, close.Y + close.Height / 2));
                Assert.False(frm.Visible);
                Assert.Null(Optimizer.ActiveDetectedGame);
                Assert.Equal(schemeBefore, ActiveScheme());
            });
        }
        finally
        {
            running.Kill();
        }

        AppSettings.Load();
        Assert.True(AppSettings.Current.StartAsAdmin);
    }
}
