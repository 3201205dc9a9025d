/*
 * Drives the profile pack builder window the way a user would. Each test builds a
 * ProfilePackBuilder, shows it modally with a script of button clicks, and answers the file
 * pickers, text prompts and message boxes it opens, in the order they appear. The tests that pass
 * a game first add it to AppSettings.Current, and the builder is filled from that game. Assertions
 * read the builder's private controls by field name, both inside the script and after the window
 * has closed.
 */
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Models;

namespace FenvaBex.Tests;

public class ProfilePackBuilderTests
{
    /// <summary>
    /// Reloads settings first, so the game joins whatever the settings file holds now; the same
    /// folder is used as both install and config directory.
    /// </summary>
    private static GameProfile AddGame(string dir)
    {
        AppSettings.Load();
        var game = new GameProfile { Name = "Test Game", ExecutableName = "TestGame.exe", InstallDirectory = dir, ConfigDirectory = dir };
        AppSettings.Current.Games.Add(game);
        return game;
    }

    /// <summary>
    /// Controls are found by private field name, so renaming a designer field breaks these lookups
    /// at run time, not at build time.
    /// </summary>
    private static DataGridView Grid(ProfilePackBuilder b) => Ui.Field<DataGridView>(b, "dgvSettings");

    private static Button Button(ProfilePackBuilder b, string name) => Ui.Field<Button>(b, name);

    [Fact]
    public void CreatesAPackForAGameAndPullsKeysFromABrowsedFile() => Ui.Run(() =>
    {
        string dir = TestEnvironment.NewFolder("game");
        string cfg = Path.Combine(dir, "video.cfg");
        File.WriteAllText(cfg, "fps_max=240\nr_shadows=1\n");
        using var b = new ProfilePackBuilder(AddGame(dir));

        Ui.Show(b, () =>
        {
            Assert.Equal("test_game", Ui.Field<ROTextBox>(b, "txtPackId").Text);
            Assert.Equal("TestGame.exe", Ui.Field<ROTextBox>(b, "txtMatchExe").Text);
            Button(b, "btnBrowseConfig").PerformClick();
            // A .cfg file holding key=value lines is expected to be detected as the KeyValueEquals
            // format once browsing ends.
            Assert.Equal("KeyValueEquals", Ui.Field<ROComboBox>(b, "cmbConfigFormat").Text);
            Button(b, "btnReadConfigKeys").PerformClick();
        },
        Ui.PickFile(cfg),
        f => { Ui.Press("Select All")(f); Ui.Press("Pull Checked")(f); });

        Assert.Equal(cfg, Ui.Field<ROTextBox>(b, "txtConfigPath").Text);
        // Each grid row is flattened to key=value, so both the order and the values read from the
        // file are checked in one comparison.
        Assert.Equal(new[] { "fps_max=240", "r_shadows=1" }, Grid(b).Rows.Cast<DataGridViewRow>().Select(r => $"{r.Cells[0].Value}={r.Cells[1].Value}"));
    });

    [Fact]
    public void EditsPresetsTokensAndKeys() => Ui.Run(() =>
    {
        using var b = new ProfilePackBuilder();
        var scope = Ui.Field<ROComboBox>(b, "cmbScope");
        var grid = Grid(b);
        // Answers a text prompt by filling its txtInput box and pressing OK; the prompts are
        // consumed in order, Add getting Competitive and Rename getting Comp.
        Action<Form> answer(string text) => f => { Ui.Field<ROTextBox>(f, "txtInput").Text = text; Ui.Press("OK")(f); };

        Ui.Show(b, () =>
        {
            Button(b, "btnAddPreset").PerformClick();
            Assert.Equal("Competitive", scope.Text);
            Button(b, "btnRenamePreset").PerformClick();
            Assert.Equal("Comp", scope.Text);

            // Token index 3 is expected to put {FPS_LIMIT} in the value box, and that value stays
            // for both pairs added next.
            Ui.Field<ROComboBox>(b, "cmbDynamicToken").SelectedIndex = 3;
            Assert.Equal("{FPS_LIMIT}", Ui.Field<ROTextBox>(b, "txtValue").Text);
            Ui.Field<ROTextBox>(b, "txtKey").Text = "fps_max";
            Button(b, "btnAddPair").PerformClick();
            Ui.Field<ROTextBox>(b, "txtKey").Text = "r_shadows";
            Button(b, "btnAddPair").PerformClick();

            grid.CurrentCell = grid.Rows[0].Cells[1];
            // The edit goes through the grid's editing control and EndEdit, so it takes the same
            // commit path as typing into the cell.
            grid.BeginEdit(true);
            grid.EditingControl.Text = "144";
            grid.EndEdit();
            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            Button(b, "btnRemoveSelectedKey").PerformClick();
            // Switching to scope 0 and back to Comp checks that the edited value and the removed
            // row were stored with the preset, not only shown in the grid.
            scope.SelectedIndex = 0;
            scope.Text = "Comp";
            Assert.Equal("fps_max=144", string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => $"{r.Cells[0].Value}={r.Cells[1].Value}")));

            // The delete asks for confirmation, answered by the Yes modal; afterwards Comp is gone
            // and the selection falls back to index 0.
            Button(b, "btnDeletePreset").PerformClick();
        },
        answer("Competitive"), answer("Comp"), Ui.Press("Yes"));

        Assert.DoesNotContain("Comp", scope.Items.Cast<string>());
        Assert.Equal(0, scope.SelectedIndex);
    });

    [Fact]
    public void PreviewsExportsSavesAndLoadsBackAPack() => Ui.Run(() =>
    {
        var game = AddGame(TestEnvironment.NewFolder("game"));
        string export = Path.Combine(TestEnvironment.NewFolder("export"), "shared.json");
        string preview = "";
        using (var b = new ProfilePackBuilder(game))
        {
            Ui.Show(b, () =>
            {
                Ui.Field<ROTextBox>(b, "txtKey").Text = "fps_max";
                Ui.Field<ROTextBox>(b, "txtValue").Text = "240";
                Button(b, "btnAddPair").PerformClick();
                Button(b, "btnPreviewJson").PerformClick();
                Button(b, "btnExportJson").PerformClick();
                Button(b, "btnSaveToLibrary").PerformClick();
            },
            f => { preview = Ui.Field<TextBox>(f, "txtJson").Text; Ui.Press("Close")(f); },
            Ui.PickFile(export), Ui.Press("OK"),
            Ui.Press("OK"));
            // Saving to the library is expected to raise PacksChanged.
            Assert.True(b.PacksChanged);
        }

        Assert.Contains("\"fps_max\": \"240\"", preview);
        Assert.Equal("240", JsonProfilePackManager.LoadPackFromFile(export).UniversalSettings["fps_max"]);
        // Saving links the game to the pack through JsonPackId, which the reopened builder relies
        // on to list it.
        Assert.Equal("test_game", game.JsonPackId);

        using var reopened = new ProfilePackBuilder();
        Ui.Show(reopened, () => Button(reopened, "btnLoadInstalledPack").PerformClick(),
            f =>
            {
                var list = Ui.Field<ListBox>(f, "lstPacks");
                // The installed pack list is searched for the entry starting with the game name,
                // so other packs in the list do not matter.
                list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(s => s.StartsWith("Test Game"));
                Ui.Press("Load Pack")(f);
            });
        Assert.Equal("Test Game", Ui.Field<ROTextBox>(reopened, "txtGameName").Text);
        Assert.Equal("fps_max", Grid(reopened).Rows[0].Cells[0].Value);
    });
}
