using FenvaBex.Core;
using FenvaBex.GUI;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class MainFrmTests
{
    [Fact]
    public void Start_ScansAnEmptyLibrary_SwitchesPages_AndClosingSavesSettings()
    {
        string steam = TestEnvironment.NewFolder("steam-start");
        string game = Path.Combine(steam, "steamapps", "common", "Orbit");
        Directory.CreateDirectory(Path.Combine(game, "Orbit_Data"));
        File.WriteAllText(Path.Combine(game, "Orbit.exe"), "exe");
        File.WriteAllText(Path.Combine(steam, "steamapps", "appmanifest_7.acf"), "\"AppState\"\n{\n \"name\" \"Orbit\"\n \"installdir\" \"Orbit\"\n}");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valve\Steam"))
            key.SetValue("InstallPath", steam);

        MainWindow.Run(s => s.Games.Clear(), frm =>
        {
            Assert.Contains(AppSettings.Current.Games, g => g.Name == "Orbit");
            Assert.True(Ui.Field<Panel>(frm, "pnlDashboard").Visible);

            Ui.Click(Ui.Field<ROSidebarItem>(frm, "navNetwork"));
            Assert.True(Ui.Field<Panel>(frm, "pnlNetwork").Visible);
            Assert.False(Ui.Field<Panel>(frm, "pnlDashboard").Visible);

            Ui.Field<ROToggle>(frm, "startAsAdminToggle").Checked = true;
            var container = Ui.Field<ROThemeContainer>(frm, "roThemeContainer1");
            var close = container.CloseButtonRect;
            Ui.Click(container, new Point(close.X + close.Width / 2, close.Y + close.Height / 2));
            Assert.False(frm.Visible);
        });

        AppSettings.Load();
        Assert.True(AppSettings.Current.StartAsAdmin);
        Assert.Null(Optimizer.ActiveDetectedGame);
    }
}
