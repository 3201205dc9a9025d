using System.Reflection;
using System.Runtime.ExceptionServices;

namespace FenvaBex.Tests;

/// <summary>
/// Runs WinForms code on one STA thread and stands in for the user: clicks and keys go through
/// the controls' own message handling, and the modal windows the code opens are answered in turn.
/// </summary>
internal static class Ui
{
    private static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)!;

    /// <summary>
    /// One UI thread for the whole run, as in the program: Mono's WindowsFormsSynchronizationContext
    /// posts every await continuation to the thread that first used it.
    /// </summary>
    private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = StartUiThread();

    private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
    {
        var work = new System.Collections.Concurrent.BlockingCollection<Action>();
        var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    public static void Run(Action body)
    {
        Exception? error = null;
        using var done = new ManualResetEventSlim();
        Work.Add(() => { try { body(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
        done.Wait();
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Runs on an STA thread of its own, for a test whose window ends its message loop with
    /// Application.Exit: under Mono that leaves the thread's timers dead for later windows. Await
    /// continuations go to this thread meanwhile (Mono keeps one static marshalling control).
    /// </summary>
    public static void RunAlone(Action body)
    {
        var invokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static)!;
        object? shared = invokeControl.GetValue(null);
        Exception? error = null;
        var thread = new Thread(() =>
        {
            var marshal = new Control();
            marshal.CreateControl();
            invokeControl.SetValue(null, marshal);
            try { body(); } catch (Exception ex) { error = ex; } finally { invokeControl.SetValue(null, shared); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Shows the form modally and runs the script once it is on screen; each window that opens
    /// meanwhile goes to the next of the modals. The form is closed afterwards if still open.
    /// </summary>
    public static DialogResult Show(Form form, Action script, params Action<Form>[] modals)
    {
        var pending = new Queue<Action<Form>>(modals);
        var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>()) { form };
        Exception? error = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            foreach (var f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || !seen.Add(f)) continue;
                // A window nobody expected, or an answer that throws, fails the test instead of hanging it.
                try { (pending.Count > 0 ? pending.Dequeue() : _ => throw new InvalidOperationException("Unexpected window: " + f.Text))(f); }
                catch (Exception ex) { error ??= ex; f.Close(); }
            }
        };
        bool started = false;
        // Mono raises Shown again each time a hidden form is shown again (e.g. back from the tray).
        form.Shown += (_, _) =>
        {
            if (started) return;
            started = true;
            timer.Start();
            try { script(); } catch (Exception ex) { error ??= ex; }
            timer.Stop();
            if (form.Visible) form.Close();
        };
        var result = form.ShowDialog();
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        Assert.Empty(pending);
        return result;
    }

    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner);

    public static IEnumerable<Control> All(Control root) =>
        root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    public static Action<Form> Press(string text) =>
        f => All(f).OfType<Button>().Single(b => b.Text.Replace("&", "") == text).PerformClick();

    /// <summary>Answers Mono's open or save file dialog with the given path.</summary>
    public static Action<Form> PickFile(string path) => f =>
    {
        All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        All(f).OfType<Button>().First(b => b.Text.Replace("&", "") is "Open" or "Save").PerformClick();
    };

    /// <summary>Answers Mono's folder browser with the given folder, as if picked in its tree.</summary>
    public static Action<Form> PickFolder(string path) => f =>
    {
        var owner = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(f);
        ((FolderBrowserDialog)owner).SelectedPath = path;
        Press("OK")(f);
    };

    public static void Click(Control control, Point? at = null)
    {
        var p = at ?? new Point(control.Width / 2, control.Height / 2);
        Send(control, 0x201, 1, (p.Y << 16) | p.X); // WM_LBUTTONDOWN
        Send(control, 0x202, 0, (p.Y << 16) | p.X); // WM_LBUTTONUP
    }

    /// <summary>Presses the left button at one point, moves to the other and releases it there.</summary>
    public static void Drag(Control control, Point from, Point to)
    {
        Send(control, 0x201, 1, (from.Y << 16) | from.X); // WM_LBUTTONDOWN
        Send(control, 0x200, 1, (to.Y << 16) | to.X);     // WM_MOUSEMOVE, left button held
        Send(control, 0x202, 0, (to.Y << 16) | to.X);     // WM_LBUTTONUP
    }

    /// <summary>Focuses the control and types the text into whatever then holds the focus.</summary>
    public static void Type(Control control, string text)
    {
        control.Focus();
        var target = control.Focused ? control : All(control).First(c => c.Focused);
        foreach (char ch in text) Send(target, 0x102, ch, 1); // WM_CHAR
    }

    private static void Send(Control c, int msg, int wParam, int lParam) =>
        WndProc.Invoke(c, new object[] { Message.Create(c.Handle, msg, (IntPtr)wParam, (IntPtr)lParam) });
}
