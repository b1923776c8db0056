/*
 * Drives real Windows Forms controls from tests. Show puts controls on a fixed form, and Pump runs
 * the message loop and rethrows any exception that the ThreadException handler from the static
 * constructor caught. Raise calls protected On... methods through reflection, and Paint uses it to
 * render OnPaint into a bitmap for Same, while ScreenPixel and Near check what reached the screen.
 * AnsweringMessageBoxes and WhenOpen start a UI-thread timer whose ticks run inside the modal loop
 * of a blocking call, so they can close or act on windows that call opens. EditorHost hands each
 * dialog or drop-down an editor shows to a test callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace talraLin.Tests
{
    /// <summary>
    /// Shows controls on a real form under Xvfb, raises the input events a user would cause, and
    /// answers the message boxes and dialogs the library opens.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Keeps only the first exception raised since the last Pump; later ones before that Pump
        /// are dropped.
        /// </summary>
        private static Exception _thrown;

        static Ui()
        {
            // An exception while a control paints or handles input fails the test at the next Pump.
            Application.ThreadException += (s, e) => { if (_thrown == null) _thrown = e.Exception; };
        }

        public static Form Show(params Control[] controls)
        {
            Form form = new Form();
            // A fixed size at the screen origin keeps the control coordinates used by ScreenPixel
            // the same from run to run.
            form.ClientSize = new Size(900, 600);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(0, 0);
            form.Controls.AddRange(controls);
            form.Show();
            form.Activate();
            // Pumping here lets the form process its pending show and paint messages before the
            // test touches it.
            Pump();
            return form;
        }

        public static void Pump()
        {
            // Five rounds of DoEvents with 10 ms sleeps, about 50 ms in all, also let messages
            // posted while earlier ones were handled get processed.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // The field is cleared before throwing, so one failure is reported once and the next
            // Pump starts clean; the original stays as the inner exception.
            Exception thrown = _thrown;
            _thrown = null;
            if (thrown != null) throw new Exception("thrown while the window system ran the controls", thrown);
        }

        /// <summary>
        /// Calls a control's protected On... method, as the window system would on user input.
        /// </summary>
        public static object Raise(object target, string method, params object[] args)
        {
            MethodInfo mi = null;
            // Walks from the runtime type up through its base types, looking only at methods each
            // type declares, so an override in the most derived type is found first and the search
            // stops at the first type with a match.
            for (Type t = target.GetType(); t != null && mi == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    // Overloads are told apart by parameter count and then by IsInstanceOfType,
                    // which is false for null, so a null argument never fits.
                    if (m.Name != method || ps.Length != args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        // For ref or out parameters the element type is compared; Invoke writes
                        // their new values back into args.
                        Type p = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
                        fits &= p.IsInstanceOfType(args[i]);
                    }
                    if (fits) { mi = m; break; }
                }
            }
            Assert.True(mi != null, method);
            try
            {
                return mi.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the exception the invoked method threw, with its own stack trace,
                // instead of the reflection wrapper; the bare throw after it is never reached.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static MouseEventArgs Mouse(MouseButtons button, int x, int y, int clicks = 1)
        {
            // Delta is always zero. For example, Mouse(MouseButtons.Left, 10, 20, 2) is a left
            // double click at 10,20 in control coordinates.
            return new MouseEventArgs(button, clicks, x, y, 0);
        }

        /// <summary>
        /// Runs the action while answering every message box it opens; returns their texts.
        /// </summary>
        public static List<string> AnsweringMessageBoxes(Action action)
        {
            List<string> texts = new List<string>();
            // A Windows Forms timer ticks through the message loop, so it keeps firing while the
            // action is blocked inside a message box's own modal loop.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in OpenForms())
                {
                    // Message boxes are recognised by their type name; the text is read before
                    // Close, giving one entry per box in the order they were seen.
                    if (f.GetType().Name.Contains("MessageBox"))
                    {
                        texts.Add(TextOf(f));
                        f.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Stopping in finally means no later tick can close forms that belong to another
                // test, even when the action throws.
                timer.Stop();
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>
        /// Runs the action; when a form of type T opens meanwhile (a modal dialog), acts on it once.
        /// </summary>
        public static void WhenOpen<T>(Action<T> act, Action run) where T : Form
        {
            // done makes act run at most once, even when several T forms are open or more ticks
            // arrive while act runs.
            bool done = false;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (T f in OpenForms().OfType<T>())
                {
                    if (done || !f.Visible) continue;
                    done = true;
                    act(f);
                    // A dialog that act left open is closed, which ends the modal call inside run.
                    if (f.Visible) f.Close();
                }
            };
            timer.Start();
            try
            {
                run();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            // Fails when no visible T was seen before run returned.
            Assert.True(done, typeof(T).Name + " opened");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single throws when no control, or more than one, has the
            // name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// What the control paints, through its own OnPaint.
        /// </summary>
        public static Bitmap Paint(Control c)
        {
            // The bitmap belongs to the caller; only OnPaint is called, so the control's
            // background painting is not part of the image.
            Bitmap bmp = new Bitmap(c.Width, c.Height);
            using (Graphics g = Graphics.FromImage(bmp))
                Raise(c, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, c.Width, c.Height)));
            return bmp;
        }

        public static bool Same(Bitmap a, Bitmap b, Rectangle area)
        {
            // Compares exact ARGB values pixel by pixel; an empty area returns true, and the area
            // must lie inside both bitmaps.
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        /// <summary>
        /// The colour the screen shows at a point of the control.
        /// </summary>
        public static Color ScreenPixel(Control c, int x, int y)
        {
            // Captures whatever is on screen at that point, so the form must be shown and pumped
            // and nothing may cover it.
            Point p = c.PointToScreen(new Point(x, y));
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
                return bmp.GetPixel(0, 0);
            }
        }

        public static bool Near(Color expected, Color actual)
        {
            // Alpha is ignored and each channel may differ by up to 8: (100,100,100) is near
            // (108,92,100) but not near (109,100,100).
            return Math.Abs(expected.R - actual.R) <= 8 && Math.Abs(expected.G - actual.G) <= 8 && Math.Abs(expected.B - actual.B) <= 8;
        }

        /// <summary>
        /// Runs tests/AppHost, a program beside the test assembly, and returns what it printed.
        /// </summary>
        public static string RunAppHost(string job)
        {
            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHost.exe");
            // Under Mono the program is started through mono with the quoted path as its first
            // argument; job is appended unquoted, so it may hold several arguments.
            bool mono = Type.GetType("Mono.Runtime") != null;
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + job);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                // Standard output is read to the end before waiting, so the child cannot block on
                // a full pipe while the test waits for it to exit.
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                // A non-zero exit code fails the test, showing both the output and the error
                // stream.
                Assert.True(p.ExitCode == 0, output + p.StandardError.ReadToEnd());
                return output;
            }
        }

        public static List<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            // A copy is returned so callers can close forms while they loop; closing a form
            // changes Application.OpenForms.
            foreach (Form f in Application.OpenForms) forms.Add(f);
            return forms;
        }

        private static string TextOf(Control c)
        {
            // A form's own caption is skipped; the private msgbox_text field, where present, and
            // the children's texts are appended in Controls order.
            string text = c is Form ? "" : c.Text;
            FieldInfo msg = c.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (msg != null) text += msg.GetValue(c);
            foreach (Control child in c.Controls) text += TextOf(child);
            return text;
        }
    }

    /// <summary>
    /// The design host's services for a UITypeEditor: it shows dialogs and drop-downs, letting the
    /// test act on them while they are open.
    /// </summary>
    class EditorHost : IServiceProvider, IWindowsFormsEditorService, ITypeDescriptorContext
    {
        /// <summary>
        /// Receives each dialog once it is shown, and each drop-down control.
        /// </summary>
        private readonly Action<Control> _act;
        private readonly object _instance;
        private readonly IContainer _container;

        public EditorHost(object instance, Action<Control> act, IContainer container = null)
        {
            _instance = instance;
            _act = act;
            _container = container;
        }

        public object GetService(Type serviceType)
        {
            // Only the editor service is offered; any other service request gets null.
            return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // Shown fires inside the modal loop of ShowDialog; a dialog that act leaves open is
            // closed, so ShowDialog returns the result act set, or Cancel.
            dialog.Shown += delegate { _act(dialog); if (dialog.Visible) dialog.Close(); };
            return dialog.ShowDialog();
        }

        public void DropDownControl(Control control)
        {
            // The drop-down is never shown: act gets the control directly, and the call returns
            // when act does.
            _act(control);
        }

        public void CloseDropDown()
        {
        }

        public IContainer Container { get { return _container; } }
        public object Instance { get { return _instance; } }
        public PropertyDescriptor PropertyDescriptor { get { return null; } }
        /// <summary>
        /// Returning true lets the editor go on to change the value.
        /// </summary>
        public bool OnComponentChanging() { return true; }
        public void OnComponentChanged() { }
    }
}
