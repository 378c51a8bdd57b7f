/*
 * Holds an integer index and three strings as settable properties, with no logic.
 */
namespace TorreLor.Client
{
    public class MultiInvitModel
    {
        public int index { get; set; }
        public string text { get; set; }
        public string message { get; set; }
        public string state { get; set; }
    }
}
