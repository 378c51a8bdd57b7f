/*
 * Panel subclass that adds nothing and behaves exactly as Panel.
 */
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    public class ExMyPanel : Panel
    {
    }
}
