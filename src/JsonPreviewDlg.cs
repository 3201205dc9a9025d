namespace FenvaBex;

/// <summary>
/// Shows a read-only preview of any of the app's own JSON data files. This
/// never spawns an external program -- it just renders the file's contents in-app.
/// </summary>
public partial class JsonPreviewDlg : Form
{
    private string _jsonText = string.Empty;

    public JsonPreviewDlg()
    {
        InitializeComponent();
    }

    public JsonPreviewDlg(string fileName, string json) : this()
    {
        _jsonText = json ?? string.Empty;
        Text = "JSON Preview: " + fileName;
        roThemeContainer1.SubHeader = fileName;
        txtJson.Text = _jsonText;
        txtJson.SelectionStart = 0;
        txtJson.SelectionLength = 0;
        // This counts '\n' breaks, so CRLF text counts right, but a trailing newline adds one:
        // "a\nb\n" reports 3 lines.
        int lineCount = string.IsNullOrEmpty(_jsonText) ? 0 : _jsonText.Split('\n').Length;
        lblFileInfo.Text = $"{fileName}  |  {lineCount} lines";
    }

    private void btnCopy_Click(object sender, EventArgs e)
    {
        // Clipboard.SetText throws on an empty string, so empty text copies nothing.
        if (string.IsNullOrEmpty(_jsonText))
        {
            return;
        }

        Clipboard.SetText(_jsonText);
        btnCopy.Text = "Copied!";
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
        Close();
    }
}
