namespace TorreLor.Client.Common
{
    /// <summary>What the user-centre page is opened for.</summary>
    public class CRMLink
    {
        public string channel { get; set; }
        public string trade_code { get; set; }
        public string userEmail { get; set; }
        public string userPhone { get; set; }
    }
}
