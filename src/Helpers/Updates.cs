using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using FenvaBex.Core;

namespace FenvaBex.Helpers;

/// <summary>
/// Looks up the latest release in the release feed (AppSettings.UpdateFeedUrl) and offers it when it
/// is newer than this build.
/// </summary>
public static class Updates
{
    private static readonly HttpClient Client = CreateClient();

    private static HttpClient CreateClient()
    {
        var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        // The release feed refuses requests without a user agent.
        client.DefaultRequestHeaders.UserAgent.ParseAdd("FenvaBex-UpdateCheck");
        return client;
    }

    /// <summary>
    /// Returns at once; the feed is read in the background and the dialog is shown on the UI thread.
    /// </summary>
    public static void CheckForUpdates() => _ = CheckForUpdatesAsync();

    /// <summary>
    /// Completes after the feed is read and, when a newer version exists, the dialog is closed.
    /// Offline or a bad answer is logged, and nothing is shown.
    /// </summary>
    public static async Task CheckForUpdatesAsync()
    {
        try
        {
            string json = await Client.GetStringAsync(AppSettings.Current.UpdateFeedUrl).ConfigureAwait(false);
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            string tag = root.GetProperty("tag_name").GetString() ?? string.Empty;
            string notes = root.TryGetProperty("body", out var body) ? body.GetString() ?? string.Empty : string.Empty;
            string page = root.TryGetProperty("html_url", out var url) ? url.GetString() ?? string.Empty : string.Empty;

            Version latest = Version.Parse(tag.TrimStart('v', 'V'));
            Version current = typeof(Updates).Assembly.GetName().Version ?? new Version(0, 0);
            if (Normalize(latest) <= Normalize(current))
                return;

            var owner = MainFrm.Instance;
            if (owner == null || owner.IsDisposed || !owner.IsHandleCreated)
                return;

            var shown = new TaskCompletionSource<bool>();
            owner.BeginInvoke(new Action(() =>
            {
                try
                {
                    using var dlg = new UpdateDlg(current.ToString(3), latest.ToString(), notes);
                    if (dlg.ShowDialog(owner) == DialogResult.OK && !string.IsNullOrWhiteSpace(page))
                        Process.Start(new ProcessStartInfo(page) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    ExceptionHandler.LogError(ex);
                }
                finally
                {
                    shown.TrySetResult(true);
                }
            }));
            await shown.Task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogMessage("[Update] Update check failed: " + ex.Message);
        }
    }

    /// <summary>
    /// "1.2" and "1.2.0.0" compare equal.
    /// </summary>
    private static Version Normalize(Version v) => new(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
}
