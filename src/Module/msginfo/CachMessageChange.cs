/*
 * Callback that receives a whole List of MessageBody items each time it is invoked.
 */
using System.Collections.Generic;

namespace TorreLor.Client.Module.msginfo
{
    public delegate void CachMessageChange(List<MessageBody> list);
}
