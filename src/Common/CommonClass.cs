/*
 * Builds and styles the grids of the member and invite lists, and supplies the pictures and
 * shortened texts shown in them. SetGridView and SetGridViewEx both go through AddColumns, which
 * turns each DataTable column into a grid column by its type and name; each then adjusts widths or
 * visibility by column index. SetWidth rescales the member-list columns by position from
 * memberWidths, so it relies on the column order that AddColumns produced from the member table.
 * MeragHeader draws with the Graphics of a paint event, over header cells the grid has already
 * laid out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TorreLor.Client.Properties;
using TorreLor.Client.Util;
using TorreLor.Model;

namespace TorreLor.Client.Common
{
    /// <summary>Member lists of the invite and member windows: grid columns, header, images and texts.</summary>
    public static class CommonClass
    {
        /// <summary>
        /// Base widths of the member-list columns by position; a 0 leaves that column untouched,
        /// e.g. with factor 1.5 column 3 goes from 150 to 225 while columns 0 and 8 keep their
        /// width.
        /// </summary>
        private static readonly int[] memberWidths = { 0, 30, 30, 150, 140, 120, 65, 65, 0 };

        /// <summary>The user's picture from its address, or the default picture for the sex when there is none.</summary>
        public static Image GetUserImg(string user_img, string sex)
        {
            // Only a non-empty address is fetched; any failure, such as a bad address, a timeout
            // or data that is not an image, falls through to the default picture.
            if (!string.IsNullOrEmpty(user_img))
            {
                try
                {
                    // The request blocks the calling thread for up to 5000 ms.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(user_img);
                    request.Timeout = 5000;
                    using (WebResponse response = request.GetResponse())
                    using (Stream s = response.GetResponseStream())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The body is copied into memory and wrapped in a new Bitmap because an
                        // Image read from a stream needs that stream to stay open; the copy lets
                        // every stream here be disposed.
                        s.CopyTo(ms);
                        ms.Position = 0;
                        return new Bitmap(Image.FromStream(ms));
                    }
                }
                catch (Exception)
                {
                }
            }
            // Without a usable address, ToolUtils.IsWoman chooses which built-in resource picture
            // is returned.
            return ToolUtils.IsWoman(sex) ? Resources.woman20 : Resources.man20;
        }

        /// <summary>The text cut to length characters, "..." marking a cut.</summary>
        public static string GetSubstring(string name, int length)
        {
            // Null becomes an empty string, and a text no longer than length comes back unchanged;
            // e.g. "abcdef" with length 4 gives "abcd...", so a cut result is three characters
            // longer than length.
            if (name == null || name.Length <= length) return name ?? "";
            return name.Substring(0, length) + "...";
        }

        /// <summary>The e-mail address for a label: "-" when empty, the name part cut when long.</summary>
        public static string GetEmail(string email)
        {
            // An empty address shows "-".
            if (string.IsNullOrEmpty(email)) return "-";
            int at = email.IndexOf('@');
            // Addresses up to 30 characters, or without '@', are kept whole; longer ones keep the
            // whole domain and cut the name to 30 minus the domain length, e.g. a 25-character
            // name plus "@example.com" (37 in all) keeps 18 name characters, then "..." and the
            // domain.
            return email.Length <= 30 || at < 0 ? email : GetSubstring(email.Substring(0, at), 30 - (email.Length - at)) + email.Substring(at);
        }

        /// <summary>The image scaled by factorWidth; null stays null.</summary>
        public static Bitmap KiResizeImage(Image image, double factorWidth)
        {
            if (image == null) return null;
            // Each side is scaled and truncated, with a floor of 1 pixel so the Bitmap gets a
            // valid size; e.g. 40x30 at 0.5 becomes 20x15, and at 0.01 becomes 1x1.
            int w = Math.Max(1, (int)(image.Width * factorWidth)), h = Math.Max(1, (int)(image.Height * factorWidth));
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, w, h);
            }
            // The caller owns the new Bitmap; the source image is left as it was.
            return bmp;
        }

        /// <summary>
        /// Centres header and cell text, gives selected cells a fixed light background with black
        /// text, and stops the user from deleting rows.
        /// </summary>
        public static void SetDataGridViewStyle(DataGridView dgv)
        {
            dgv.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(232, 238, 247);
            dgv.DefaultCellStyle.SelectionForeColor = Color.Black;
            dgv.AllowUserToDeleteRows = false;
        }

        /// <summary>Columns of the invite list: hidden id, tick, name, hover picture, hidden workspace id.</summary>
        public static void SetGridView(DataGridView dgv, DataTable dataTable)
        {
            // The fixed widths index the invite table's columns by position (1 tick, 2 name, 3
            // picture), so the table needs at least four columns.
            AddColumns(dgv, dataTable, null);
            dgv.Columns[1].Width = 30;
            dgv.Columns[2].Width = 136;
            dgv.Columns[3].Width = 30;
        }

        /// <summary>Columns of the member list; the role column offers the project's roles.</summary>
        public static void SetGridViewEx(DataGridView dgv, DataTable dataTable, List<Role_info> roles)
        {
            AddColumns(dgv, dataTable, roles);
            // The last column of the member table is hidden whatever its name, on top of the _id
            // rule in AddColumns.
            dgv.Columns[dgv.Columns.Count - 1].Visible = false;
        }

        public static void SetWidth(DataGridView dgv, double factorWidth)
        {
            // Only columns that have both a grid column and a memberWidths entry are considered,
            // so columns past the ninth keep their width; e.g. factor 1.25 sets column 3 to 187
            // (150 × 1.25 = 187.5, truncated).
            for (int i = 0; i < dgv.Columns.Count && i < memberWidths.Length; i++)
            {
                if (memberWidths[i] > 0) dgv.Columns[i].Width = (int)(memberWidths[i] * factorWidth);
            }
        }

        /// <summary>Paints one header cell with text over the columns from first to last.</summary>
        public static void MeragHeader(DataGridView dgv, int first, int last, PaintEventArgs e, string text, StringAlignment alignment)
        {
            // A last index outside the grid paints nothing.
            if (last >= dgv.Columns.Count) return;
            Rectangle left = dgv.GetCellDisplayRectangle(first, -1, true), right = dgv.GetCellDisplayRectangle(last, -1, true);
            // Header rectangles come from row index -1; the merged box runs from the left edge of
            // first to the right edge of last at full header height, and a width of zero or less
            // paints nothing.
            Rectangle r = new Rectangle(left.X, left.Y, right.Right - left.X, dgv.ColumnHeadersHeight);
            if (r.Width <= 0) return;
            using (Brush back = new SolidBrush(dgv.ColumnHeadersDefaultCellStyle.BackColor))
            using (Brush fore = new SolidBrush(dgv.ColumnHeadersDefaultCellStyle.ForeColor))
            using (StringFormat format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center })
            {
                // The fill is inset one pixel on every side, so the edge pixels of the merged area
                // are left unpainted.
                e.Graphics.FillRectangle(back, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                // The grid's own font is used when the header style has none.
                e.Graphics.DrawString(text, dgv.ColumnHeadersDefaultCellStyle.Font ?? dgv.Font, fore, r, format);
            }
        }

        private static void AddColumns(DataGridView dgv, DataTable dataTable, List<Role_info> roles)
        {
            // Existing columns are cleared first, so a second call with another table rebuilds the
            // grid instead of appending to it.
            dgv.Columns.Clear();
            foreach (DataColumn c in dataTable.Columns)
            {
                DataGridViewColumn column;
                // Bitmap columns get image cells whose NullValue is null, so a row without a
                // picture shows an empty cell rather than the default placeholder image.
                if (c.DataType == typeof(Bitmap)) column = new DataGridViewImageColumn { DefaultCellStyle = { NullValue = null } };
                else if (c.DataType == typeof(bool)) column = new DataGridViewCheckBoxColumn();
                else if (roles != null && c.ColumnName == "role_name")
                {
                    // With roles given, role_name becomes a read-only combo column without a
                    // drop-down button; its items start with 项目管理员, followed by each role name not
                    // already listed.
                    DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, ReadOnly = true };
                    combo.Items.Add("项目管理员");
                    foreach (Role_info role in roles) if (!combo.Items.Contains(role.role_name)) combo.Items.Add(role.role_name);
                    column = combo;
                }
                else column = new DataGridViewTextBoxColumn { ReadOnly = true };
                // Each grid column binds to the table column of the same name, cannot be sorted,
                // and is hidden when its name ends in _id while still carrying the data.
                column.Name = c.ColumnName;
                column.DataPropertyName = c.ColumnName;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.Visible = !c.ColumnName.EndsWith("_id");
                dgv.Columns.Add(column);
            }
        }
    }
}
