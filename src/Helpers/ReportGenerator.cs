/*
 * Turns a finished FPS session summary into one self-contained HTML page and writes it into the
 * benchmarks folder. GenerateHtmlReport derives a file name from the game name and end time, then
 * calls BuildHtml. BuildHtml works out a pacing verdict, reads hardware strings and the current
 * optimization settings, and concatenates inline CSS, a header, KPI cards, an SVG timeline from
 * BuildTimelineSvg, frame-time distribution bars and setting badges. The logo is embedded as a
 * base64 data URI, built lazily once per process and shared by every report, so the page
 * references no external image. GetLatestReportPath reads back the newest .html file from the same
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using FenvaBex.Core;

namespace FenvaBex.Helpers;

/// <summary>
/// Builds a self-contained, branded HTML benchmark report from a completed <see cref="FpsSessionSummary"/>.
/// </summary>
public static class ReportGenerator
{
    /// <summary>
    /// The wordmark logo as a data URI, built once and reused by every generated report.
    /// </summary>
    private static readonly Lazy<string> EmbeddedLogoDataUri = new(BuildLogoDataUri);

    /// <summary>
    /// Renders the embedded logo to a base64 PNG data URI.
    /// Returns an empty string if the embedded image cannot be resolved.
    /// </summary>
    private static string BuildLogoDataUri()
    {
        // Any failure while loading or encoding the image is logged and turned into an empty
        // string, so the Lazy field never caches an exception and reports just render without a
        // logo.
        try
        {
            using var bmp = Properties.Resources.OptimizerLogo;
            // A null resource gives the same empty result as a failure, which BuildHtml reads as
            // "no logo".
            if (bmp == null) return string.Empty;

            using var ms = new MemoryStream();
            // The bitmap is re-encoded as PNG in memory and those bytes become the base64 payload,
            // so the image travels inside the HTML instead of as a separate file.
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// Generates the report file on disk and returns its full path.
    /// </summary>
    public static string GenerateHtmlReport(FpsSessionSummary summary)
    {
        // CreateDirectory does nothing when the folder already exists, so it can run before every
        // write and guarantees the target folder for WriteAllText below.
        Directory.CreateDirectory(AppSettings.BenchmarksDirectory);

        // Splitting on every invalid file-name character and joining the pieces deletes those
        // characters; with ':' invalid, as on Windows, "Half-Life: Alyx" becomes "Half-Life Alyx",
        // and the space replacement below turns it into "Half-Life_Alyx".
        var safeName = string.Concat(summary.GameName.Split(Path.GetInvalidFileNameChars()))
            .Trim();
        // A name made only of invalid characters or whitespace would leave an empty stem, so a
        // fixed fallback stem is used instead.
        if (string.IsNullOrWhiteSpace(safeName)) safeName = "GameSession";
        safeName = safeName.Replace(' ', '_');

        // Invariant culture and dashes in place of colons keep the stamp legal in file names and
        // independent of the user's locale; an end time of 21:05:09 appears as 21-05-09.
        var stamp = summary.EndedAt.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        // Names are unique only to the second, so two reports for the same game ending in the same
        // second resolve to one path, and WriteAllText replaces an existing file.
        var filePath = Path.Combine(AppSettings.BenchmarksDirectory, $"{safeName}_{stamp}.html");

        var html = BuildHtml(summary);
        // The whole page is built in memory first and written in a single call; the full path is
        // handed back to the caller.
        File.WriteAllText(filePath, html, Encoding.UTF8);
        return filePath;
    }

    /// <summary>
    /// Returns the most recently written benchmark report, or <c>null</c> if none exist.
    /// </summary>
    public static string? GetLatestReportPath()
    {
        // A missing folder means nothing was ever written there, so null is returned without
        // creating it.
        if (!Directory.Exists(AppSettings.BenchmarksDirectory)) return null;

        // The newest file is chosen by last write time, not by the stamp in its name, and every
        // .html file in the folder counts; on an empty folder FirstOrDefault gives null, which the
        // null-conditional passes through as a null path.
        var latest = new DirectoryInfo(AppSettings.BenchmarksDirectory)
            .EnumerateFiles("*.html")
            .OrderByDescending(f => f.LastWriteTimeUtc)
            .FirstOrDefault();

        return latest?.FullName;
    }

    private static string BuildHtml(FpsSessionSummary s)
    {
        // Local encoder for every summary or system string placed into markup; a null value
        // becomes an empty string instead of throwing.
        static string E(string? value) => WebUtility.HtmlEncode(value ?? string.Empty);

        var gameName = E(s.GameName);
        var exeName = E(s.ExecutableName);
        // Blank or whitespace-only preset and engine names fall back to fixed labels before
        // encoding.
        var preset = E(string.IsNullOrWhiteSpace(s.PresetName) ? "Default" : s.PresetName);
        var engine = E(string.IsNullOrWhiteSpace(s.EngineName) ? "Generic" : s.EngineName);

        // Each hardware line is composed in full and then encoded as one string, so characters
        // such as '&' or '<' in device names cannot break the markup.
        var cpu = E($"{HardwareDetector.GetCpuName()} ({HardwareDetector.GetCpuSpeedInGhz()} GHz)");
        var gpu = E($"{HardwareDetector.GetGpuName()} ({HardwareDetector.GetGpuVramInGB():F0} GB VRAM)");
        var ram = E($"{HardwareDetector.GetRamInfo()} ({HardwareDetector.GetTotalMemoryInGB():F0} GB)");

        // Durations of an hour or more switch to whole total hours plus the minute and second
        // components: 3725 s gives "1h 2m 5s", while 125 s gives "2m 5s".
        var duration = s.Duration.TotalHours >= 1
            ? $"{(int)s.Duration.TotalHours}h {s.Duration.Minutes}m {s.Duration.Seconds}s"
            : $"{s.Duration.Minutes}m {s.Duration.Seconds}s";

        // 1% low as a percentage of the average is the cleanest single "smoothness" verdict.
        double smoothnessPct = s.AvgFps > 0
            ? Math.Clamp((s.OnePercentLowFps / s.AvgFps) * 100.0, 0, 100)
            : 0;

        // The ratio above is clamped to 0–100 and forced to 0 when AvgFps is 0, which avoids a
        // division by zero and makes an empty session read as stutter; 120 average with a 90 1%
        // low gives 75%, the lowest Excellent score, and 60 with 30 gives 50%, Stutter Detected.
        var verdict = smoothnessPct >= 75 ? "Excellent Pacing"
                    : smoothnessPct >= 55 ? "Good Pacing"
                    : "Stutter Detected";

        // The colour ladder uses the same 75 and 55 cut-offs as the verdict text, which keeps the
        // pill's wording and colour in agreement.
        var verdictColor = smoothnessPct >= 75 ? "#10b981"
                         : smoothnessPct >= 55 ? "#f59e0b"
                         : "#f43f5e";

        // Both results are finished HTML fragments inserted verbatim later; the badges read the
        // settings in effect when the report is generated.
        var timelineSvg = BuildTimelineSvg(s.Timeline);
        var optimizationsHtml = BuildActiveOptimizationBadges();

        // Reuse the logo data URI built once per process.
        var logoDataUri = EmbeddedLogoDataUri.Value;
        // An empty URI means the logo could not be built, so no img tag is produced and the brand
        // block further down stays text-only.
        var logoHtml = !string.IsNullOrEmpty(logoDataUri)
? "<img src=\"" + logoDataUri + "\" alt=\"Quabetro Logo\" class=\"nav-logo\">"
            : string.Empty;

        // The 16 KB capacity only presizes the buffer; the StringBuilder grows if the page is
        // larger.
        var sb = new StringBuilder(16_384);
        sb.AppendLine("<!DOCTYPE html>");
        sb.AppendLine("<html lang=\"en\">");
        sb.AppendLine("<head>");
        sb.AppendLine("<meta charset=\"utf-8\">");
        sb.AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");
        sb.AppendLine($"<title>Quabetro Benchmark - {gameName}</title>");
        sb.AppendLine("<style>");
        // Styles are inlined in a verbatim string so the file needs no separate stylesheet; below
        // 640 px width the nav divider and tag are hidden so the bar still fits.
        sb.AppendLine(@"
                :root {
                    --bg: #09090c;
                    --surface: #121218;
                    --card: #16161d;
                    --border: #262633;
                    --text: #f2f2f6;
                    --muted: #9a9ab0;
                    --crimson: #d61c34;
                    --crimson-bright: #f8364e;
                    --green: #10b981;
                    --amber: #f59e0b;
                }
                * { box-sizing: border-box; margin: 0; padding: 0; }
                body {
                    background: var(--bg);
                    color: var(--text);
                    font-family: 'Segoe UI', -apple-system, BlinkMacSystemFont, Roboto, sans-serif;
                    line-height: 1.5;
                    padding-bottom: 48px;
                }
                .site-header {
                    position: sticky;
                    top: 0;
                    z-index: 50;
                    width: 100%;
                    background: rgba(9, 9, 12, 0.92);
                    backdrop-filter: blur(10px);
                    border-bottom: 1px solid var(--border);
                    margin-bottom: 24px;
                }
                .header-accent-bar {
                    width: 100%;
                    height: 2px;
                    background: linear-gradient(90deg, var(--crimson), var(--crimson-bright), transparent);
                }
                .site-nav {
                    max-width: 1040px;
                    margin: 0 auto;
                    padding: 0 20px;
                    height: 64px;
                    display: flex;
                    align-items: center;
                    justify-content: space-between;
                    gap: 16px;
                }
                .nav-left {
                    display: flex;
                    align-items: center;
                    gap: 18px;
                }
                .brand-lockup {
                    display: flex;
                    align-items: center;
                    gap: 12px;
                    text-decoration: none;
                }
                .nav-logo {
                    width: 36px;
                    height: 36px;
                    object-fit: contain;
                    border-radius: 6px;
                    display: block;
                }
                .brand-text {
                    display: flex;
                    flex-direction: column;
                    line-height: 1;
                }
                .brand-title {
                    font-size: 20px;
                    font-weight: 800;
                    letter-spacing: -0.025em;
                }
                .brand-title .over { color: #ffffff; }
                .brand-title .capped { color: var(--crimson-bright); }
                .brand-sub {
                    font-size: 9px;
                    font-weight: 700;
                    letter-spacing: 0.22em;
                    text-transform: uppercase;
                    color: var(--muted);
                    margin-top: 3px;
                }
                .nav-divider {
                    height: 24px;
                    width: 1px;
                    background: var(--border);
                }
                .nav-tag {
                    font-size: 12px;
                    font-weight: 700;
                    letter-spacing: 0.08em;
                    text-transform: uppercase;
                    color: var(--text);
                }
                .nav-date {
                    font-size: 12px;
                    color: var(--muted);
                    font-weight: 600;
                }
                .wrap { max-width: 1040px; margin: 0 auto; padding: 0 20px; }
                .header {
                    background: linear-gradient(135deg, #16161d 0%, #1d1218 100%);
                    border: 1px solid var(--border);
                    border-left: 4px solid var(--crimson);
                    border-radius: 10px;
                    padding: 22px 26px;
                    display: flex;
                    justify-content: space-between;
                    align-items: center;
                    flex-wrap: wrap;
                    gap: 16px;
                    margin-bottom: 20px;
                }
                .brand { font-size: 11px; letter-spacing: 1.8px; text-transform: uppercase; color: var(--crimson-bright); font-weight: 700; }
                h1 { font-size: 26px; font-weight: 700; margin-top: 2px; }
                .meta { color: var(--muted); font-size: 13px; margin-top: 4px; }
                .pill {
                    display: inline-block;
                    padding: 5px 12px;
                    border-radius: 999px;
                    font-size: 12px;
                    font-weight: 700;
                    border: 1px solid var(--border);
                    background: rgba(255,255,255,0.03);
                }
                .grid {
                    display: grid;
                    grid-template-columns: repeat(auto-fit, minmax(160px, 1fr));
                    gap: 14px;
                    margin-bottom: 20px;
                }
                .kpi {
                    background: var(--card);
                    border: 1px solid var(--border);
                    border-radius: 10px;
                    padding: 16px 18px;
                }
                .kpi-label { font-size: 11px; text-transform: uppercase; letter-spacing: 0.9px; color: var(--muted); font-weight: 600; }
                .kpi-value { font-size: 28px; font-weight: 800; margin-top: 6px; }
                .kpi-sub { font-size: 12px; color: var(--muted); margin-top: 2px; }
                .section {
                    background: var(--card);
                    border: 1px solid var(--border);
                    border-radius: 10px;
                    padding: 20px 22px;
                    margin-bottom: 20px;
                }
                .section-title {
                    font-size: 14px;
                    font-weight: 700;
                    text-transform: uppercase;
                    letter-spacing: 0.8px;
                    margin-bottom: 14px;
                    display: flex;
                    justify-content: space-between;
                    align-items: center;
                }
                .legend { display: flex; gap: 16px; font-size: 12px; color: var(--muted); font-weight: 500; text-transform: none; letter-spacing: 0; }
                .dot { display: inline-block; width: 10px; height: 10px; border-radius: 50%; margin-right: 6px; }
                .bar-row { display: grid; grid-template-columns: 185px 1fr 66px; align-items: center; gap: 12px; margin-bottom: 10px; font-size: 13px; }
                .bar-track { height: 10px; background: #0e0e14; border-radius: 999px; overflow: hidden; border: 1px solid #232330; }
                .bar-fill { height: 100%; border-radius: 999px; }
                .two-col { display: grid; grid-template-columns: repeat(auto-fit, minmax(300px, 1fr)); gap: 18px; }
                .spec-row { padding: 8px 0; border-bottom: 1px solid #20202c; font-size: 13px; }
                .spec-row:last-child { border-bottom: none; }
                .spec-key { color: var(--muted); font-weight: 600; display: inline-block; width: 70px; }
                .badges { display: flex; flex-wrap: wrap; gap: 8px; }
                .badge-on {
                    background: rgba(16, 185, 129, 0.12);
                    border: 1px solid rgba(16, 185, 129, 0.35);
                    color: #6ee7b7;
                    padding: 5px 10px;
                    border-radius: 6px;
                    font-size: 12px;
                    font-weight: 600;
                }
                .badge-off {
                    background: rgba(255, 255, 255, 0.03);
                    border: 1px solid var(--border);
                    color: var(--muted);
                    padding: 5px 10px;
                    border-radius: 6px;
                    font-size: 12px;
                }
                .footer { text-align: center; color: var(--muted); font-size: 12px; margin-top: 24px; }
                svg { width: 100%; height: auto; display: block; }
                @media (max-width: 640px) {
                    .nav-divider, .nav-tag { display: none; }
                }
            ");
        sb.AppendLine("</style>");
        sb.AppendLine("</head>");
        sb.AppendLine("<body>");

        // Sticky Editorial Brand Header Navbar (Embedded Wordmark)
        sb.AppendLine("<header class=\"site-header\">");
        sb.AppendLine("  <div class=\"header-accent-bar\"></div>");
        sb.AppendLine("  <nav class=\"site-nav\">");
        sb.AppendLine("    <div class=\"nav-left\">");
        sb.AppendLine("      <div class=\"brand-lockup\">");
        if (!string.IsNullOrEmpty(logoHtml)) sb.AppendLine($"        {logoHtml}");
        sb.AppendLine("        <div class=\"brand-text\">");
        sb.AppendLine("          <span class=\"brand-title\"><span class=\"over\">OVER</span><span class=\"capped\">CAPPED</span></span>");
        sb.AppendLine("          <span class=\"brand-sub\">PC Gaming Optimizer</span>");
        sb.AppendLine("        </div>");
        sb.AppendLine("      </div>");
        sb.AppendLine("      <div class=\"nav-divider\"></div>");
        sb.AppendLine("      <span class=\"nav-tag\">Session Benchmark Report</span>");
        sb.AppendLine("    </div>");
        // This date and those in the meta line below go through string interpolation, which
        // formats with the current culture, unlike the invariant file-name stamp.
        sb.AppendLine($"    <div class=\"nav-date\">{s.EndedAt:MM-dd-yyyy HH:mm}</div>");
        sb.AppendLine("  </nav>");
        sb.AppendLine("</header>");

        sb.AppendLine("<div class=\"wrap\">");

        // Header
        sb.AppendLine("<div class=\"header\">");
        sb.AppendLine("  <div>");
        sb.AppendLine("    <div class=\"brand\">Zero-Injection ETW Telemetry</div>");
        // Only the pre-encoded variables reach the header markup; raw summary strings are never
        // interpolated here.
        sb.AppendLine($"    <h1>{gameName}</h1>");
        sb.AppendLine($"    <div class=\"meta\">{exeName} &bull; Engine: {engine} &bull; Preset: {preset}</div>");
        sb.AppendLine($"    <div class=\"meta\">{s.StartedAt:yyyy-MM-dd HH:mm} &rarr; {s.EndedAt:HH:mm:ss} &bull; Duration: {duration} &bull; {s.TotalFrames:N0} frames captured</div>");
        sb.AppendLine("  </div>");
        // Appending "55" to the six-digit colour makes an eight-digit CSS hex colour, giving the
        // border a translucent form of the verdict colour; the figure is rounded by F0, so 74.6
        // shows as 75% while the verdict stays Good Pacing.
        sb.AppendLine($"  <div class=\"pill\" style=\"color:{verdictColor};border-color:{verdictColor}55;\">{verdict} ({smoothnessPct:F0}% 1% Low Ratio)</div>");
        sb.AppendLine("</div>");

        // KPI cards
        sb.AppendLine("<div class=\"grid\">");
        // AppendKpi writes its arguments unencoded, so every call passes only formatted numbers
        // and fixed text; the invariant culture keeps '.' as the decimal mark.
        AppendKpi(sb, "Average FPS", s.AvgFps.ToString("F1", CultureInfo.InvariantCulture), $"Median: {s.MedianFps.ToString("F1", CultureInfo.InvariantCulture)} FPS", "#10b981");
        // The 1% low card has three colour tiers split at 60 and 30 FPS, so 45 FPS lands in the
        // middle tier; the 0.1% low card has two tiers split at 45, and the stutter card switches
        // colour once more than 5 spiked frames are counted.
        AppendKpi(sb, "1% Low FPS", s.OnePercentLowFps.ToString("F1", CultureInfo.InvariantCulture), $"99th pct: {s.P99FrameTimeMs.ToString("F1", CultureInfo.InvariantCulture)} ms", s.OnePercentLowFps >= 60 ? "#10b981" : s.OnePercentLowFps >= 30 ? "#f59e0b" : "#f43f5e");
        AppendKpi(sb, "0.1% Low FPS", s.PointOnePercentLowFps.ToString("F1", CultureInfo.InvariantCulture), $"Worst frame: {s.MaxFrameTimeMs.ToString("F1", CultureInfo.InvariantCulture)} ms", s.PointOnePercentLowFps >= 45 ? "#10b981" : "#f59e0b");
        AppendKpi(sb, "Avg Frametime", s.AvgFrameTimeMs.ToString("F2", CultureInfo.InvariantCulture) + " ms", $"Peak: {s.MaxFps.ToString("F0", CultureInfo.InvariantCulture)} FPS", "#f2f2f6");
        // The severe-hitch count is formatted through interpolation with the current culture,
        // unlike the invariant count beside it.
        AppendKpi(sb, "Stutter Spikes", s.StutterFrames33Ms.ToString("N0", CultureInfo.InvariantCulture), $">50 ms hitches: {s.SevereStutterFrames50Ms:N0}", s.StutterFrames33Ms <= 5 ? "#10b981" : "#f8364e");
        sb.AppendLine("</div>");

        // Timeline
        sb.AppendLine("<div class=\"section\">");
        sb.AppendLine("  <div class=\"section-title\">");
        sb.AppendLine("    <span>FPS &amp; 1% Low Timeline</span>");
        sb.AppendLine("    <div class=\"legend\"><span><span class=\"dot\" style=\"background:#10b981;\"></span>Avg FPS</span><span><span class=\"dot\" style=\"background:#f8364e;\"></span>1% Low FPS</span></div>");
        sb.AppendLine("  </div>");
        // Inserted as is; with fewer than two timeline points this is a text notice rather than an
        // svg element.
        sb.AppendLine(timelineSvg);
        sb.AppendLine("</div>");

        // Frametime distribution bars
        sb.AppendLine("<div class=\"section\">");
        sb.AppendLine("  <div class=\"section-title\"><span>Frametime Distribution</span></div>");
        // Labels arrive already entity-escaped because AppendDistributionBar writes them
        // unencoded; the four buckets split at 8.3, 16.7 and 33.3 ms, the frame times of 120, 60
        // and 30 FPS.
        AppendDistributionBar(sb, "&lt; 8.3 ms (120+ FPS)", s.PctUnder8_3Ms, "#10b981");
        AppendDistributionBar(sb, "8.3 &ndash; 16.7 ms (60&ndash;120 FPS)", s.Pct8_3To16_7Ms, "#38bdf8");
        AppendDistributionBar(sb, "16.7 &ndash; 33.3 ms (30&ndash;60 FPS)", s.Pct16_7To33_3Ms, "#f59e0b");
        AppendDistributionBar(sb, "&gt; 33.3 ms (&lt; 30 FPS / Stutter)", s.PctOver33_3Ms, "#f43f5e");
        sb.AppendLine("</div>");

        // The hardware and optimization panels share an auto-fit grid that falls back to one
        // column when the width cannot hold two 300 px columns plus the 18 px gap.
        sb.AppendLine("<div class=\"two-col\">");

        // Hardware snapshot
        sb.AppendLine("  <div class=\"section\" style=\"margin-bottom:0;\">");
        sb.AppendLine("    <div class=\"section-title\"><span>Hardware Snapshot</span></div>");
        sb.AppendLine($"    <div class=\"spec-row\"><span class=\"spec-key\">CPU</span> {cpu}</div>");
        sb.AppendLine($"    <div class=\"spec-row\"><span class=\"spec-key\">GPU</span> {gpu}</div>");
        sb.AppendLine($"    <div class=\"spec-row\"><span class=\"spec-key\">RAM</span> {ram}</div>");
        sb.AppendLine("  </div>");

        // Optimizations applied
        sb.AppendLine("  <div class=\"section\" style=\"margin-bottom:0;\">");
        sb.AppendLine("    <div class=\"section-title\"><span>Active Quabetro Optimizations</span></div>");
        // Badge names were already encoded when the fragment was built, so it is inserted
        // directly.
        sb.AppendLine($"    <div class=\"badges\">{optimizationsHtml}</div>");
        sb.AppendLine("  </div>");

        sb.AppendLine("</div>");

        sb.AppendLine("<div class=\"footer\">Generated automatically by FenvaBex &bull; BelraVia</div>");
        sb.AppendLine("</div>");
        sb.AppendLine("</body>");
        sb.AppendLine("</html>");

        return sb.ToString();
    }

    /// <summary>
    /// Writes one KPI card; label, value and sub-line go into the markup exactly as given and the
    /// colour goes into an inline style, so callers must pass text that is already valid HTML.
    /// </summary>
    private static void AppendKpi(StringBuilder sb, string label, string value, string sub, string color)
    {
        sb.AppendLine("<div class=\"kpi\">");
        sb.AppendLine($"  <div class=\"kpi-label\">{label}</div>");
        sb.AppendLine($"  <div class=\"kpi-value\" style=\"color:{color};\">{value}</div>");
        sb.AppendLine($"  <div class=\"kpi-sub\">{sub}</div>");
        sb.AppendLine("</div>");
    }

    private static void AppendDistributionBar(StringBuilder sb, string label, double pct, string color)
    {
        // The width is clamped to 0–100 so the fill never overflows its track, while the figure
        // printed on the right is the unclamped value: 100.4 draws a full bar labelled 100.4%.
        // Invariant formatting keeps a '.' decimal point in the CSS width.
        var widthPct = Math.Clamp(pct, 0, 100).ToString("F1", CultureInfo.InvariantCulture);
        sb.AppendLine("<div class=\"bar-row\">");
        sb.AppendLine($"  <div>{label}</div>");
        sb.AppendLine($"  <div class=\"bar-track\"><div class=\"bar-fill\" style=\"width:{widthPct}%;background:{color};\"></div></div>");
        sb.AppendLine($"  <div style=\"text-align:right;font-weight:700;\">{pct.ToString("F1", CultureInfo.InvariantCulture)}%</div>");
        sb.AppendLine("</div>");
    }

    private static string BuildActiveOptimizationBadges()
    {
        // Settings are read at call time; each of the eight entries always yields a badge, on or
        // off, so the badge count never changes.
        var settings = AppSettings.Current;
        var active = new (string Name, bool IsOn)[]
        {
            ("Physical Cores Only", settings.PCoresOnly),
            ("Auto Power Plan", settings.AutoPowerPlan),
            ("Game Mode / DVR Off", settings.GameModeAndDisableDvr),
            ("FSO Disabled", settings.DisableFSO),
            ("Background App Throttle", settings.ThrottleBackgroundApps),
            ("Delivery Opt P2P Off", settings.DisableDeliveryOptimization),
            ("NIC Power Saving Off", settings.DisableNicPowerSaving),
            ("Auto Standby RAM Flush", settings.AutoFlushEnabled)
        };

        var sb = new StringBuilder();
        foreach (var (name, isOn) in active)
        {
            var cssClass = isOn ? "badge-on" : "badge-off";
            // On and off entries differ in CSS class and in a symbol prefix written as an HTML
            // character reference, so no literal symbol character is needed in the source.
            var prefix = isOn ? "&#10003; " : "&times; ";
            sb.AppendLine($"<span class=\"{cssClass}\">{prefix}{WebUtility.HtmlEncode(name)}</span>");
        }

        return sb.ToString();
    }

    private static string BuildTimelineSvg(List<FpsTimelinePoint> points)
    {
        // Fewer than two points cannot form a line and would make Count - 1 zero in XAt's divisor,
        // so a text notice replaces the chart.
        if (points.Count < 2)
            return "<div style=\"color:#9a9ab0;font-size:13px;padding:18px 0;\">Session was too short to plot a multi-second FPS timeline.</div>";

        // The 900×180 plot area sits inside a 960×220 viewBox, offset 46 from the left to leave
        // room for FPS labels and 14 from the top; the space below holds the time labels at y =
        // 214.
        const double width = 900;
        const double height = 180;
        const double padX = 46;
        const double padY = 14;
        const double viewWidth = 960;
        const double viewHeight = 220;

        double maxSeen = points.Max(p => p.AvgFps);
        // The axis top is at least 60 FPS, keeps 10% headroom over the highest average, and is
        // rounded up to a multiple of 30: a peak of 144 gives 158.4 and then 180, a peak of 40
        // gives 60. Only AvgFps feeds maxSeen, not the 1% low values.
        double yMax = Math.Max(60, maxSeen * 1.1);
        yMax = Math.Ceiling(yMax / 30) * 30; // round up to nearest 30 FPS

        // X spaces points evenly by index rather than by ElapsedSeconds: with 10 points, index 0
        // sits at 46 and index 9 at 946. YAt flips the axis because SVG y grows downward, so yMax
        // maps to 14 and 0 to 194, and values outside 0–yMax are pinned to the plot edges.
        double XAt(int i) => padX + (width * i / (points.Count - 1));
        double YAt(double v) => padY + height - (Math.Clamp(v, 0, yMax) / yMax) * height;

        var avgSb = new StringBuilder();
        var lowSb = new StringBuilder();

        for (int i = 0; i < points.Count; i++)
        {
            // Each point becomes an "x,y " pair formatted with the invariant culture, since SVG
            // point lists need '.' as the decimal mark and commas only between coordinates.
            avgSb.Append($"{XAt(i).ToString("F1", CultureInfo.InvariantCulture)},{YAt(points[i].AvgFps).ToString("F1", CultureInfo.InvariantCulture)} ");
            lowSb.Append($"{XAt(i).ToString("F1", CultureInfo.InvariantCulture)},{YAt(points[i].OnePercentLowFps).ToString("F1", CultureInfo.InvariantCulture)} ");
        }

        var svgSb = new StringBuilder();
        svgSb.AppendLine($"<svg viewBox=\"0 0 {viewWidth.ToString("F0", CultureInfo.InvariantCulture)} {viewHeight.ToString("F0", CultureInfo.InvariantCulture)}\" xmlns=\"http://www.w3.org/2000/svg\">");
        // The background rectangle covers exactly the plot area; gridlines and both polylines are
        // appended after it so they draw on top.
        svgSb.AppendLine($"  <rect x=\"{padX.ToString("F0", CultureInfo.InvariantCulture)}\" y=\"{padY.ToString("F0", CultureInfo.InvariantCulture)}\" width=\"{width.ToString("F0", CultureInfo.InvariantCulture)}\" height=\"{height.ToString("F0", CultureInfo.InvariantCulture)}\" fill=\"#0e0e14\" rx=\"4\" />");

        // Horizontal gridlines + axis labels at 0, ¼, ½, ¾, 100% of the axis max
        for (int g = 0; g <= 4; g++)
        {
            // Five gridlines sit at quarters of yMax; with yMax 180 the labels read 0, 45, 90, 135
            // and 180, and the top line lands at y = 14. Labels are right-aligned 8 units left of
            // the plot.
            double value = yMax * g / 4.0;
            double y = padY + height - (height * g / 4.0);
            svgSb.AppendLine($"  <line x1=\"{padX.ToString("F0", CultureInfo.InvariantCulture)}\" y1=\"{y.ToString("F1", CultureInfo.InvariantCulture)}\" x2=\"{(padX + width).ToString("F0", CultureInfo.InvariantCulture)}\" y2=\"{y.ToString("F1", CultureInfo.InvariantCulture)}\" stroke=\"#232330\" stroke-width=\"1\" />");
            svgSb.AppendLine($"  <text x=\"{(padX - 8).ToString("F0", CultureInfo.InvariantCulture)}\" y=\"{(y + 4).ToString("F1", CultureInfo.InvariantCulture)}\" fill=\"#9a9ab0\" font-size=\"11\" text-anchor=\"end\">{value.ToString("F0", CultureInfo.InvariantCulture)}</text>");
        }

        // The average line is solid and thicker and the 1% low line dashed and thinner, in the
        // colours shown by the section legend; the low line is appended second so it draws over
        // the average.
        svgSb.AppendLine($"  <polyline fill=\"none\" stroke=\"#10b981\" stroke-width=\"2.2\" stroke-linejoin=\"round\" points=\"{avgSb}\" />");
        svgSb.AppendLine($"  <polyline fill=\"none\" stroke=\"#f8364e\" stroke-width=\"1.8\" stroke-linejoin=\"round\" stroke-dasharray=\"5,3\" points=\"{lowSb}\" />");

        // X-axis time labels (start / middle / end)
        var lastSecond = points[points.Count - 1].ElapsedSeconds;
        // The start label is always "0:00" whatever the first point's ElapsedSeconds, the middle
        // is the last second halved by integer division (125 s gives 1:02), and the end is the
        // last point's second; all three sit 20 units under the plot.
        svgSb.AppendLine($"  <text x=\"{padX.ToString("F0", CultureInfo.InvariantCulture)}\" y=\"{(padY + height + 20).ToString("F0", CultureInfo.InvariantCulture)}\" fill=\"#9a9ab0\" font-size=\"11\">0:00</text>");
        svgSb.AppendLine($"  <text x=\"{(padX + width / 2).ToString("F1", CultureInfo.InvariantCulture)}\" y=\"{(padY + height + 20).ToString("F0", CultureInfo.InvariantCulture)}\" fill=\"#9a9ab0\" font-size=\"11\" text-anchor=\"middle\">{FormatMmSs(lastSecond / 2)}</text>");
        svgSb.AppendLine($"  <text x=\"{(padX + width).ToString("F0", CultureInfo.InvariantCulture)}\" y=\"{(padY + height + 20).ToString("F0", CultureInfo.InvariantCulture)}\" fill=\"#9a9ab0\" font-size=\"11\" text-anchor=\"end\">{FormatMmSs(lastSecond)}</text>");

        svgSb.AppendLine("</svg>");

        return svgSb.ToString();
    }

    private static string FormatMmSs(int totalSeconds)
    {
        // Minutes are not folded into hours, so 3725 s gives "62:05"; D2 pads the seconds, so 125
        // s gives "2:05".
        var minutes = totalSeconds / 60;
        var seconds = totalSeconds % 60;
        return $"{minutes}:{seconds:D2}";
    }
}
