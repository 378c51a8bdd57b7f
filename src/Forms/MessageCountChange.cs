/*
 * Handler that takes a single boolean isFlick argument and returns nothing.
 */
namespace TorreLor.Client.Forms
{
	public delegate void MessageCountChangeHandler(bool isFlick);
}
