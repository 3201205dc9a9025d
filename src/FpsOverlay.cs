/*
 * Shows a small borderless, topmost window with frame rate, frame time and an optional 1% low
 * figure read from an EtwFpsMonitor. A 250 ms UI timer gets the foreground window's process,
 * points the monitor at it, copies the monitor's stats into fields and repaints. Every second tick
 * it also ends a session whose process has exited, and starts one for a registered game or for an
 * unlisted process that looks like a game. Outside drag mode the window is click-through and does
 * not take focus. In drag mode the user can move it, and the new spot is reported through
 * CustomPositionSaved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex
{
    public sealed class FpsOverlay : Form
    {
        private const int WS_EX_TRANSPARENT = 0x20;
        private const int WS_EX_LAYERED = 0x00080000;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int GWL_EXSTYLE = -20;
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HT_CAPTION = 0x2;
        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;
        private const uint STILL_ACTIVE = 259;

        // window/rect reading user32 for detecting if game is fullscreen & active
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern nint GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(nint hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(nint hWnd, out RECT lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern nint SendMessage(nint hWnd, int msg, int wParam, int lParam);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern nint OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetExitCodeProcess(nint hProcess, out uint lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(nint hObject);

        /// <summary>
        /// Used as both BackColor and TransparencyKey, so pixels left in exactly this color are
        /// see-through. OnPaint fills the rounded path with another color, so only the corners
        /// outside the path vanish.
        /// </summary>
        private static readonly Color KeyColor = Color.FromArgb(1, 1, 1);
        /// <summary>
        /// Compared case-insensitively against Process.ProcessName, which has no extension. It is
        /// checked only for unlisted auto-detection, so a registered game still matches even if its
        /// name appears here.
        /// </summary>
        private static readonly HashSet<string> NonGameProcesses = new(StringComparer.OrdinalIgnoreCase)
        {
            "explorer", "dwm", "chrome", "msedge", "firefox", "brave", "opera", "opera_gx",
            "discord", "steam", "steamwebhelper", "epicgameslauncher", "devenv", "code",
            "obs64", "obs32", "spotify", "applicationframehost", "shellexperiencehost", 
            "searchhost", "startmenuexperiencehost", "taskmgr", "windowsterminal", "wt",
            "powershell", "pwsh", "cmd", "notepad", "msiexec", "vlc", "mpc-hc64"
        };

        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread and can set fields and call Invalidate
        /// directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer _refreshTimer;
        private readonly EtwFpsMonitor _monitor = new();
        /// <summary>
        /// The overlay's own pid is skipped when choosing a monitor target, so focusing the overlay
        /// in drag mode leaves the previous target in place.
        /// </summary>
        private readonly int _ownPid = Environment.ProcessId;

        private int _currentFps;
        private int _currentOnePercentLow;
        private double _currentMs;
        private bool _show1PercentLow = true;

        /// <summary>
        /// Holds the result of _monitor.Start(). It gates reading stats and session tracking, and
        /// when false, OnPaint shows the admin message instead of numbers.
        /// </summary>
        private bool _etwStarted;
        private bool _dragMode;
        /// <summary>
        /// The user's chosen opacity, 0.05 to 1.0. Drag mode shows at least 0.92 but keeps this
        /// value so leaving drag mode restores it.
        /// </summary>
        private double _targetOpacity = 0.75;

        /// <summary>
        /// Caches the last foreground pid and its name so the name lookup runs only when the pid
        /// changes. A failed lookup caches an empty name and is not retried until another pid comes
        /// to the front.
        /// </summary>
        private int _lastCheckedFgPid;
        private string _lastCheckedFgProcName = string.Empty;
        private int _tickCounter;

        /// <summary>
        /// Kept so SetShow1PercentLow can re-place the window after its width changes.
        /// </summary>
        private string _lastPosition = "Top Left";
        private int _lastCustomX = 24;
        private int _lastCustomY = 24;

        public event Action<int, int> CustomPositionSaved;
        public event Action<bool> DragModeChanged;
        public event Action<FpsSessionSummary> SessionCompleted;

        public bool IsDragMode => _dragMode;
        public bool IsEtwRunning => _etwStarted;

        public FpsOverlay()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(270, 34);
            this.BackColor = KeyColor;
            this.TransparencyKey = KeyColor;
            this.Opacity = _targetOpacity;
            this.DoubleBuffered = true;

            _refreshTimer = new System.Windows.Forms.Timer { Interval = 250 };
            _refreshTimer.Tick += RefreshTimer_Tick;
        }

        /// <summary>
        /// Outside drag mode, Show does not take focus away from the game.
        /// </summary>
        protected override bool ShowWithoutActivation => !_dragMode;

        /// <summary>
        /// Read only when the handle is created. Later changes of click-through and no-activate are
        /// made by SetDragMode through SetWindowLong, because the handle is not recreated.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
                if (!_dragMode) cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        /// <summary>
        /// The size is set first so ApplyPosition computes edge offsets from the final Width and
        /// Height. When the monitor fails to start, the overlay is still shown and paints the admin
        /// message, and the method returns false.
        /// </summary>
        public bool StartOverlay(string position, int customX, int customY, int opacityPercent = 75, bool show1PercentLow = true)
        {
            _show1PercentLow = show1PercentLow;
            UpdateOverlaySize();

            _etwStarted = _monitor.Start();
            ApplyOpacity(opacityPercent);
            ApplyPosition(position, customX, customY);

            _refreshTimer.Start();
            if (!Visible) Show();
        
            ApplyPosition(position, customX, customY);

            return _etwStarted;
        }

        /// <summary>
        /// SetDragMode(false) restores click-through and raises DragModeChanged(false) even if drag
        /// mode was already off.
        /// </summary>
        public void StopOverlay()
        {
            _refreshTimer.Stop();
            _monitor.Stop();
            _etwStarted = false;
            SetDragMode(false);
            if (Visible) Hide();
        }

        /// <summary>
        /// The width switches between 270 and 264, so right-anchored and centred positions must be
        /// recomputed from the saved position values.
        /// </summary>
        public void SetShow1PercentLow(bool show)
        {
            _show1PercentLow = show;
            UpdateOverlaySize();
            ApplyPosition(_lastPosition, _lastCustomX, _lastCustomY);
            Invalidate();
        }

        /// <summary>
        /// This does nothing until the monitor has started or when the pid is not positive. The
        /// live process name is preferred; if the lookup returns empty, for example because the
        /// process has exited, the profile's ProcessNameWithoutExtension is used.
        /// </summary>
        public void BeginGameSession(GameProfile game, int pid)
        {
            if (!_etwStarted || pid <= 0) return;

            string processName = TryGetProcessName(pid) is var resolved && !string.IsNullOrWhiteSpace(resolved) ? resolved : game.ProcessNameWithoutExtension;
            _monitor.BeginSession(
                gameName: game.Name,
                executableName: game.ExecutableName,
                processName: processName,
                presetName: game.SelectedPreset,
                engineName: game.Engine.ToString(),
                pid: pid);
        }

        public FpsSessionSummary EndGameSession()
        {
            return _monitor.EndSession();
        }

        /// <summary>
        /// For example, 0 clamps to 5 and becomes 0.05, and 150 becomes 1.0. With 50 in drag mode
        /// the window shows 0.92.
        /// </summary>
        public void ApplyOpacity(int opacityPercent)
        {
            _targetOpacity = Math.Clamp(opacityPercent, 5, 100) / 100d;
            Opacity = _dragMode ? Math.Max(_targetOpacity, 0.92) : _targetOpacity;
        }

        /// <summary>
        /// Enabling clears the transparent and no-activate bits so the window receives mouse input
        /// and can be focused. Disabling sets them back. Without a handle, only _dragMode changes,
        /// and CreateParams picks it up when the handle is created. The event fires on every call,
        /// even when the mode is unchanged.
        /// </summary>
        public void SetDragMode(bool enabled)
        {
            _dragMode = enabled;
            if (IsHandleCreated)
            {
                int exStyle = GetWindowLong(Handle, GWL_EXSTYLE);
                if (enabled) exStyle &= ~(WS_EX_TRANSPARENT | WS_EX_NOACTIVATE);
                else exStyle |= WS_EX_TRANSPARENT | WS_EX_NOACTIVATE;
                SetWindowLong(Handle, GWL_EXSTYLE, exStyle);
            }
            
            Cursor = enabled ? Cursors.SizeAll : Cursors.Default;
            UpdateOverlaySize();
            Opacity = enabled ? Math.Max(_targetOpacity, 0.92) : _targetOpacity;
            Invalidate();
            DragModeChanged?.Invoke(enabled);
        }

        /// <summary>
        /// The position is not reapplied here, so a size change keeps the top-left corner where it
        /// is.
        /// </summary>
        private void UpdateOverlaySize()
        {
            if (_dragMode)
            {
                Size = new Size(242, 38);
                return;
            }
            Size = _show1PercentLow ? new Size(270, 34) : new Size(264, 34);
        }

        /// <summary>
        /// Named presets sit 16 px in from the primary screen's edges, and any unmatched string,
        /// including "Top Left", takes the default branch. For example, on 1920x1080 with Width
        /// 270, "Top Right" gives x = 1920 - 270 - 16 = 1634 and y = 16. "Custom" is clamped to the
        /// virtual screen instead of the primary one.
        /// </summary>
        public void ApplyPosition(string position, int customX, int customY)
        {
            _lastPosition = position;
            _lastCustomX = customX;
            _lastCustomY = customY;

            Rectangle screen = (Screen.PrimaryScreen != null ? Screen.PrimaryScreen.Bounds : new Rectangle(0, 0, 1920, 1080));
            Location = position switch
            {
                "Top Right" => new Point(screen.Right - Width - 16, screen.Top + 16),
                "Top Center" => new Point(screen.Left + (screen.Width - Width) / 2, screen.Top + 16),
                "Bottom Left" => new Point(screen.Left + 16, screen.Bottom - Height - 16),
                "Bottom Right" => new Point(screen.Right - Width - 16, screen.Bottom - Height - 16),
                "Custom" => ClampToVirtualScreen(customX, customY),
                _ => new Point(screen.Left + 16, screen.Top + 16)
            };
        }

        /// <summary>
        /// Math.Max keeps the upper bound at or above the lower one, which Math.Clamp requires,
        /// when the area is smaller than the window. For example, with a virtual screen 0..1920 and
        /// Width 270, x = 1800 becomes 1650 and x = -50 becomes 0.
        /// </summary>
        private Point ClampToVirtualScreen(int x, int y)
        {
            Rectangle vs = SystemInformation.VirtualScreen;
            int safeX = Math.Clamp(x, vs.Left, Math.Max(vs.Left, vs.Right - Width));
            int safeY = Math.Clamp(y, vs.Top, Math.Max(vs.Top, vs.Bottom - Height));
            return new Point(safeX, safeY);
        }

        // ticks timer to query foreground window & FPS stats
        private void RefreshTimer_Tick(object? sender, EventArgs e)
        {
            // The monitor target is updated on every tick even when the monitor has not started.
            // fgPid stays 0 when there is no foreground window, the pid is unknown, or the overlay
            // itself is in front; the previous target then remains.
            _tickCounter++;
            nint hwnd = GetForegroundWindow();
            int fgPid = 0;
            if (hwnd != IntPtr.Zero)
            {
                GetWindowThreadProcessId(hwnd, out uint pid);
                if (pid != 0 && (int)pid != _ownPid)
                {
                    fgPid = (int)pid;
                    _monitor.SetTargetProcessId(fgPid);
                }
            }

            if (_etwStarted)
            {
                var (fps, ms, onePercentLow) = _monitor.GetDetailedStats();
                _currentFps = fps;
                _currentMs = ms;
                _currentOnePercentLow = onePercentLow;

                // The modulo picks even ticks, so session checks run at half the refresh rate.
                if (_tickCounter % 2 == 0) // poll session state changes every ~500ms
                {
                    UpdateSessionTracking(hwnd, fgPid);
                }
            }

            // The overlay is repainted on every tick, even when the numbers have not changed.
            if (!TopMost) TopMost = true;
            Invalidate();
        }

        /// <summary>
        /// Order matters: a dead session is ended first so HasActiveSession is false before the
        /// start checks. The early return keeps a running session for the foreground process from
        /// being restarted.
        /// </summary>
        private void UpdateSessionTracking(nint fgHwnd, int fgPid)
        {
            // auto-exit guard
            if (_monitor.HasActiveSession)
            {
                if (!IsProcessAlive(_monitor.ActiveSessionPid, _monitor.ActiveSessionProcessName))
                {
                    var summary = _monitor.EndSession();
                    if (summary != null) SessionCompleted?.Invoke(summary);
                }
            }

            // start new auto-session?
            if (fgPid <= 0 || _monitor.ActiveSessionPid == fgPid) return;

            if (fgPid != _lastCheckedFgPid)
            {
                _lastCheckedFgPid = fgPid;
                _lastCheckedFgProcName = TryGetProcessName(fgPid);
            }

            // An empty name means the process could not be read, so no match is attempted.
            if (string.IsNullOrWhiteSpace(_lastCheckedFgProcName)) return;

            // 1) known registered game?
            var matchedGame = AppSettings.Current.Games.FirstOrDefault(g =>
                (!string.IsNullOrWhiteSpace(g.ProcessNameWithoutExtension) && g.ProcessNameWithoutExtension.Equals(_lastCheckedFgProcName, StringComparison.OrdinalIgnoreCase)) ||
                (!string.IsNullOrWhiteSpace(g.LaunchExecutablePath) && System.IO.Path.GetFileNameWithoutExtension(g.LaunchExecutablePath).Equals(_lastCheckedFgProcName, StringComparison.OrdinalIgnoreCase)));

            if (matchedGame != null)
            {
                // A registered game replaces any running session, including an auto-detected one,
                // and the replaced session's summary is raised first.
                if (_monitor.HasActiveSession)
                {
                    var previousSummary = _monitor.EndSession();
                    if (previousSummary != null) SessionCompleted?.Invoke(previousSummary);
                }
                BeginGameSession(matchedGame, fgPid);
                return;
            }

            // 2) unregistered, active, full screen game process? (catches untracked games!)
            if (!_monitor.HasActiveSession && _currentFps >= 10 && !NonGameProcesses.Contains(_lastCheckedFgProcName))
            {
                if (IsWindowFullscreen(fgHwnd) || _currentFps >= 20)
                {
                    // There is no GameProfile here, so the monitor is called directly, with an
                    // executable name formed by appending ".exe" to the process name.
                    _monitor.BeginSession(_lastCheckedFgProcName, _lastCheckedFgProcName + ".exe", _lastCheckedFgProcName, "Unlisted Game", "Detected Game", fgPid);
                }
            }
        }

        /// <summary>
        /// Any exception, such as the pid no longer existing, yields an empty string. Callers treat
        /// empty as unknown.
        /// </summary>
        private static string TryGetProcessName(int pid)
        {
            try
            {
                using Process p = Process.GetProcessById(pid);
                return p.ProcessName;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Alive means the exit code reads STILL_ACTIVE. Error 87 from OpenProcess means no such
        /// pid, so the process counts as dead. Other failures, including GetExitCodeProcess
        /// returning false after the handle is closed, fall through to the name check.
        /// </summary>
        private static bool IsProcessAlive(int pid, string processName)
        {
            if (pid <= 0) return false;
            nint hProc = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, (uint)pid);
            if (hProc != IntPtr.Zero)
            {
                try
                {
                    if (GetExitCodeProcess(hProc, out uint exitCode)) return exitCode == STILL_ACTIVE;
                }
                finally
                {
                    CloseHandle(hProc);
                }
            }
            else if (Marshal.GetLastWin32Error() == 87) return false; // Invalid parameter

            if (!string.IsNullOrWhiteSpace(processName))
            {
                Process[] procs = Process.GetProcessesByName(processName);
                bool found = false;
                foreach (var p in procs)
                {
                    // Reading Id can throw for a process that has exited, so errors are ignored.
                    // The loop does not break, so every Process object is disposed.
                    try { if (p.Id == pid) found = true; } catch { }
                    finally { p.Dispose(); }
                }
                return found;
            }
            return false;
        }

        /// <summary>
        /// Only the window size is compared with the monitor that holds it, allowing 2 px less in
        /// each dimension. On a 1920x1080 monitor, 1918x1080 counts as fullscreen and 1600x900 does
        /// not.
        /// </summary>
        private static bool IsWindowFullscreen(nint hwnd)
        {
            if (hwnd == IntPtr.Zero || !GetWindowRect(hwnd, out RECT rect)) return false;
            Rectangle screen = Screen.FromHandle(hwnd).Bounds;
            int width = rect.Right - rect.Left;
            int height = rect.Bottom - rect.Top;
            return width >= screen.Width - 2 && height >= screen.Height - 2;
        }

        /// <summary>
        /// Outside drag mode, clicks do nothing here.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!_dragMode) return;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Releasing capture and sending a caption click lets Windows run its own
                // window-move loop. SendMessage returns after the button is released, so the
                // Location reported next is where the window was dropped.
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                CustomPositionSaved?.Invoke(Location.X, Location.Y);
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // A right click saves the current spot and leaves drag mode.
                CustomPositionSaved?.Invoke(Location.X, Location.Y);
                SetDragMode(false);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            Rectangle rect = new(0, 0, Width - 1, Height - 1);
            using var path = ThemeModule.GetResponsiveRoundedPath(rect, 5);
            using var bg = new SolidBrush(ROPalette.BgDeep);
            g.FillPath(bg, path);

            // The accent is chosen in this order: drag mode, then monitor not started (crimson),
            // then at least 60 FPS (green), 30 to 59 (the middle color), and below 30, including
            // 0, crimson. For example, 45 FPS uses the middle color.
            Color accent = _dragMode ? ROPalette.AccentRustBright : (!_etwStarted ? ROPalette.AccentCrimson : (_currentFps >= 60 ? ROPalette.HudGreen : (_currentFps >= 30 ? Color.FromArgb(245, 158, 11) : ROPalette.AccentCrimson)));
            // The clip makes the 4 px bar follow the rounded corners, and restoring it keeps the
            // border drawn next from being clipped.
            var state = g.Save();
            g.SetClip(path);
            using var bar = new SolidBrush(accent);
            g.FillRectangle(bar, 0, 0, 4, Height);
            g.Restore(state);
            using var border = new Pen(_dragMode ? ROPalette.AccentRustBright : ROPalette.BorderSubtle, _dragMode ? 1.5f : 1f);
            g.DrawPath(border, path);

            if (_dragMode)
            {
                using var font = new Font("Segoe UI", 8.25f, FontStyle.Bold);
                ThemeModule.DrawText(g, "DRAG TO MOVE (RIGHT-CLICK TO LOCK)", font, new Rectangle(10, 0, Width - 14, Height), ROPalette.TextPrimary, TextFormatFlags.VerticalCenter);
                return;
            }

            if (!_etwStarted)
            {
                using var font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
                ThemeModule.DrawText(g, "FPS: ADMIN REQUIRED", font, new Rectangle(12, 0, Width - 16, Height), ROPalette.AccentCrimson, TextFormatFlags.VerticalCenter);
                return;
            }

            // A frame rate of 0 shows placeholders instead of "0 FPS" and a stale frame time.
            string fpsText = _currentFps > 0 ? $"{_currentFps} FPS" : "-- FPS";
            string msText = _currentFps > 0 ? $"{_currentMs:F1} ms" : "IDLE";

            using var mainFont = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            using var lowFont = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            using var msFont = new Font("Segoe UI", 8.25f, FontStyle.Regular);

            if (_show1PercentLow)
            {
                // A value appears only when both the frame rate and the 1% low are positive. It is
                // colored with the same 60 and 30 thresholds as the accent.
                string lowText = _currentFps > 0 && _currentOnePercentLow > 0 ? $"1% LOW: {_currentOnePercentLow}" : "1% LOW: --";
                Color lowColor = _currentFps > 0 && _currentOnePercentLow > 0 ? (_currentOnePercentLow >= 60 ? ROPalette.HudGreen : (_currentOnePercentLow >= 30 ? Color.FromArgb(245, 158, 11) : ROPalette.AccentCrimson)) : ROPalette.TextSecondary;

                // The column offsets 12, 88 and 192 fit the 270 px width, and the frame-time
                // column fills the rest: 270 - 202 = 68 px, right-aligned.
                ThemeModule.DrawText(g, fpsText, mainFont, new Rectangle(12, 0, 74, Height), accent, TextFormatFlags.VerticalCenter);
                ThemeModule.DrawText(g, lowText, lowFont, new Rectangle(88, 0, 102, Height), lowColor, TextFormatFlags.VerticalCenter);
                ThemeModule.DrawText(g, msText, msFont, new Rectangle(192, 0, Width - 202, Height), ROPalette.TextSecondary, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                // At the 264 px width, the frame-time column is 264 - 102 = 162 px wide, starting
                // at x = 94.
                ThemeModule.DrawText(g, fpsText, mainFont, new Rectangle(12, 0, 82, Height), accent, TextFormatFlags.VerticalCenter);
                ThemeModule.DrawText(g, msText, msFont, new Rectangle(94, 0, Width - 102, Height), ROPalette.TextSecondary, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer and monitor are disposed only on explicit disposal, not when called from a
            // finalizer.
            if (disposing)
            {
                _refreshTimer.Dispose();
                _monitor.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
