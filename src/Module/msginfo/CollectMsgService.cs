/*
 * Forwards a string of collected data to the main window's script bridge as a single event.
 */
using System;

namespace TorreLor.Client.Module.msginfo
{
    class CollectMsgService
    {
        public static void Execute(String datas)
        {
            FrmMain frm = FrmMain.GetInstance();
            frm.cw.addCSharpToJsEventHandler("cstojs_AppendCollectDatas", new Object[] { datas });
        }
    }
}
