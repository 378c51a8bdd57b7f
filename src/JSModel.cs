namespace TorreLor.Client
{

    /// <summary>
    /// 执行Js脚本
    /// </summary>
    public class JSModel
    {
        /// <summary>
        /// 要执行js代码片段框架名称，每次打开的都是一个新的框架，所以框架的uri会变。
        /// </summary>
        public string FrameName { get; set; }
        /// <summary>
        /// Name of the script function to run inside FrameName.
        /// </summary>
        public string FunctionName { get; set; }
    }
}
