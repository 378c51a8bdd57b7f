/*
 * Parameterless void callback, so subscribers get no data when it is raised.
 */
namespace TorreLor.Client.Forms
{
    public delegate void UpLoadComplete();//客户端断网重新打开直接上传完变更列并改为历史版本
}
