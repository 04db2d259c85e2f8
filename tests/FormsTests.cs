using System;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    public class FormsTests
    {
        private static DataGridView ShowGrid(Form form, DataTable table)
        {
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
                Assert.True(PublicMetheds.SelectedRowFromGird(grid, "code", " B2 "));
                Assert.Equal(1, grid.Rows[1].Cells[0].Value);
                Assert.True(grid.Rows[1].Selected);
                Assert.Equal(0, grid.Rows[2].Cells[0].Value);
                Assert.False(grid.Rows[2].Selected);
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
                PublicMetheds.SetSelectedForGird(grid, 1);
                foreach (DataRow row in table.Rows)
                {
                    Assert.Equal(1, row["flag"]);
                }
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
                Assert.Same(picture, grid.Rows[0].Cells[0].FormattedValue);
            }
        }

        [Fact]
        public void CreateBarCodeSimpleDrawsTheTextOnWhite()
        {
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
            COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = (IntPtr)100, lpData = "scan 42", cbData = 8 };
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, lParam, false);
            Message copyData = Message.Create(IntPtr.Zero, 0x4A, IntPtr.Zero, lParam);
            Message setText = Message.Create(IntPtr.Zero, 0x0C, IntPtr.Zero, lParam);
            Assert.Equal("scan 42", cWinAPI.GetMessage(ref copyData));
            Assert.Equal("", cWinAPI.GetMessage(ref setText));
            Marshal.DestroyStructure(lParam, typeof(COPYDATASTRUCT));
            Marshal.FreeHGlobal(lParam);
        }
    }
}
