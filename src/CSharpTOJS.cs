/*
 * Lazily creates one shared instance that passes an array of file-update parameters to the main
 * form's cw under the event name cstojs_Updatefile.
 */
using TorreLor.Model;

namespace TorreLor.Client
{
    public class CSharpTOJS
    {
        private static CSharpTOJS Instatnce = null;

        public static CSharpTOJS GetInstance()
        {
            // The instance is created on the first call and returned again on later calls.
            if (CSharpTOJS.Instatnce == null)
            {
                CSharpTOJS.Instatnce = new CSharpTOJS();
            }
            return CSharpTOJS.Instatnce;
        }

        public void UpdateFile(string[] paramer)
        {
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_Updatefile", paramer);
        }
    }
}
