using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    /// <summary>
    /// The form tests run one at a time: those that type keys need the focus, which openbox, the
    /// window manager of the test display, gives to the newest window.
    /// </summary>
    public class FormsTests
    {
        /// <summary>
        /// Runs the form in its own message loop, as a program does, and steps beside it on another
        /// thread; then closes the form and rethrows what the steps threw.
        /// </summary>
        private static void RunForm(Form form, Action steps)
        {
            // The worker thread writes this and the test thread reads it after Application.Run
            // returns. The write happens before the Close is queued, so it is in place by then.
            ExceptionDispatchInfo failure = null;
            // Starting the steps on Shown means the handle exists and the form is visible. Invoke,
            // BeginInvoke and focus checks all need that.
            form.Shown += (s, e) => new Thread(() =>
            {
                try
                {
                    steps();
                }
                catch (Exception ex)
                {
                    failure = ExceptionDispatchInfo.Capture(ex);
                }
                // Close is queued on the form's thread whether or not the steps threw. That ends
                // Application.Run; without it the test would never return.
                form.BeginInvoke((Action)form.Close);
            }).Start();
            Application.Run(form);
            if (failure != null)
            {
                // Throw keeps the original stack trace, so an Assert that failed inside the steps
                // shows as the test's own failure.
                failure.Throw();
            }
        }

        /// <summary>
        /// Asks on the form's thread until check holds, for five seconds at most.
        /// </summary>
        private static bool Until(Form form, Func<bool> check)
        {
            // Fifty tries with a 100 ms sleep between them give the five seconds. Each check runs
            // through Invoke, on the thread that owns the controls.
            for (int i = 0; i < 50; i++)
            {
                if ((bool)form.Invoke(check))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        private static DataGridView ShowGrid(Form form, DataTable table)
        {
            // With AutoGenerateColumns off, the grid keeps only the two columns added here. With
            // AllowUserToAddRows off, Rows holds only the table's rows, with no blank line for new
            // input.
            DataGridView grid = new DataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false };
            grid.Columns.Add("selected", "");
            grid.Columns.Add("code", "Code");
            form.Controls.Add(grid);
            form.Show();
            PublicMetheds.ShowGridData(grid, table);
            return grid;
        }

        private static DataTable Table()
        {
            // Two rows share B2, to show that only the first match is marked.
            DataTable table = new DataTable();
            table.Columns.Add("flag", typeof(int));
            table.Columns.Add("code", typeof(string));
            table.Rows.Add(0, "A1");
            table.Rows.Add(0, "B2");
            table.Rows.Add(0, "B2");
            return table;
        }

        [Fact]
        public void ShowGridDataBindsTheColumnsByPositionReadOnly()
        {
            using (Form form = new Form())
            {
                DataGridView grid = ShowGrid(form, Table());
                // Columns bind to the table's columns by position: grid column 0 to flag and
                // column 1 to code, whatever the grid's own column names are.
                Assert.Equal("flag", grid.Columns[0].DataPropertyName);
                Assert.Equal("code", grid.Columns[1].DataPropertyName);
                Assert.True(grid.ReadOnly);
                Assert.Equal("B2", grid.Rows[1].Cells[1].Value);
            }
        }

        [Fact]
        public void SelectedRowFromGirdMarksAndSelectsTheFirstMatchingRow()
        {
            using (Form form = new Form())
            {
                DataGridView grid = ShowGrid(form, Table());
                grid.ClearSelection();
                // The search text has spaces around it and still matches. The matched row gets 1
                // in column 0 and is selected, while the later duplicate stays at 0 and
                // unselected.
                Assert.True(PublicMetheds.SelectedRowFromGird(grid, "code", " B2 "));
                Assert.Equal(1, grid.Rows[1].Cells[0].Value);
                Assert.True(grid.Rows[1].Selected);
                Assert.Equal(0, grid.Rows[2].Cells[0].Value);
                Assert.False(grid.Rows[2].Selected);
                Assert.False(PublicMetheds.SelectedRowFromGird(grid, "code", "C3"));
                // With the new-row line back on, the blank row at the end must not count as a
                // match.
                grid.AllowUserToAddRows = true;
                Assert.False(PublicMetheds.SelectedRowFromGird(grid, "code", "C3"));
            }
        }

        [Fact]
        public void SetSelectedForGirdSetsColumnZeroOfEveryRowAndClearDataEmptiesTheTable()
        {
            using (Form form = new Form())
            {
                DataTable table = Table();
                DataGridView grid = ShowGrid(form, table);
                // Values set in column 0 through the grid land in the bound DataTable, so every
                // row's flag reads 1 there.
                PublicMetheds.SetSelectedForGird(grid, 1);
                foreach (DataRow row in table.Rows)
                {
                    Assert.Equal(1, row["flag"]);
                }
                // ClearData empties the bound table itself.
                PublicMetheds.ClearData(grid);
                Assert.Empty(table.Rows);
            }
        }

        [Fact]
        public void CloseFromsClosesAndDisposesEachForm()
        {
            Form first = new Form(), second = new Form();
            int closed = 0;
            first.FormClosed += (s, e) => closed++;
            second.FormClosed += (s, e) => closed++;
            first.Show();
            second.Show();
            // One call raises FormClosed on both forms and leaves both disposed.
            PublicMetheds.CloseFroms(new[] { first, second });
            Assert.Equal(2, closed);
            Assert.True(first.IsDisposed && second.IsDisposed);
        }

        [Fact]
        public void ADataGridViewProgressColumnShowsABitmap()
        {
            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView();
                grid.Columns.Add(new DataGridViewProgressColumn());
                form.Controls.Add(grid);
                form.Show();
                Bitmap picture = new Bitmap(4, 4);
                grid.Rows.Add(picture);
                // FormattedValue is the very Bitmap that was stored, not a string or another
                // image.
                Assert.Same(picture, grid.Rows[0].Cells[0].FormattedValue);
            }
        }

        [Fact]
        public void CreateBarCodeSimpleDrawsTheTextOnWhite()
        {
            // The image is wider than tall and white at the corner. Somewhere it has a pixel with
            // brightness under 0.5, where the text is drawn.
            Bitmap image = CreateBarcodeImage.createBarCodeSimple("A1");
            Assert.True(image.Width > image.Height && image.Height > 0);
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());
            bool dark = false;
            for (int x = 0; x < image.Width && !dark; x++)
            {
                for (int y = 0; y < image.Height && !dark; y++)
                {
                    dark = image.GetPixel(x, y).GetBrightness() < 0.5;
                }
            }
            Assert.True(dark);
        }

        [Fact]
        public void GetMessageReadsTheTextOfACopyDataMessageOnly()
        {
            // cbData is the text length plus one: "scan 42" is 7 characters, so 8.
            COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = (IntPtr)100, lpData = "scan 42", cbData = 8 };
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, lParam, false);
            // The same lParam goes with both messages, so only the message number differs.
            // GetMessage gives the text for the copy-data number and an empty string for the
            // other.
            Message copyData = Message.Create(IntPtr.Zero, 0x4A, IntPtr.Zero, lParam);
            Message setText = Message.Create(IntPtr.Zero, 0x0C, IntPtr.Zero, lParam);
            Assert.Equal("scan 42", cWinAPI.GetMessage(ref copyData));
            Assert.Equal("", cWinAPI.GetMessage(ref setText));
            // DestroyStructure frees the unmanaged copy of the string that StructureToPtr made.
            // Only then is the block itself freed.
            Marshal.DestroyStructure(lParam, typeof(COPYDATASTRUCT));
            Marshal.FreeHGlobal(lParam);
        }

        [Fact]
        public void SendTabKeyMovesTheFocusOnEnterOnly()
        {
            using (Form form = new Form())
            {
                TextBox first = new TextBox(), second = new TextBox { Top = 30 };
                // SendTabKey gets the character of each key pressed in the first box. "a" leaves
                // the focus where it is, while Enter moves it to the second box.
                first.KeyPress += (s, e) => PublicMetheds.SendTabKey(e.KeyChar);
                form.Controls.AddRange(new Control[] { first, second });
                RunForm(form, () =>
                {
                    Assert.True(Until(form, () => Form.ActiveForm == form && first.Focused));
                    form.Invoke((Action)(() => SendKeys.Send("a")));
                    Assert.True(Until(form, () => first.Text == "a"));
                    // The pause gives any focus change from the "a" keystroke time to happen
                    // before focus is checked again.
                    Thread.Sleep(300);
                    Assert.True(Until(form, () => first.Focused));
                    form.Invoke((Action)(() => SendKeys.Send("{ENTER}")));
                    Assert.True(Until(form, () => second.Focused));
                });
            }
        }

        [Fact]
        public void InputKeyTypesAIntoTheFocusedTextBox()
        {
            using (Form form = new Form())
            {
                TextBox box = new TextBox();
                form.Controls.Add(box);
                RunForm(form, () =>
                {
                    Assert.True(Until(form, () => Form.ActiveForm == form && box.Focused));
                    // InputKey acts on whatever holds the focus, so the box must be active and
                    // focused first. The character that appears is "a".
                    cKeyboard.InputKey();
                    Assert.True(Until(form, () => box.Text == "a"));
                });
            }
        }

        [Fact]
        public void CWinAPIFindsRetitlesAndSendsDataToAShownForm()
        {
            using (Form form = new Form { Text = "Calnelia station" })
            {
                RunForm(form, () =>
                {
                    int handle = 0;
                    // FindWindowEx takes only a title and returns the handle as an int, or 0 when
                    // no window has that title. Polling waits until the window is mapped.
                    Assert.True(Until(form, () => (handle = cWinAPI.FindWindowEx("Calnelia station")) != 0));
                    Assert.Equal(0, cWinAPI.FindWindowEx("No such window"));
                    // SetWindowText, and SendTextToWindow below, both retitle the window. Each is
                    // checked by finding the same handle under the new title.
                    Assert.True(cWinAPI.SetWindowText(handle, "Calnelia renamed"));
                    Assert.Equal(handle, cWinAPI.FindWindowEx("Calnelia renamed"));
                    cWinAPI.SendTextToWindow((IntPtr)handle, "Calnelia again");
                    Assert.Equal(handle, cWinAPI.FindWindowEx("Calnelia again"));
                    // With parent 0, the second argument is matched as a class name: "Mono" finds
                    // a window and a made-up name gives 0.
                    Assert.NotEqual(0, cWinAPI.FindChildWindow(0, "Mono"));
                    Assert.Equal(0, cWinAPI.FindChildWindow(0, "NoSuchClass"));
                    cWinAPI.SendMessageToForm(handle, "scan 42");
                    // xprop prints the window's WM_COPYDATA property, which is where
                    // SendMessageToForm's text appears on this display.
                    Process xprop = Process.Start(new ProcessStartInfo("xprop", "-id " + handle + " WM_COPYDATA")
                        { UseShellExecute = false, RedirectStandardOutput = true });
                    Assert.Equal("WM_COPYDATA(STRING) = \"scan 42\"", xprop.StandardOutput.ReadToEnd().Trim());
                });
            }
        }
    }
}
