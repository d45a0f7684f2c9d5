namespace PelnoRia.Models
{
    /// <summary>
    /// How the program starts: the local database, or the network (MySQL) one with its connection.
    /// </summary>
    public class StartupSetting
    {
        public int Id { get; set; }
        public bool IsNetVersion { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public string DataBaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool AllowPublicKeyRetrieval { get; set; }
        public string Pid { get; set; }
        public string ValneviaSpiroUserName { get; set; }
    }
}
