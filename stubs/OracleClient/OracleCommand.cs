// Stand-in for the Oracle client: runs a command on MariaDB. Binds written :name go to the
// provider as @name; text inside quotes stays as it is.
using System.Collections.Generic;
using System.Text;
using MySqlConnector;

namespace System.Data.OracleClient
{
    public class OracleCommand : IDisposable
    {
        private readonly string texto;
        private readonly OracleParameterCollection parametros = new OracleParameterCollection();

        public OracleCommand(string texto)
        {
            this.texto = texto;
        }

        public OracleConnection Connection { get; set; }

        /// <summary>
        /// The command type is stored but never passed on, so every command runs as text, unlike
        /// the Oracle client, which can run a stored procedure.
        /// </summary>
        public CommandType CommandType { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return parametros; }
        }

        public OracleDataReader ExecuteReader()
        {
            using (MySqlCommand comando = Crear())
            using (MySqlDataReader lector = comando.ExecuteReader())
            {
                List<object[]> filas = new List<object[]>();
                while (lector.Read())
                {
                    object[] fila = new object[lector.FieldCount];
                    lector.GetValues(fila);
                    filas.Add(fila);
                }
                return new OracleDataReader(filas);
            }
        }

        public int ExecuteNonQuery()
        {
            using (MySqlCommand comando = Crear())
            {
                return comando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This does nothing in the stub, unlike the Oracle client's command, which releases its
        /// resources.
        /// </summary>
        public void Dispose()
        {
        }

        private MySqlCommand Crear()
        {
            MySqlCommand comando = new MySqlCommand(Traducir(texto), Connection.Conexion);
            foreach (KeyValuePair<string, object> parametro in parametros.Valores)
            {
                comando.Parameters.AddWithValue("@" + parametro.Key, parametro.Value);
            }
            return comando;
        }

        private static string Traducir(string sql)
        {
            StringBuilder salida = new StringBuilder(sql.Length);
            bool entreComillas = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    entreComillas = !entreComillas;
                if (c == ':' && !entreComillas && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                    c = '@';
                salida.Append(c);
            }
            return salida.ToString();
        }
    }

    public class OracleParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Valores = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string nombre, object valor)
        {
            Valores.Add(new KeyValuePair<string, object>(nombre, valor));
        }
    }
}
