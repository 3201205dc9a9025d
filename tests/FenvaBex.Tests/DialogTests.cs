/*
 * UI tests for the app's dialogs and custom controls. Each test builds a dialog or control, drives
 * its named child controls inside a callback passed with the form, and then asserts on the
 * returned dialog result and the dialog's result properties. Some assertions run inside the
 * callback, while the form is still showing.
 */
using System.Diagnostics;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Models;

namespace FenvaBex.Tests;

public class DialogTests
{
    [Fact]
    public void InstalledPackPicker_ReturnsThePickedPack() => Ui.Run(() =>
    {
        var rust = new GameProfilePack { GameName = "Rust", PackId = "rust", MatchExecutable = "RustClient.exe" };
        using var dlg = new InstalledPackPickerDlg(new[] { rust, new GameProfilePack { GameName = "Apex", PackId = "apex" } });

        var result = Ui.Show(dlg, () =>
        {
            // Index 1 is expected to give Rust even though Rust was passed first, so the list must
            // place Apex ahead of Rust, as it would when sorted by name.
            Ui.Field<ListBox>(dlg, "lstPacks").SelectedIndex = 1;
            Ui.Field<Button>(dlg, "btnLoad").PerformClick();
        });

        Assert.Equal(DialogResult.OK, result);
        // Assert.Same requires the very object that was passed in, not an equal copy.
        Assert.Same(rust, dlg.SelectedPack);
    });

    [Fact]
    public void JsonPreview_CopiesTheJson() => Ui.Run(() =>
    {
        using var dlg = new JsonPreviewDlg("rust.json", "{\n  \"PackId\": \"rust\"\n}");

        Ui.Show(dlg, () => Ui.Field<Button>(dlg, "btnCopy").PerformClick());

        // The text is compared exactly, so the JSON must be copied unchanged, newlines included.
        // The button label then changes to confirm the copy.
        Assert.Equal("{\n  \"PackId\": \"rust\"\n}", Clipboard.GetText());
        Assert.Equal("Copied!", Ui.Field<Button>(dlg, "btnCopy").Text);
    });

    [Fact]
    public void KeyPicker_ReturnsOnlyTheCheckedKeys() => Ui.Run(() =>
    {
        using var dlg = new KeyPickerDlg(new Dictionary<string, string> { ["r.VSync"] = "0", ["fps_max"] = "240" }, "Engine.ini", "Balanced");

        var result = Ui.Show(dlg, () =>
        {
            // Checking index 1 and expecting r.VSync means fps_max is listed first, as it would be
            // when keys are sorted by name. Only the checked key comes back.
            Ui.Field<CheckedListBox>(dlg, "clbKeys").SetItemChecked(1, true);
            Ui.Field<Button>(dlg, "btnImport").PerformClick();
        });

        Assert.Equal(DialogResult.OK, result);
        Assert.Equal(new Dictionary<string, string> { ["r.VSync"] = "0" }, dlg.SelectedEntries);
    });

    [Fact]
    public void PerGameOptimizations_ReturnsRulesAndLaunchArguments() => Ui.Run(() =>
    {
        using var dlg = new PerGameOptimizationsDlg(new GameProfile { Name = "Rust", ExecutableName = "RustClient.exe", LaunchArguments = "-high" });
        var pCores = Ui.Field<ROComboBox>(dlg, "cmbPCores");

        var result = Ui.Show(dlg, () =>
        {
            // Index 1 of the P-core box maps to ForceOn, while the untouched throttle override
            // stays UseGlobal.
            pCores.SelectedIndex = 1;
            // The padded text must come back trimmed, as "-high -nolog".
            Ui.Field<ROTextBox>(dlg, "txtLaunchArgs").Text = " -high -nolog ";
            // One click turns game monitoring off, and the P-core box is expected to become
            // disabled along with it.
            Ui.Click(Ui.Field<ROToggle>(dlg, "toggleMonitorGame"));
            Assert.False(pCores.Enabled);
            Ui.Field<Button>(dlg, "btnSave").PerformClick();
        });

        Assert.Equal(DialogResult.OK, result);
        Assert.False(dlg.ResultMonitorGame);
        Assert.Equal(AutoOptimizeOverride.ForceOn, dlg.ResultPCoresOverride);
        Assert.Equal(AutoOptimizeOverride.UseGlobal, dlg.ResultThrottleAppsOverride);
        Assert.Equal("-high -nolog", dlg.ResultLaunchArguments);
    });

    [Fact]
    public void TextPrompt_ReturnsTheTypedText() => Ui.Run(() =>
    {
        using var dlg = new TextPromptDlg("New Preset", "Enter a name:");

        var result = Ui.Show(dlg, () =>
        {
            Ui.Type(Ui.Field<ROTextBox>(dlg, "txtInput"), "Competitive");
            Ui.Field<Button>(dlg, "btnOk").PerformClick();
        });

        Assert.Equal(DialogResult.OK, result);
        Assert.Equal("Competitive", dlg.InputText);
    });

