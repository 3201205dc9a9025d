using System.Net;
using System.Net.Sockets;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;
using FenvaBex.Models;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class MainFrmSystemTests
{
    /// <summary>Answers a MessageBox with OK and keeps its text.</summary>
    internal static Action<Form> Ok(List<string> said) => f =>
    {
        said.Add(Ui.Field<string>(f, "msgbox_text"));
        Ui.Press("OK")(f);
    };

    internal static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void Page(MainFrm frm, string nav) => Ui.Click(Ui.Field<ROSidebarItem>(frm, nav));

    private static object? Hkcu(string key, string name)
    {
        using var k = Registry.CurrentUser.OpenSubKey(key);
        return k?.GetValue(name);
    }

    [Fact]
    public void SystemAndAutoFlushPages_SaveApplyEditTheThrottleList_AndFlush()
    {
        using (var gameBar = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\GameBar"))
            gameBar.SetValue("AutoGameModeEnabled", 1);
        var said = new List<string>();

        MainWindow.Run(s => (s.DisableFSO, s.GameModeAndDisableDvr, s.AutoFlushEnabled) = (false, false, false), frm =>
        {
            frm.disabledFSO.Checked = true;
            frm.autoFlushChk.Checked = true;
            Ui.Field<ROComboBox>(frm, "autoFlushMinHour").Text = "Hours";
            Page(frm, "navTools");
            Ui.Field<ROModernButton>(frm, "btnEditThrottleList").PerformClick();
            Page(frm, "navAutoFlush");
            Ui.Field<ROModernButton>(frm, "btnSaveFlush").PerformClick();
            Ui.Field<ROModernButton>(frm, "btnFlushNow").PerformClick();
        }, dlg =>
        {
            Ui.Field<ROTextBox>(dlg, "txtNewApp").Text = "notepad.exe";
            Ui.Field<Button>(dlg, "btnAdd").PerformClick();
            Ui.Field<Button>(dlg, "btnSave").PerformClick();
        }, Ok(said), Ok(said));

        AppSettings.Load();
        var s = AppSettings.Current;
        Assert.Equal((true, true, "Hours"), (s.DisableFSO, s.AutoFlushEnabled, s.AutoFlushUnit));
        Assert.Contains("notepad", s.ThrottledApps);
        Assert.Equal(2, Hkcu(@"System\GameConfigStore", "GameDVR_FSEBehaviorMode"));
        // Game Mode was left off: saving does not write it.
        Assert.Equal(1, Hkcu(@"Software\Microsoft\GameBar", "AutoGameModeEnabled"));
        Assert.Equal(new[] { "System and Auto-Flush settings saved and applied.", "Standby memory list flushed." }, said);
        s.AutoFlushEnabled = false;
        Optimizer.InitializeAutoFlushTimer();
    }

    [Fact]
    public void NetworkPage_AppliesTheTogglesAndTheActiveGamesQos_AndFlushesDns()
    {
        var game = new GameProfile { Name = "Net", ExecutableName = "Net.exe" };
        var said = new List<string>();

        MainWindow.Run(s => (s.Games, s.ActiveGameId, s.DisableDeliveryOptimization) = (new() { game }, game.Id, false), frm =>
        {
            Page(frm, "navNetwork");
            frm.qosDscpToggle.Checked = true;
            frm.deliveryOptToggle.Checked = true;
            Ui.Field<ROModernButton>(frm, "btnApplyNetworkOptimzations").PerformClick();
            Ui.Field<ROModernButton>(frm, "btnFlushDns").PerformClick();
        }, Ok(said), Ok(said));

        AppSettings.Load();
        Assert.True(AppSettings.Current.DisableDeliveryOptimization);
        Assert.True(AppSettings.Current.Games.Single().QosDscpEnabled);
        using (var qos = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\QoS\FenvaBex Net.exe")!)
            Assert.Equal("46", qos.GetValue("DSCP Value"));
        using (var delivery = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\DeliveryOptimization")!)
            Assert.Equal(0, delivery.GetValue("DODownloadMode"));
        Assert.Contains("QoS DSCP 46 for Net: on", said[0]);
        Assert.Equal("DNS resolver cache flushed.", said[1]);
    }

    [Fact]
    public void PingTest_NeedsAServer_FillsThePills_SavesTheServer_AndStops()
    {
        var said = new List<string>();
        string closed = "127.0.0.1:" + ClosedPort();

        MainWindow.Run(s => s.LastPingServer = "", frm =>
        {
            Page(frm, "navNetwork");
            var run = Ui.Field<ROModernButton>(frm, "btnRunPingTest");
            var (avg, loss) = (Ui.Field<ROStatPill>(frm, "lblPingAvg"), Ui.Field<ROStatPill>(frm, "lblPacketLoss"));
            run.PerformClick();

            Ui.Field<ROTextBox>(frm, "txtServerIp").Text = "127.0.0.1";
            Ui.Field<RONumericUpDown>(frm, "pingCountNumeric").Value = 5;
            run.PerformClick();
            Assert.True(MainWindow.WaitFor(() => avg.Text.Contains("1/5 ICMP")));
            Assert.Equal("Stop", run.Text);
            Assert.True(MainWindow.WaitFor(() => run.Text == "Run Test"));
            Assert.Equal(("0% (0/5)", "127.0.0.1"), (loss.Text, AppSettings.Current.LastPingServer));

            Ui.Field<ROTextBox>(frm, "txtServerIp").Text = closed;
            Ui.Field<RONumericUpDown>(frm, "pingCountNumeric").Value = 50;
            run.PerformClick();
            Assert.True(MainWindow.WaitFor(() => avg.Text.Contains("TCP")));
            run.PerformClick();
            Assert.True(MainWindow.WaitFor(() => avg.Text.EndsWith("(stopped)")));
            Assert.Equal("Run Test", run.Text);
        }, Ok(said));

        Assert.Equal(new[] { "Enter a server IP, IP:port or hostname to test." }, said);
    }

    [Fact]
    public void AboutPage_OpensNameWhatTheyOpen_AndTheTogglesSurviveARestart()
    {
        ExceptionHandler.LogMessage("[Test] about page");
        var said = new List<string>();

        MainWindow.Run(s => (s.StartAsAdmin, s.CheckForUpdates) = (false, true), frm =>
        {
            Page(frm, "navAbout");
            foreach (string button in new[] { "btnOpenLog", "btnOpenLogDir", "btnOpenSettingsDir" })
                Ui.Field<ROModernButton>(frm, button).PerformClick();
            Ui.Click(Ui.Field<AboutLinkTile>(frm, "linkGitHub"));
            var website = Ui.Field<LinkLabel>(frm, "_lnkWebsite");
            Ui.Click(website, new Point(10, website.Height / 2));
            Ui.Field<ToolStripMenuItem>(frm, "supportToolStripMenuItem").PerformClick();

            Ui.Field<ROToggle>(frm, "startAsAdminToggle").Checked = true;
            Ui.Field<ROToggle>(frm, "updateToggle").Checked = false;
        }, Enumerable.Repeat(Ok(said), 6).ToArray());

        string[] opened = { ExceptionHandler.LogFilePath, ExceptionHandler.LogDirectory, AppSettings.DataDirectory,
            "https://github.com/sampledev/", "https://studio-site.example/", "https://product-site.example/invite" };
        Assert.All(opened.Zip(said, (path, text) => (path, text)), p => Assert.StartsWith("Could not open " + p.path, p.text));

        MainWindow.Run(null, frm =>
        {
            Assert.True(Ui.Field<ROToggle>(frm, "startAsAdminToggle").Checked);
            Assert.False(Ui.Field<ROToggle>(frm, "updateToggle").Checked);
        });
    }
}
