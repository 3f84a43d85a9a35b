/*
 * Builds test input and reads back the program's effects. Token lays out a field-63 token as
 * fixed-width columns behind a 25-character header that carries its length. Mensaje wraps a token
 * and a fixed set of ISO fields into a message with a computed bitmap, and CampoToken reads a
 * token column back out of a reply. The other helpers name the day's log files, read files, and
 * run SQL on the database named by DBPrivemex, opening a new connection for each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MySqlConnector;

namespace Traductor.Tests
{
    /// <summary>
    /// Arma los mensajes ISO 8583 del switch y el token del campo 63, y lee la base y los logs.
    /// </summary>
    public static class Ayuda
    {
        // Echo 0800 del switch, sin el caracter 0x03 final.
        public const string Eco = "ISO0060000540800822000000000000004000000000000000305100000123456301";

        // Token con el formato de Traductor (nombres de 60); Traductor2 usa nombres de 40.
        public static string Token(int nombres = 60, string nomOrdenante = "PEDRO GOMEZ", string cuentaOrdenante = "002180001111111111",
            string nomBeneficiario = "CLIENTE WANDA", string cuentaBeneficiario = "036180102000000001", string monto = "150075",
            string referencia = "0000012345", string cuentaWanda = "0000000000000123456", string orden = "000000000099",
            string codResp = "0000", string descProceso = "LIQUIDADA", string rastreo = "RASTREO0001", string fecha = "20260305093015")
        {
            // There are 25 values, in the order of anchos. Empty strings become blank columns.
            // monto is first zero-padded to 20 characters, so "150075" becomes fourteen zeros
            // followed by 150075.
            string[] valores = { nomOrdenante, cuentaOrdenante, "GOPP800101BBB", nomBeneficiario, cuentaBeneficiario, "RENTA",
                monto.PadLeft(20, '0'), referencia, "", "", "0000000055", cuentaWanda, orden, codResp, descProceso, rastreo,
                "", "", "", fecha, fecha, fecha, "", "000", "OP" };
            // Each value is space-padded on the right or cut to its width. With nombres = 60 the
            // widths sum to 494; with 40 they sum to 454.
            int[] anchos = { nombres, 18, 13, nombres, 18, 40, 20, 10, 10, 10, 10, 19, 12, 4, 20, 40, 12, 20, 40, 14, 14, 14, 11, 3, 2 };
            // The count excludes the three length digits themselves. 494 + 22 gives "516", while
            // the whole token is 25 + 494 = 519 characters.
            string largo = (anchos.Sum() + 22).ToString("000");
            // The header is 3 + 9 + 3 + 10 = 25 characters. Column offsets used by CampoToken
            // count from its first character.
            return largo + "& 0000200" + largo + "! QX00504 " + string.Concat(valores.Select((v, i) => v.PadRight(anchos[i]).Substring(0, anchos[i])));
        }

        // Con autorizacion y fechaLocal lleva tambien los campos 38 y 13.
        public static string Mensaje(string tipo, string token, string autorizacion = null, string fechaLocal = null)
        {
            // SortedDictionary keeps the fields in ascending number, so the values concatenate in
            // bitmap order even when 13 and 38 are added later.
            SortedDictionary<int, string> campos = new SortedDictionary<int, string>
            {
                { 1, "0000000000000000" }, { 3, "040000" }, { 4, "000000150075" }, { 7, "0305093015" }, { 11, "123456" },
                { 35, "210000000000000000=0000" }, { 37, "000000012345" }, { 41, "88880099        " }, { 63, token }
            };
            if (autorizacion != null)
                campos.Add(38, autorizacion);
            if (fechaLocal != null)
                campos.Add(13, fechaLocal);
            // Field n sets character n-1. The base fields 1, 3, 4, 7, 11, 35, 37, 41 and 63 give
            // the bitmap B220000028800002.
            char[] bits = new string('0', 64).ToCharArray();
            foreach (int campo in campos.Keys)
                bits[campo - 1] = '1';
            string bitmap = Convert.ToUInt64(new string(bits), 2).ToString("X16");
            // No field carries a length prefix, so the values follow one another directly before
            // the final 0x03.
            return "ISO026000050" + tipo + bitmap + string.Concat(campos.Values) + "\u0003";
        }

        // Un campo del token dentro de un mensaje, contando desde el inicio de su cabecera de 25.
        public static string CampoToken(string mensaje, int inicio, int ancho)
        {
            // Subtracting 3 steps back over the length digits to the token's first character. For
            // example, inicio 313 with width 12 reads the orden column.
            return mensaje.Substring(mensaje.IndexOf("& 0000200") - 3 + inicio, ancho);
        }

        public static string LogApp()
        {
            // The date is zero-padded, for example app2026-03-05.xml.
            return "app" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml";
        }

        public static string LogErr()
        {
            // Month and day are not padded, for example err2026-3-5.xml.
            return "err" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".xml";
        }

        public static string Leer(string archivo)
        {
            // A missing file reads as empty, so a length saved before the first write is 0.
            return File.Exists(archivo) ? File.ReadAllText(archivo) : "";
        }

        public static void Ejecutar(string sql)
        {
            using (MySqlConnection conexion = Abrir())
            using (MySqlCommand comando = new MySqlCommand(sql, conexion))
                comando.ExecuteNonQuery();
        }

        public static object Valor(string sql)
        {
            using (MySqlConnection conexion = Abrir())
            using (MySqlCommand comando = new MySqlCommand(sql, conexion))
                return comando.ExecuteScalar();
        }

        public static void Limpiar()
        {
            Ejecutar("delete from tra_envio; delete from tra_recepcion");
        }

        public static void Recepcion(string rastreo, string cuentaBeneficiario = "036180102000000001", string idDevolucion = null)
        {
            // Inserts a pending reception with monto 2500.50, iva 16.00 and institution 40036.
            // idDevolucion is quoted when given and SQL null otherwise, and desc_devolucion is not
            // set.
            Ejecutar("insert into tra_recepcion (fecha_captura, nom_ordenante, cuenta_ordenante, rfc_ordenante, nom_beneficiario," +
                " cuenta_beneficiario, concepto_pago, monto, referencia_numerica, id_devolucion, folio, rfc_beneficiario, cve_rastreo," +
                " folio_privemex, iva, id_institucion) values (sysdate(), 'PEDRO GOMEZ', '002180001111111111', 'GOPP800101BBB'," +
                " 'CLIENTE WANDA', '" + cuentaBeneficiario + "', 'RENTA', 2500.50, 777, " + (idDevolucion == null ? "null" : "'" + idDevolucion + "'") +
                ", '55', 'CLWA800101CCC', '" + rastreo + "', 'F1', 16.00, 40036)");
        }

        public static void Envio(string rastreo)
        {
            // The insert lists no column names, so it depends on the column order of tra_envio.
            Ejecutar("insert into tra_envio values (7, sysdate(), 'JUAN PEREZ', '012180102234567890', 'PEPJ800101AAA', 'MARIA LOPEZ'," +
                " '036180001020000001', 'PAGO FACTURA', 1500.75, null, 12345, '0000000000000123456', '1', '0000', 'LIQUIDADA', '" +
                rastreo + "', null, null, 'INFO', 'F2', 0, 40012, null)");
        }

        private static MySqlConnection Abrir()
        {
            // Because the connection reads DBPrivemex, a domain whose config changes that setting
            // connects elsewhere.
            MySqlConnection conexion = new MySqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"]);
            conexion.Open();
            return conexion;
        }
    }
}