    [Fact]
    public void ThrottleList_AddsRemovesAndResets() => Ui.Run(() =>
    {
        // A copy of sleep under a name the dialog offers for quick-add, as it does a wallpaper app.
        string exe = Path.Combine(TestEnvironment.NewFolder("procs"), "wallpaper32");
        File.Copy("/bin/sleep", exe);
        // The copied sleep runs for 30 seconds, long enough to show up in the dialog's list of
        // running processes. The finally block kills it whatever the outcome.
        using var running = Process.Start(exe, "30");
        try
        {
            using var dlg = new ThrottleListDlg(new[] { "Spotify", "OneDrive.exe" });
            var apps = Ui.Field<ListBox>(dlg, "lstApps");

            var result = Ui.Show(dlg, () =>
            {
                Ui.Field<ROTextBox>(dlg, "txtNewApp").Text = @"C:\Tools\Overlay.exe";
                Ui.Field<Button>(dlg, "btnAdd").PerformClick();
                var runningApps = Ui.Field<ROComboBox>(dlg, "cmbRunning");
                runningApps.SelectedItem = runningApps.Items.Cast<string>().Single(s => s.EndsWith("wallpaper32.exe"));
                Ui.Field<Button>(dlg, "btnAddRunning").PerformClick();
                apps.SelectedItem = "OneDrive.exe";
                Ui.Field<Button>(dlg, "btnRemove").PerformClick();
                // The expected list is sorted and bare: the typed full path becomes "Overlay", the
                // running wallpaper32.exe becomes "wallpaper32", and OneDrive.exe is gone.
                Assert.Equal(new[] { "Overlay", "Spotify", "wallpaper32" }, dlg.UpdatedApps);

                Ui.Field<Button>(dlg, "btnReset").PerformClick();
                // Reset replaces the whole list with the defaults, in case-insensitive sorted
                // order.
                Assert.Equal(AppSettings.DefaultThrottledApps.OrderBy(s => s, StringComparer.OrdinalIgnoreCase), dlg.UpdatedApps);
                Ui.Field<Button>(dlg, "btnSave").PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            // After Save, the list box still holds one row for each default app.
            Assert.Equal(AppSettings.DefaultThrottledApps.Length, apps.Items.Count);
        }
        finally { running.Kill(); }
    });

    [Theory]
    [InlineData("_btnDownload", DialogResult.OK)]
    [InlineData("_btnLater", DialogResult.Cancel)]
    public void Update_ReturnsTheDownloadChoice(string button, DialogResult expected) => Ui.Run(() =>
    {
        using var dlg = new UpdateDlg("1.0.0", "1.1.0", "Fixes\r\nMore fixes");

        // Download maps to OK and Later to Cancel; Updates opens the release page only on OK.
        Assert.Equal(expected, Ui.Show(dlg, () => Ui.Field<Button>(dlg, button).PerformClick()));
    });

    [Fact]
    public void ThemeContainer_CloseButtonClosesTheFormThroughFormClosing() => Ui.Run(() =>
    {
        using var dlg = new TextPromptDlg("Title", "Message");
        var container = Ui.Field<ROThemeContainer>(dlg, "roThemeContainer1");
        bool closing = false;
        // The flag proves the close button goes through normal form closing instead of only hiding
        // the dialog.
        dlg.FormClosing += (_, _) => closing = true;

        Ui.Show(dlg, () =>
        {
            var close = container.CloseButtonRect;
            // Clicks the centre of the close-button rectangle: one at (300, 5) sized 20 by 20 is
            // clicked at (310, 15).
            Ui.Click(container, new Point(close.X + close.Width / 2, close.Y + close.Height / 2));
            Assert.False(dlg.Visible);
        });

        Assert.True(closing);
    });

    [Fact]
    public void SidebarItem_ClickShowsItsPanelAndHidesTheOthers() => Ui.Run(() =>
    {
        using var form = new Form();
        var panels = new[] { new Panel(), new Panel() };
        // The items are stacked 40 pixels apart, and each is tied to one panel through
        // LinkedPanel.
        var items = panels.Select((p, i) => new ROSidebarItem { LinkedPanel = p, Top = i * 40 }).ToArray();
        form.Controls.AddRange(panels);
        form.Controls.AddRange(items);
        // Starting with the first item selected means the click has to move both the selection and
        // panel visibility.
        items[0].Selected = true;

        Ui.Show(form, () =>
        {
            Ui.Click(items[1]);
            Assert.True(panels[1].Visible);
            Assert.False(panels[0].Visible);
        });

        Assert.True(items[1].Selected);
        Assert.False(items[0].Selected);
    });
}
