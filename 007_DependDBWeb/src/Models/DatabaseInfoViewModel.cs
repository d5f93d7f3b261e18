namespace DependDB.Web.Models
{
    /// <summary>
    /// The server and database the repository is connected to.
    /// </summary>
    public class DatabaseInfoViewModel
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
    }
}
