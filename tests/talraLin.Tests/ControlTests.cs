/*
 * Drives the library's WinForms controls in xUnit facts. Each test puts a control on a form with
 * Ui.Show, changes focus, raises protected handlers by name through Ui.Raise, and asserts on text,
 * values, events, visibility and pixels. In several tests a second plain TextBox gives focus
 * somewhere to go, and Ui.Pump is called after each focus change before anything is checked. Every
 * test disposes its form in finally, so a failed assertion does not leave a window open. RedPixels
 * reads the screen for the prompt colour, and Choosing answers a modal open-file dialog from a
 * timer.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using priviLia.RibbonTabStrip;
using Xunit;

namespace talraLin.Tests
{
    public class ControlTests
    {
        [Fact]
        public void ButtonTextBox_ShowsButtonWhileFocused_RaisesCmdClick_FormatsAndParsesBinding()
        {
            // The box is bound to a decimal column with format N2, so the stored 12.5 shows as
            // 12.50. The expected text assumes a culture that uses a period as its decimal
            // separator.
            DataTable t = new DataTable();
            t.Columns.Add("price", typeof(decimal));
            t.Rows.Add(12.5m);
            ButtonTextBox box = new ButtonTextBox { DataType = typeof(decimal), Format = "N2", NullText = "无", Size = new Size(120, 19) };
            TextBox other = new TextBox { Top = 40 };
            box.DataBindings.Add("Text", t, "price");
            Form form = Ui.Show(box, other);
            try
            {
                Assert.Equal("12.50", box.Text);

                // The button is expected to be visible only while the box has focus, and CmdClick
                // is expected to pass the box itself as sender.
                box.Focus();
                Ui.Pump();
                Assert.True(box.Button.Visible);
                object sender = null;
                box.CmdClick += (s, e) => sender = s;
                box.Button.PerformClick();
                Assert.Same(box, sender);
                other.Focus();
                Ui.Pump();
                Assert.False(box.Button.Visible);

                // text that is no number is not stored: the value stays and so does the focus
                box.Focus();
                Ui.Pump();
                box.Text = "abc";
                other.Focus();
                Ui.Pump();
                Assert.Equal(12.5m, t.Rows[0]["price"]);

                // Typing the NullText and writing the binding is expected to store DBNull.
                box.Text = "无";
                box.DataBindings["Text"].WriteValue();
                Assert.Equal(DBNull.Value, t.Rows[0]["price"]);
                // The column is set to a value first so that the change to DBNull comes from the
                // data side; the box is expected to show NullText for it.
                t.Rows[0]["price"] = 3m;
                t.Rows[0]["price"] = DBNull.Value;
                Assert.Equal("无", box.Text);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void JetTextBox_LimitsInputToItsType_ClearsOnLeave_ShowsPrompt_SelectsAllOnEnter()
        {
            // An Integer box with a red prompt, so RedPixels can tell whether the prompt is drawn.
            JetTextBox box = new JetTextBox { InputType = JetTextBox.EditType.Integer, PromptText = "数量", PromptForeColor = Color.Red, PromptFont = new Font(FontFamily.GenericSansSerif, 12f) };
            box.Size = new Size(150, 24);
            TextBox other = new TextBox { Top = 60 };
            Form form = Ui.Show(box, other);
            try
            {
                // Assigning text that is not an integer is expected to be refused, keeping the
                // earlier 12.
                box.Text = "12";
                box.Text = "1.5";
                Assert.Equal("12", box.Text);

                // With the caret after 12, a letter key press is expected to be blocked (Handled
                // true) and a digit to be let through.
                box.SelectionStart = 2;
                KeyPressEventArgs letter = new KeyPressEventArgs('a');
                Ui.Raise(box, "OnKeyPress", letter);
                Assert.True(letter.Handled);
                KeyPressEventArgs digit = new KeyPressEventArgs('3');
                Ui.Raise(box, "OnKeyPress", digit);
                Assert.False(digit.Handled);

                // Leaving and coming back is expected to select the whole text, the 2 characters
                // of 12. A lone minus sign is expected to be cleared on leave.
                other.Focus();
                Ui.Pump();
                box.Focus();
                Ui.Pump();
                Assert.Equal(2, box.SelectionLength);
                box.Text = "-";
                other.Focus();
                Ui.Pump();
                Assert.Equal("", box.Text);

                // In Decimal mode, a negative zero is expected to become 0 when the box is left.
                box.InputType = JetTextBox.EditType.Decimal;
                box.Text = "-0.00";
                Ui.Raise(box, "OnLeave", EventArgs.Empty);
                Assert.Equal("0", box.Text);
                // decimal takes a trailing sign
                box.Text = "0-";
                Ui.Raise(box, "OnLeave", EventArgs.Empty);
                Assert.Equal("0", box.Text);

                // Red pixels are expected while the box is empty and unfocused, and none once it
                // has focus. Each check follows a Refresh and a pump so the screen shows the
                // latest paint.
                box.Text = "";
                box.Refresh();
                Ui.Pump();
                Assert.True(RedPixels(box) > 0, "the prompt is drawn while empty and unfocused");
                box.Focus();
                Ui.Pump();
                box.Refresh();
                Ui.Pump();
                Assert.Equal(0, RedPixels(box));

                // Ctrl+V with text on the clipboard is expected to be reported as handled by
                // ProcessCmdKey.
                Clipboard.SetText("x");
                Assert.Equal(true, Ui.Raise(box, "ProcessCmdKey", new Message(), Keys.Control | Keys.V));
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// Counts the red pixels the control shows on the screen.
        /// </summary>
        private static int RedPixels(Control c)
        {
            // Reads the screen rather than rendering to a bitmap, so the form must be shown and
            // not covered by another window. The thresholds count strongly red pixels and tolerate
            // the lighter shades at anti-aliased glyph edges; every pixel is read with GetPixel.
            Rectangle rc = c.RectangleToScreen(c.ClientRectangle);
            using (Bitmap bmp = new Bitmap(rc.Width, rc.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(rc.Location, Point.Empty, rc.Size);
                int n = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        Color p = bmp.GetPixel(x, y);
                        if (p.R > 200 && p.G < 80 && p.B < 80) n++;
                    }
                return n;
            }
        }

        [Fact]
        public void DateTimePicker_ShowsNullValueForNull_FormatsDates_DeleteClears()
        {
            altaTecDateTimePicker picker = new altaTecDateTimePicker { NullValue = "请选择时间", Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd" };
            TextBox other = new TextBox { Top = 60 };
            Form form = Ui.Show(picker, other);
            try
            {
                // Assigning DBNull is expected to read back as null and to set the base
                // DateTimePicker's CustomFormat to the NullValue in single quotes, which a custom
                // format shows as literal text.
                picker.Value = DBNull.Value;
                Assert.Null(picker.Value);
                Assert.Equal("'请选择时间'", ((DateTimePicker)picker).CustomFormat);
                picker.Focus();
                Ui.Pump();
                other.Focus();

                // A real date is expected to restore the chosen yyyy-MM-dd format.
                picker.Value = new DateTime(2024, 3, 5);
                Assert.Equal(new DateTime(2024, 3, 5), picker.Value);
                Assert.Equal("yyyy-MM-dd", ((DateTimePicker)picker).CustomFormat);

                // Releasing Delete is expected to clear the value and raise ValueChanged at least
                // once.
                int changed = 0;
                picker.ValueChanged += (s, e) => changed++;
                Ui.Raise(picker, "OnKeyUp", new KeyEventArgs(Keys.Delete));
                Assert.Null(picker.Value);
                Assert.True(changed > 0);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void ExPictureBox_OpensWithinLimits_SavesByExtension_ClearsAndFollowsReadOnlyInItsMenu()
        {
            // A fresh folder under the temp path, named with a GUID, keeps this test's files
            // apart; finally removes it with its contents.
            string dir = Path.Combine(Path.GetTempPath(), "expic" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string png = Path.Combine(dir, "a.png");
            // A 300 by 200 white picture with a red vertical line at x 60, used to check limits,
            // saving and panning.
            using (Bitmap b = new Bitmap(300, 200))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    g.DrawLine(Pens.Red, 60, 0, 60, 199);
                }
                b.Save(png, ImageFormat.Png);
            }
            ExPictureBox box = new ExPictureBox { Size = new Size(100, 80) };
            Form form = Ui.Show(box);
            try
            {
                // MaxWidth 200 is below the picture's 300, so Open is expected to fail, load
                // nothing and show a message about the width limit, which AnsweringMessageBoxes
                // collects.
                box.MaxWidth = 200;
                bool opened = true;
                var shown = Ui.AnsweringMessageBoxes(() => opened = box.Open(png));
                Assert.False(opened);
                Assert.Null(box.Image);
                Assert.Contains(shown, s => s.Contains("宽度限制"));

                // A limit equal to the width is accepted, and a missing file is expected to fail.
                box.MaxWidth = 300;
                Assert.True(box.Open(png));
                // Mono's PictureBox loads ImageLocation again, in the background.
                for (int i = 0; i < 100 && box.Image.Width != 300; i++) Ui.Pump();
                Assert.Equal(new Size(300, 200), box.Image.Size);
                Assert.False(box.Open(Path.Combine(dir, "none.png")));

                // The saved format is expected to follow the extension: .bmp yields a BMP file,
                // and an unknown .txt extension is refused.
                Assert.True(box.SaveAs(Path.Combine(dir, "b.bmp")));
                using (Image bmp = Image.FromFile(Path.Combine(dir, "b.bmp")))
                    Assert.Equal(ImageFormat.Bmp, bmp.RawFormat);
                Assert.False(box.SaveAs(Path.Combine(dir, "b.txt")));

                // dragging 30 pixels left pans the large image: its red line at x 60 moves to x 30
                using (Bitmap before = Ui.Paint(box)) Assert.Equal(Color.Red.ToArgb(), before.GetPixel(60, 10).ToArgb());
                Ui.Raise(box, "OnMouseDown", Ui.Mouse(MouseButtons.Left, 50, 40));
                Ui.Raise(box, "OnMouseMove", Ui.Mouse(MouseButtons.Left, 20, 40));
                Ui.Raise(box, "OnMouseUp", Ui.Mouse(MouseButtons.Left, 20, 40));
                using (Bitmap after = Ui.Paint(box))
                {
                    Assert.Equal(Color.Red.ToArgb(), after.GetPixel(30, 10).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), after.GetPixel(60, 10).ToArgb());
                }
                // repainting a part of the box draws that part of the panned image, at its scale
                using (Bitmap part = new Bitmap(box.Width, box.Height))
                {
                    // The clip rectangle covers x 20 to 40, which holds the panned line at 30.
                    using (Graphics g = Graphics.FromImage(part))
                        Ui.Raise(box, "OnPaint", new PaintEventArgs(g, new Rectangle(20, 0, 20, 20)));
                    Assert.Equal(Color.Red.ToArgb(), part.GetPixel(30, 10).ToArgb());
                }

                // With both switches off, the choose, save and delete items are expected to be
                // disabled; the zoom-mode item is not checked.
                box.ReadOnly = true;
                box.CanDownLoad = false;
                ContextMenuStrip menu = box.ContextMenuStrip;
                menu.Show(box, new Point(5, 5));
                Ui.Pump();
                Assert.Equal(new[] { "选择...", "缩放模式", "另存为...", "删除" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
                Assert.False(menu.Items[0].Enabled);
                Assert.False(menu.Items[2].Enabled);
                Assert.False(menu.Items[3].Enabled);
                menu.Close();

                // choosing a file that is no image from the menu says so and keeps the picture
                string bad = Path.Combine(dir, "bad.png");
                File.WriteAllText(bad, "no image");
                // ReadOnly is turned off again so that the choose item can run.
                box.ReadOnly = false;
                Image kept = box.Image;
                shown = Ui.AnsweringMessageBoxes(() => Choosing(box, bad, () => menu.Items[0].PerformClick()));
                Assert.Contains(shown, s => s.Contains("不是有效的图片"));
                Assert.Same(kept, box.Image);

                box.Clear();
                Assert.Null(box.Image);
            }
            finally
            {
                form.Dispose();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs the action while answering the box's open-file dialog with the file, as a user
        /// types its name and presses Open (the fields are those of Mono's dialog).
        /// </summary>
        private static void Choosing(ExPictureBox box, string file, Action run)
        {
            // Reaches the box's private openFileDialog, and the dialog's private form, file-name
            // box and Open button, through reflection. A renamed field makes GetField return null,
            // so the test fails with an exception.
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            object dialog = typeof(ExPictureBox).GetField("openFileDialog", flags).GetValue(box);
            Func<string, object> part = name => typeof(FileDialog).GetField(name, flags).GetValue(dialog);
            bool done = false;
            // A WinForms timer ticks on the UI thread, so it keeps firing while run() is blocked
            // in the modal dialog. It acts only once the dialog form is visible, and done stops a
            // second answer.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                if (done || !((Form)part("form")).Visible) return;
                done = true;
                ((ComboBox)part("fileNameComboBox")).Text = file;
                ((Button)part("openSaveButton")).PerformClick();
            };
            timer.Start();
            try
            {
                run();
            }
            finally
            {
                timer.Dispose();
            }
            // Fails if run() returned without the dialog ever being shown and answered.
            Assert.True(done, "the open-file dialog was answered");
        }

        [Fact]
        public void SampleChart_BeforeEditCancels_DoubleClickRunsTheDrawingProgramAndEndsTheEdit()
        {
            SampleChart chart = new SampleChart { Size = new Size(120, 80) };
            Form form = Ui.Show(chart);
            try
            {
                bool ended = false;
                // The BeforeEdit handler sets the cancel flag, so the double click (click count 2)
                // is expected never to reach the end of the edit.
                chart.OnBeforeEdit += delegate(object s, ref bool c) { c = true; };
                chart.OnEndEdite += (s, e) => ended = true;
                Ui.Raise(chart, "OnMouseDoubleClick", Ui.Mouse(MouseButtons.Left, 5, 5, 2));
                Assert.False(ended);
            }
            finally
            {
                form.Dispose();
            }

            // SampleChart starts the drawing program from the program's own folder. Under Mono,
            // Process.Start drops the backslashes of the Windows paths it passes, so the drawing
            // program writes its files elsewhere and no data file comes back: these events come
            // from SampleChart's "data file gone" branch, not from loading a picture.
            string output = Ui.RunAppHost("SampleChart");
            Assert.Contains("changed", output);
            Assert.Contains("ended", output);
        }

        [Fact]
        public void WaitProcess_ShowsItsWindowWithTheMessageOverTheControl_AndClosesIt()
        {
            DataGridView grid = new DataGridView { Size = new Size(400, 300) };
            Form form = Ui.Show(grid);
            try
            {
                // WaitShow may return before the window is up, so the test pumps up to 200 times,
                // looking for a visible WaitingForm among the open forms.
                WaitProcess wp = new WaitProcess(grid);
                wp.WaitShow("导出中...");
                WaitingForm shown = null;
                for (int i = 0; i < 200 && shown == null; i++)
                {
                    Ui.Pump();
                    shown = Ui.OpenForms().OfType<WaitingForm>().FirstOrDefault(f => f.Visible);
                }
                Assert.NotNull(shown);
                Assert.Equal("导出中...", shown.Msg);
                // WaitClose is expected to dispose the window, which is polled the same way.
                wp.WaitClose();
                for (int i = 0; i < 200 && !shown.IsDisposed; i++) Ui.Pump();
                Assert.True(shown.IsDisposed);

                // a close that comes before the window is up leaves no window
                wp = new WaitProcess(grid);
                wp.WaitShow("导出中...");
                wp.WaitClose();
                // The 40 pumps give a window that is still starting a chance to appear before the
                // check.
                for (int i = 0; i < 40; i++) Ui.Pump();
                Assert.DoesNotContain(Ui.OpenForms(), f => f is WaitingForm && f.Visible);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void CaptionPanel_ClickOnTheCaptionImageCollapsesAndExpands()
        {
            CaptionPanel panel = new CaptionPanel();
            // The properties are set between BeginInit and EndInit, the ISupportInitialize pattern
            // for setting several properties together.
            panel.BeginInit();
            panel.Caption = "标题";
            panel.CanCollapse = true;
            panel.EndInit();
            Form form = Ui.Show(panel);
            try
            {
                int height = panel.Height;
                CaptionLable caption = panel.Controls.OfType<CaptionLable>().Single();
                Assert.Equal("标题", caption.Caption);
                System.Collections.Generic.List<bool> raised = new System.Collections.Generic.List<bool>();
                panel.CollaspeChanged += (cp, collapsed) => raised.Add(collapsed);

                // A click at x 200 is outside the caption image and is expected to do nothing; a
                // click at 5, 8 lands on the image and toggles.
                Ui.Raise(caption, "OnMouseClick", Ui.Mouse(MouseButtons.Left, 200, 5));
                Assert.Empty(raised);
                Ui.Raise(caption, "OnMouseClick", Ui.Mouse(MouseButtons.Left, 5, 8));
                Assert.True(panel.Collapsed);
                // Collapsed, the panel is expected to shrink to the caption bar plus 6 pixels, and
                // expanding restores the earlier height. CollaspeChanged reports true and then
                // false.
                Assert.Equal(caption.Height + 6, panel.Height);
                Ui.Raise(caption, "OnMouseClick", Ui.Mouse(MouseButtons.Left, 5, 8));
                Assert.False(panel.Collapsed);
                Assert.Equal(height, panel.Height);
                Assert.Equal(new[] { true, false }, raised.ToArray());

                // With CanCollapse off, a click on the image is expected to leave the panel
                // expanded.
                panel.CanCollapse = false;
                Ui.Raise(caption, "OnMouseClick", Ui.Mouse(MouseButtons.Left, 5, 8));
                Assert.False(panel.Collapsed);

                // the caption's image and background, set on the panel, reach the caption bar
                Bitmap image = new Bitmap(16, 16), back = new Bitmap(8, 8);
                panel.CaptionImage = image;
                panel.CaptionBackGround = back;
                Assert.Same(image, caption.CaptionImage);
                Assert.Same(back, caption.BackgroundImage);
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void TabStrip_PickingATabShowsItsPage()
        {
            TabStrip strip = new TabStrip();
            // Two tab buttons and two pages, with both pages added to the switcher before the
            // strip is linked.
            strip.Items.AddRange(new ToolStripItem[] { new ToolStripButton("一"), new ToolStripButton("二") });
            TabPageSwitcher switcher = new TabPageSwitcher { Top = 40, Size = new Size(200, 100) };
            Panel page1 = new Panel(), page2 = new Panel();
            switcher.Controls.Add(page1);
            switcher.Controls.Add(page2);
            switcher.TabStrip = strip;
            Form form = Ui.Show(strip, switcher);
            try
            {
                // Linking is expected to show the first page, hide the second and dock the pages
                // to fill.
                Assert.True(page1.Visible);
                Assert.False(page2.Visible);
                Assert.Equal(DockStyle.Fill, page2.Dock);
                // Raising ItemClicked for the second button is expected to select and check it,
                // uncheck the first and swap which page is visible.
                Ui.Raise(strip, "OnItemClicked", new ToolStripItemClickedEventArgs(strip.Items[1]));
                Assert.Same(strip.Items[1], strip.SelectedTab);
                Assert.True(((ToolStripButton)strip.Items[1]).Checked);
                Assert.False(((ToolStripButton)strip.Items[0]).Checked);
                Assert.False(page1.Visible);
                Assert.True(page2.Visible);
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
