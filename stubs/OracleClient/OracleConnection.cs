// Stand-in for the Oracle client: a connection to MariaDB (through MySqlConnector) that works in
// sql_mode ORACLE, so that the program's Oracle SQL runs as written.
using MySqlConnector;

namespace System.Data.OracleClient
{
    public class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Conexion;

        public OracleConnection(string cadena)
        {
            Conexion = new MySqlConnection(cadena);
        }

        public void Open()
        {
            Conexion.Open();
            using (MySqlCommand modo = new MySqlCommand("SET SESSION sql_mode='ORACLE'", Conexion))
            {
                modo.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            Conexion.Close();
        }

        public void Dispose()
        {
            Conexion.Dispose();
        }
    }
}
