/*
 * Replaces a WinForms cursor with one loaded from a .cur file. CursorNew maps the cursor to a file
 * name and looks for that file in a Cursors1 folder under the startup path. If it isn't there, it
 * looks in Windows\Cursors on the system drive. The file is loaded with the user32
 * LoadCursorFromFile call and the handle is put into a new Cursor. If the factor is 1.0 or no file
 * exists, the given cursor is returned unchanged.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Web;
using TorreLor.Model;
using TorreLor.Client.Common;
using Alphaleonis.Win32.Filesystem;
using System.Reflection;
using Newtonsoft.Json;
using System.Management;
using TorreLor.Message;
using TorreLor.Utils;

namespace TorreLor.Client
{
    public class CursorHelper
    {
        [DllImport("user32.dll", EntryPoint = "LoadCursorFromFile")]
        public static extern IntPtr LoadCursorFromFile(string fileName);

        public Cursor CursorNew(Cursor cursor, double factor = 1.0)
        {
            // Exact equality with 1.0 is the only shortcut. Any other factor, such as 1.5 or 0.5,
            // goes through the file lookup.
            if (factor == 1.0)
                return cursor;

            Cursor newCur = new Cursor(Cursor.Current.Handle);

            string cursorFile = this.GetCursorFile(cursor);
            if (string.IsNullOrEmpty(cursorFile))
                return cursor;

            IntPtr Cur = CursorHelper.LoadCursorFromFile(cursorFile);
            // Reflection writes the loaded handle into the Cursor field named handle, searching
            // public and non-public instance fields, so newCur ends up wrapping the handle read
            // from the file.
            newCur.GetType().InvokeMember("handle", BindingFlags.SetField | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, newCur, new object[] { Cur });

            return newCur;
        }


        public void CursorNew(Control control, Cursor cursor, double factor = 1.0)
        {

            control.Cursor = CursorNew(cursor, factor);

        }

        private string GetCursorFile(Cursor cursor)
        {
            string cursorConvert = this.CursorFileConvert(cursor);
            string cusorFile = string.Empty;
            cusorFile = Path.Combine(Application.StartupPath, "Cursors1", cursorConvert);
            if (File.Exists(cusorFile))
            {
                return cusorFile;
            }
            else
            {
                string systemDrove = this.GetSystmDrive();

                cusorFile = Path.Combine(systemDrove, @"Windows\Cursors", cursorConvert);

                if (File.Exists(cusorFile))
                {
                    return cusorFile;
                }

                return "";

            }
        }

        private string CursorFileConvert(Cursor cursor)
        {

            string aero_arrow = "aero_arrow.cur";
            // Default and Arrow map to aero_arrow.cur and Hand maps to aero_link.cur. Every other
            // cursor also gets aero_arrow.cur through the initial value.
            if (cursor == Cursors.Default || cursor == Cursors.Arrow)
            {
                aero_arrow = "aero_arrow.cur";
            }
            else if (cursor == Cursors.Hand)
            {
                aero_arrow = "aero_link.cur";
            }


            return aero_arrow;
        }

        private string GetSystmDrive()
        {
            string desplay;

            string environmentString = Environment.NewLine;

            string envireonmentSystemDrove = "%SystemDrive%";

            desplay = Environment.ExpandEnvironmentVariables(envireonmentSystemDrove);

            return desplay;


        }

    }
}
