// STAND-IN for ADO's Connection (the ADODB COM interop assembly, Windows only). The client uses
// it only to carry a connection string to and from the OLE DB Data Link dialog, so it holds just
// that string.
namespace ADODB
{
    public class Connection
    {
        private string connectionString = string.Empty;

        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }
    }
}
