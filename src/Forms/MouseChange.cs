/*
 * Handler that gets two flags, one for inside the icon and one for inside the tip.
 */
namespace TorreLor.Client.Forms
{
    public delegate void MouseChangeHandler(bool isInIcon,bool isInTip) ;
}
