/*
 * Plain data carriers for messages: a result wrapper pairing a result string with a Msg_info body,
 * a Msg_info subclass holding paging, refresh and image-file state, and two simple content shapes.
 * Msg_InfoEx can be copied shallowly and builds its image list from comma-separated text.
 */
using TorreLor.Model;

using System;
using System.Collections.Generic;

namespace TorreLor.Client.Module.msginfo
{
    public class MessageResult
    {  //返回结果
        public string Result1 { get; set; }
        public Msg_info Body { get; set; }
    }
    //扩展属性
    public class Msg_InfoEx : Msg_info, ICloneable
    {
        /// <summary>
        /// Paging and status values are strings with non-null defaults, so a new instance reports
        /// "0" or "1" rather than null.
        /// </summary>
        private string pageID = "0";
        private string pageIndex = "1";     //pageIndex页数默认为首页为1，其他一般都在0
        private string comStatus = "1";
        private string comPageIndex = "1";  //右侧操作单据页码
        private string rightPageID = "0";   //右侧引用的页数
        private string rightPageIndex = "0";//右侧操作单据的总页码
        private string comPageID = "0";

        /// <summary>
        /// Created once per instance and never replaced, so clones made by Clone share this same
        /// list.
        /// </summary>
        private List<string> _imageFiles = new List<string>();

        //皮肤文件ID
        public string RightPIID { get; set; }
        //页数ID
        public string PageID { get { return pageID; } set { pageID = value; } }

        //页码
        public string PageIndex { get { return pageIndex; } set { pageIndex = value; } }
        //共享状态0和1
        public string ComStatus { get { return comStatus; } set { comStatus = value; } }
        //贴图页码
        public string ComPageIndex { get { return comPageIndex; } set { comPageIndex = value; } }
        //贴图页数
        public string RightPageID { get { return rightPageID; } set { rightPageID = value; } }
        //引用的页码
        public string RightPageIndex { get { return rightPageIndex; } set { rightPageIndex = value; } }
        //贴图的ID
        public string ComPageID { get { return comPageID; } set { comPageID = value; } }

        public string DisucssFileID { get; set; }

        public string DateFlag { get; set; }

        //上页页面刷新标记
        public string FreshID { get; set; }
        //右侧页面刷新标记
        public string FreshRightID { get; set; }
        //右侧页面即贴图部分刷新标记
        public string ComFreshID { get; set; }

        //发送单据
        public string MsgRightData { get; set; }

        //右侧页面总页码数及接受单据所要定位的页码值
        public string MsgLeftData { get; set; }

        public object Clone()
        {
            // The copy is shallow: the clone and the source share _imageFiles, so SetImageFiles on
            // either changes both.
            return MemberwiseClone();
        }

        public void SetImageFiles(string files)
        {
            if (string.IsNullOrEmpty(files))
            {
                _imageFiles.Clear();
                return;
            }
            // Appends rather than replaces: "a.png,b.png" then "c.png" gives three entries;
            // duplicates are kept and "a,,b" adds an empty entry.
            _imageFiles.AddRange(files.Split(','));
        }

        public List<string> GetImageFiles()
        {
            // Returns the live internal list, so caller edits change this object and its clones.
            return _imageFiles;
        }

    }

    //推送消息具体内容
    public class MessageContent
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Src { get; set; }
    }

    public class TestContent
    {
        /// <summary>
        /// Images is one plain string here, unlike the parsed list in Msg_InfoEx.
        /// </summary>
        public string Images { get; set; }
        public string Content { get; set; }
        public string Type { get; set; }
    }
}
