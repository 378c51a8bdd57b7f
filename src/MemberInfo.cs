namespace TorreLor.Client
{
    /// <summary>
    /// A member of a project as the server lists it.
    /// </summary>
    public class MemberInfo
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string role_id { get; set; }
        public string role_name { get; set; }
        public string status { get; set; }
        public string sex { get; set; }
        public string company { get; set; }
        public string email { get; set; }
        public string Phone { get; set; }
        public string user_img { get; set; }
    }
}
