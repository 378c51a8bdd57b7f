using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// All helpers draw inside the given rectangle with ControlPaint.DrawBorder. Some swallow every
    /// drawing exception silently and some let them propagate.
    /// </summary>
    public class BaseDraw
    {
        /// <summary>
        /// 边框绘制
        /// </summary>
        /// <param name="e"></param>
        /// <param name="cr"></param>
        /// <param name="co"></param>
        public static void drawBorder(System.Windows.Forms.PaintEventArgs e, Rectangle cr, Color co)
        {

            // Any drawing error is ignored, so a failed paint leaves no border and no log entry.
            try
            {
                ControlPaint.DrawBorder(e.Graphics, cr,
                       co, 1, ButtonBorderStyle.Solid,//左
                       co, 1, ButtonBorderStyle.Solid,//上
                       co, 1, ButtonBorderStyle.Solid,//右
                       co, 1, ButtonBorderStyle.Solid);//下
            }
            catch (Exception e1)
            {
            }

        }


        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="e"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        public static void DrawBorder(PaintEventArgs e, Rectangle rect, Color color, int borderWidth)
        {
            // No exception handling here, unlike drawBorder; errors such as disposed graphics
            // reach the paint handler.
            ControlPaint.DrawBorder(e.Graphics, rect,
                color, borderWidth, ButtonBorderStyle.Solid,//左
                color, borderWidth, ButtonBorderStyle.Solid,//上
                color, borderWidth, ButtonBorderStyle.Solid,//右
                color, borderWidth, ButtonBorderStyle.Solid);//下
        }
        /// <summary>
        /// 绘制右边边框
        /// </summary>
        /// <param name="e"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        public static void DrawRightBorder(PaintEventArgs e, Rectangle rect, Color color)
        {
            // Width 0 with None on the other sides draws only the one-pixel right edge.
            ControlPaint.DrawBorder(e.Graphics, rect,
                color, 0, ButtonBorderStyle.None,//左
                color, 0, ButtonBorderStyle.None,//上
                color, 1, ButtonBorderStyle.Solid,//右
                color, 0, ButtonBorderStyle.None);//下
        }

        /// <summary>
        /// 绘制上边框
        /// </summary>
        /// <param name="e"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        public static void DrawTopBorder(PaintEventArgs e, Rectangle rect, Color color)
        {
            ControlPaint.DrawBorder(e.Graphics, rect,
                color, 0, ButtonBorderStyle.None,//左
                color, 1, ButtonBorderStyle.Solid,//上
                color, 0, ButtonBorderStyle.None,//右
                color, 0, ButtonBorderStyle.None);//下
        }










        /// <summary>
        /// 边框绘制
        /// </summary>
        /// <param name="e"></param>
        /// <param name="cr"></param>
        /// <param name="co"></param>
        public static void drawBorderXunxian(System.Windows.Forms.PaintEventArgs e, Rectangle cr, Color co)
        {

            try
            {
                // Dashed edges five pixels wide on all sides; errors are ignored.
                ControlPaint.DrawBorder(e.Graphics, cr,
                       co, 5, ButtonBorderStyle.Dashed,//左
                       co, 5, ButtonBorderStyle.Dashed,//上
                       co, 5, ButtonBorderStyle.Dashed,//右
                       co, 5, ButtonBorderStyle.Dashed);//下
            }
            catch (Exception e1)
            {
            }

        }

        /// <summary>
        /// Same size and style on all four sides; style None draws nothing whatever the size.
        /// </summary>
        public static void BaseBorderDraw(System.Windows.Forms.PaintEventArgs e, Rectangle cr, Color co, int size, ButtonBorderStyle bbs)
        {

            try
            {
                ControlPaint.DrawBorder(e.Graphics, cr,
                       co, size, bbs,//左
                       co, size, bbs,//上
                       co, size, bbs,//右
                       co, size, bbs);//下
            }
            catch (Exception e1)
            {
            }

        }



    



    }
}
