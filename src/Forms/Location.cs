/*
 * Handler signature that pairs a sender object with LocationEventArgs, in the usual event style.
 */
namespace TorreLor.Client.Forms
{
    public delegate void LoactionHandler(object o, LocationEventArgs e);
}
