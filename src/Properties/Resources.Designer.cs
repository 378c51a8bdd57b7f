using System.Drawing;
using System.Globalization;
using System.Resources;

namespace TorreLor.Client.Properties
{
    /// <summary>Strongly typed access to Properties/Resources.resx (blank placeholder bitmaps).</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null) resourceMan = new ResourceManager("TorreLor.Client.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        public static Bitmap NetBroken { get { return (Bitmap)ResourceManager.GetObject("NetBroken", Culture); } }

        public static Bitmap P_icon_1 { get { return (Bitmap)ResourceManager.GetObject("P_icon_1", Culture); } }

        public static Bitmap P_icon_2 { get { return (Bitmap)ResourceManager.GetObject("P_icon_2", Culture); } }

        public static Bitmap SendInvitebg { get { return (Bitmap)ResourceManager.GetObject("SendInvitebg", Culture); } }

        public static Bitmap avator_default { get { return (Bitmap)ResourceManager.GetObject("avator_default", Culture); } }

        public static Bitmap btn_Hover { get { return (Bitmap)ResourceManager.GetObject("btn_Hover", Culture); } }

        public static Bitmap btn_Normal { get { return (Bitmap)ResourceManager.GetObject("btn_Normal", Culture); } }

        public static Bitmap btn_Press { get { return (Bitmap)ResourceManager.GetObject("btn_Press", Culture); } }

        public static Bitmap btn_big_Hover { get { return (Bitmap)ResourceManager.GetObject("btn_big_Hover", Culture); } }

        public static Bitmap btn_big_Press { get { return (Bitmap)ResourceManager.GetObject("btn_big_Press", Culture); } }

        public static Bitmap busy_nomal { get { return (Bitmap)ResourceManager.GetObject("busy_nomal", Culture); } }

        public static Bitmap close_btn_1 { get { return (Bitmap)ResourceManager.GetObject("close_btn_1", Culture); } }

        public static Bitmap edit_icon { get { return (Bitmap)ResourceManager.GetObject("edit_icon", Culture); } }

        public static Bitmap free_nomal { get { return (Bitmap)ResourceManager.GetObject("free_nomal", Culture); } }

        public static Bitmap icon_search { get { return (Bitmap)ResourceManager.GetObject("icon_search", Culture); } }

        public static Bitmap icon_searchclick { get { return (Bitmap)ResourceManager.GetObject("icon_searchclick", Culture); } }

        public static Bitmap icon_searchhover { get { return (Bitmap)ResourceManager.GetObject("icon_searchhover", Culture); } }

        public static Bitmap man20 { get { return (Bitmap)ResourceManager.GetObject("man20", Culture); } }

        public static Bitmap man38 { get { return (Bitmap)ResourceManager.GetObject("man38", Culture); } }

        public static Bitmap net1 { get { return (Bitmap)ResourceManager.GetObject("net1", Culture); } }

        public static Bitmap net2 { get { return (Bitmap)ResourceManager.GetObject("net2", Culture); } }

        public static Bitmap net3 { get { return (Bitmap)ResourceManager.GetObject("net3", Culture); } }

        public static Bitmap net4 { get { return (Bitmap)ResourceManager.GetObject("net4", Culture); } }

        public static Bitmap person_Normal { get { return (Bitmap)ResourceManager.GetObject("person_Normal", Culture); } }

        public static Bitmap person_Press { get { return (Bitmap)ResourceManager.GetObject("person_Press", Culture); } }

        public static Bitmap radio_icon { get { return (Bitmap)ResourceManager.GetObject("radio_icon", Culture); } }

        public static Bitmap search_icon { get { return (Bitmap)ResourceManager.GetObject("search_icon", Culture); } }

        public static Bitmap war { get { return (Bitmap)ResourceManager.GetObject("war", Culture); } }

        public static Bitmap woman20 { get { return (Bitmap)ResourceManager.GetObject("woman20", Culture); } }
    }
}
