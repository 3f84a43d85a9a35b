/*
 * Builds the outgoing text messages of a payment exchange, with fields numbered and labelled as in
 * ISO 8583. It makes three kinds: a 0210 reply to a received request, a 0210 rejection, and a 0220
 * message built from transfer data alone. Each generator appends a header, the message type and a
 * fixed hexadecimal bitmap, expands that bitmap with hex2binary2 into 64 bit characters, and walks
 * fields 1 to 64, appending a value for each set bit that has a case, then the same fixed trailer.
 * Field 63 is a positional token built by ArmaToken, ArmaTokenRechazo or ArmaToken0220 from an
 * EntToken, with Completar and CompletarCeros holding the field widths. The class keeps no state
 * of its own: results also flow back through the entities passed in, whose token and some text and
 * amount properties are rewritten, and exceptions are logged to the console while the text built
 * so far is returned.
 */
using System;
using System.Xml.Serialization;
namespace Traductor
{
    /// <summary>
    /// Has no fields, so nothing carries over between calls except what the methods write into the
    /// entities they are given. The date and time helpers read the local clock each time they run.
    /// </summary>
    public class SPEIOut
    {
        /// <summary>
        /// Answers the request in text with a 0210 message. The request is read only for its first
        /// 12 characters, which are echoed as the header. Fields 4, 7, 11, 35, 37 and 41 are copied
        /// from entidad without padding or conversion, so they must already have the widths the
        /// receiver expects. A null property just adds nothing, since string concatenation treats
        /// null as empty. Field 63 comes from ArmaToken(entidadTok) and is also stored in
        /// entidad.Token.
        /// </summary>
        public string Genera0210(string text,entMensaje entidad,EntToken entidadTok)
        {
            string recibido = text;
            string respuesta = "";
            string bitmap = "";
            // Both values are read once before the loop, so fields 12, 13 and 17 all come from
            // these two readings, and 13 and 17 always carry the same MMdd text.
            string fecha = CalcularFecha();
            string hora = CalcularTiempo();
            Console.Out.WriteLine("****Funcion Genera SPEI-OUT 0210****");
            try
            {
                // If text has fewer than 12 characters, this Substring throws before anything is
                // appended, and the catch below makes the method return an empty string.
                respuesta += recibido.Substring(0, 12); //requesrt
                Console.Out.WriteLine("Header: " + recibido.Substring(0,12));
                recibido = recibido.Substring(12);
                respuesta += "0210"; //msg
                Console.Out.WriteLine("Header: " + "0210");
                // Skips the 4 characters after the header, so text needs at least 16 characters.
                // With 14 characters, for example, this throws, and the result holds only the
                // 12-character header plus "0210".
                recibido = recibido.Substring(4);
                // The bitmap literal here and the one assigned on the next line must stay
                // identical: the first is what the receiver reads, and the second decides which
                // fields the loop writes.
                respuesta += "B238C4012E81801A"; //bitmap
                bitmap = "B238C4012E81801A";
                Console.Out.WriteLine("Primary Bitmap: " + bitmap);
                // Each hex digit becomes 4 bit characters, so the 16 digits give the 64 characters
                // the loop consumes one at a time. A shorter bitmap would leave bitmap empty
                // before field 64, and Substring(0, 1) would throw.
                bitmap = hex2binary2(bitmap); //convierte el Hexadecimal a Binario
                Console.Out.WriteLine("Primary extended Bitmap: " + bitmap);
                // Field campo is written only when the bit campo is set. After each pass the first
                // character of bitmap is cut off, so at every step the first character holds bit
                // campo. The field values are appended in ascending order, because the receiver reads
                // them back positionally in bitmap order.
                for (int campo = 1; campo <= 64; campo++) //elementos mensajes
                {
                    if (bitmap.Substring(0, 1).Equals("1"))
                    {
                        // Only the field numbers listed as cases produce output. A set bit with no
                        // case appends nothing, so the fields sent are those both set in the
                        // bitmap and listed here.
                        switch (campo)
                        {
                            case 1:
                                // Field 1 carries a second bitmap as a fixed literal. It is not
                                // expanded, and the loop stops at 64, so its bits decide none of
                                // the fields written here.
                                respuesta += "000000000000009C";
                                Console.Out.WriteLine("01-Secundary Bitmap: " + "000000000000009C");
                                break;
                            case 3:
                                respuesta += "040000";
                                Console.Out.WriteLine("03-Processing Code: " + "040000");
                                break;
                            case 4:
                                // Monto is copied as given; in this class only Genera0220 runs
                                // CalcularMonto before using an amount.
                                respuesta += entidad.Monto;
                                Console.Out.WriteLine("04-Amount: " + entidad.Monto);
                                break;
                            case 7:
                                respuesta += entidad.TransDateTime;
                                Console.Out.WriteLine("07-Transmission date & time: " + entidad.TransDateTime);
                                break;
                            case 11:
                                respuesta += entidad.AuditNumber;
                                Console.Out.WriteLine("11-System trace audit number: " + entidad.AuditNumber);
                                break;
                            case 12:
                                respuesta += hora;
                                Console.Out.WriteLine("12-Local transaction time: " + hora);
                                break;
                            case 13:
                                respuesta += fecha;
                                Console.Out.WriteLine("13-Local transaction date: " + fecha);
                                break;
                            case 17:
                                respuesta += fecha;
                                Console.Out.WriteLine("17-Capture Date: " + fecha);
                                break;
                            case 18:
                                respuesta += "5711";
                                Console.Out.WriteLine("18-Merchant Type: " + "5711");
                                break;
                            case 22:
                                respuesta += "012";
                                Console.Out.WriteLine("22-entry Mode: " + "012");
                                break;
                            case 32:
                                respuesta += "012";
                                Console.Out.WriteLine("32-Acquirer institution identification code: " + "012");
                                break;
                            case 35:
                                respuesta += entidad.Track2;
                                Console.Out.WriteLine("35-Track2: " + entidad.Track2);
                                break;
                            case 37:
                                respuesta += entidad.RefNumber;
                                Console.Out.WriteLine("37-Retrieval Reference Number: " + entidad.RefNumber);
                                break;
                            case 38:
                                respuesta += "862393";
                                Console.Out.WriteLine("38-Authorization Identification Response: " + "862393");
                                break;
                            case 39:
                                respuesta += "09";
                                Console.Out.WriteLine("39-Response Code: " + "09");
                                break;
                            case 41:
                                respuesta += entidad.TermID;
                                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + entidad.TermID);
                                break;
                            case 48:
                                respuesta += "0278248452            00010100";
                                Console.Out.WriteLine("48-Retailer Data: " + "0278248452            00010100");
                                break;
                            case 49:
                                respuesta += "484";
                                Console.Out.WriteLine("49-Transaction Currency Code: " + "484");
                                break;
                            case 60:
                                respuesta += "016B697WDA1+0000000";
                                Console.Out.WriteLine("60-Terminal Data: " + "016B697WDA1+0000000");
                                break;
                            case 61:
                                respuesta += "0190000000000000000000";
                                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: " + "0190000000000000000000");
                                break;
                            case 63:
                                // ArmaToken trims and pads NomOrdenante, NomBeneficiario and
                                // ConceptoPago of entidadTok in place, so the caller sees those
                                // padded values after this method returns. The token is kept in
                                // entidad.Token as well as appended.
                                entidad.Token = ArmaToken(entidadTok); //Token de privemex
                                respuesta += entidad.Token;
                                Console.Out.WriteLine("63-POS Additional Data: " + entidad.Token);
                                break;
                        }
                    }
                    bitmap = bitmap.Substring(1);
                }
                // Appended after field 64 whatever the bitmap held, so the trailer always closes
                // the message. It ends with Convert.ToChar(03), the character whose code is 3.
                respuesta += ("020000000000000000000P0009001001001012  HOSTMPG 0003800000000000000000000000000000000000000" + Convert.ToChar(03));
            }
            catch (Exception e)
            {
                // Logs the whole exception, then falls through to return respuesta with whatever
                // was appended before the failure. The caller gets no other sign that the message
                // is incomplete.
                Console.Out.WriteLine("Error parser respuesta 0210: " + e);
            }
           
            return respuesta;
        }
        /// <summary>
        /// Builds the field 63 token as a fixed prefix followed by 25 positional fields with no
        /// separators, so each field must keep its width or every later field shifts. Completar
        /// pads with spaces on the right and cuts; CompletarCeros pads with zeros on the left and
        /// never cuts, so an over-long Monto, ReferenciaNumerica, Folio or IDSolicitud widens the
        /// token. A null text property makes Trim or Length throw, and the catch then returns the
        /// token up to that field. Fields 9, 10, 14, 15 and 17 to 23 are literal runs of spaces.
        /// </summary>
        public string ArmaToken(EntToken entidad)
        {
            string tokenRespuesta = "";
            try
            {
                Console.Out.WriteLine("****Funcion Arma Token****");
                tokenRespuesta = "516& 0000200516! QX00504 ";
                Console.Out.WriteLine("Header: " + "516& 0000200516! QX00504 ");
                //Campo 1 Nombre Ordenante.
                entidad.NomOrdenante = Completar(entidad.NomOrdenante.Trim(), 60);
                tokenRespuesta += entidad.NomOrdenante;
                Console.Out.WriteLine("01-Principal Name: " + entidad.NomOrdenante);
                //Campo 2 Cuenta Ordenante
                tokenRespuesta += Completar(entidad.CuentaOrdenante, 18);
                Console.Out.WriteLine("02-Principal Key(Clabe): " + Completar(entidad.CuentaOrdenante, 18));
                //Campo 3 RFC Ordenante
                tokenRespuesta += Completar(entidad.RFCOrdenante.Trim(), 13);
                Console.Out.WriteLine("03-Principal RFC: " + Completar(entidad.RFCOrdenante.Trim(), 13));
                //Campo 4 Nombre Beneficiario
                entidad.NomBeneficiario = Completar(entidad.NomBeneficiario.Trim(), 60);
                tokenRespuesta += entidad.NomBeneficiario;
                Console.Out.WriteLine("04-Beneficiary Name: " + entidad.NomBeneficiario);
                //Campo 5 Cuenta Beneficiario
                tokenRespuesta += Completar(entidad.CuentaBeneficiario, 18);
                Console.Out.WriteLine("05-Beneficiary Key(Clabe): " + Completar(entidad.CuentaBeneficiario, 18));
                //Campo 6 Concepto
                entidad.ConceptoPago = Completar(entidad.ConceptoPago.Trim(), 40);
                tokenRespuesta += entidad.ConceptoPago;
                Console.Out.WriteLine("06-Payment Item: " + entidad.ConceptoPago);
                //Campo 7 Monto
                tokenRespuesta += CompletarCeros(entidad.Monto, 20);
                Console.Out.WriteLine("07-Operation Amount: " + CompletarCeros(entidad.Monto, 20));
                //Campo 8 Referencia Numerica
                tokenRespuesta += CompletarCeros(entidad.ReferenciaNumerica, 10);
                Console.Out.WriteLine("08-Numeric Reference: " + CompletarCeros(entidad.ReferenciaNumerica, 10));
                //Campo 9 ID Institucion Ordenante
                tokenRespuesta += "          ";
                Console.Out.WriteLine("09-ID Institution ORD: " + "          ");
                //Campo 10 ID Institucion Beneficiario
                tokenRespuesta += "          ";
                Console.Out.WriteLine("10-ID Institution BEN: " + "          ");
                //Campo 11 Folio Privemex
                tokenRespuesta += CompletarCeros(entidad.Folio, 10);
                Console.Out.WriteLine("11-ID Privemex: " + CompletarCeros(entidad.Folio, 10));
                //Campo 12 Cuenta Daltelor
                tokenRespuesta += (entidad.CuentaWanda);
                Console.Out.WriteLine("12-Identification account: " + entidad.CuentaWanda);
                //Campo 13 ID Solicitud Daltelor
                tokenRespuesta += CompletarCeros(entidad.IDSolicitud, 12);
                Console.Out.WriteLine("13-Payment Order ID: " + CompletarCeros(entidad.IDSolicitud, 12));
                //Campo 14 Código Respuesta
                tokenRespuesta += "    ";
                Console.Out.WriteLine("14-Response Code: " + "    ");
                //Campo 15 Descripcion de proceso
                tokenRespuesta += "                    ";
                Console.Out.WriteLine("15-Response Code Description: " + "                    ");
                //Campo 16 Clave de rastreo
                tokenRespuesta += Completar(entidad.TrackingKey, 40);
                Console.Out.WriteLine("16-Tracking Key: " + Completar(entidad.TrackingKey, 40));
                //Campo 17 ID Devolucion
                tokenRespuesta += "            ";
                Console.Out.WriteLine("17-Return ID: " + "            ");
                //Campo 18 Descripcion Devolucion
                tokenRespuesta += "                    ";
                Console.Out.WriteLine("18-Return Description: " + "                    ");
                //Campo 19 Información Adicional
                tokenRespuesta += "                                        ";
                Console.Out.WriteLine("19-Additional Information: " + "                                        ");
                //Campo 20 FH transmisión a Banxico
                tokenRespuesta += "              ";
                Console.Out.WriteLine("20-Clearance DateTime: " + "              ");
                //Campo 21 FH recepcion Daltelor
                tokenRespuesta += "              ";
                Console.Out.WriteLine("21-Daltelor Reception DateTime: " + "              ");
                //campo 22 FH presentación devolución
                tokenRespuesta += "              ";
                Console.Out.WriteLine("22-Return Date: " + "              ");
                //campo 23 Reservado
                tokenRespuesta += "           ";
                Console.Out.WriteLine("23-Future Use: " + "           ");
                //campo 24 Codigo Respuesta
                tokenRespuesta += "000";
                Console.Out.WriteLine("24-Response: " + "000");
                //campo 25 Identificador
                tokenRespuesta += ("RA");
                Console.Out.WriteLine("25-Identificator: " + "RA");

            }
            catch (Exception e)
            {
                // As in the generators, the error is only logged. The returned token may stop
                // partway, and Genera0210 still appends it as field 63.
                Console.Out.WriteLine("Error Token mensaje Daltelor: " + e);
            } 
            return tokenRespuesta;
        }
        /// <summary>
        /// Returns the local date as MMdd, four characters; month 3 and day 7 give "0307". The year
        /// is not included; CalcularFechaToken adds it for the token.
        /// </summary>
        private string CalcularFecha()
        {
            // One reading of the clock, so the month and day always belong to the same date.
            DateTime ahora = DateTime.Now;
            string mes = ahora.Month.ToString();
            // Month and day below 10 get a leading zero, so each part always has two digits.
            if (mes.Length==1){
                mes = "0" + mes;
            }
            string dia = ahora.Day.ToString();
            if (dia.Length == 1){
                dia = "0" + dia;
            }
            string fecha = mes + dia;
            return fecha;
        }
        /// <summary>
        /// Returns the local time as hhmmss on a 24-hour clock, six characters: 9:05:30 gives
        /// "090530" and 21:05:30 gives "210530". All three parts come from one DateTime value, so
        /// the seconds cannot roll into the next minute between parts.
        /// </summary>
        private string CalcularTiempo()
        {
            DateTime ahora = DateTime.Now;
            string hora = ahora.Hour.ToString();
            if (hora.Length == 1)
            {
                hora = "0" + hora;
            }
            string minutos = ahora.Minute.ToString();
            if (minutos.Length == 1)
            {
                minutos = "0" + minutos;
            }
            string segundos = ahora.Second.ToString();
            if (segundos.Length == 1)
            {
                segundos = "0" + segundos;
            }
            return (hora+minutos+segundos);
        }
        /// <summary>
        /// Turns a hex string into '0' and '1' characters, eight per pair of hex digits, most
        /// significant bit first, so the first character is the bit for field 1. Convert.ToByte
        /// with base 16 accepts upper- and lower-case digits. An invalid digit throws
        /// FormatException, and an odd length makes the last Substring throw. For example, "9C" is
        /// 156 and gives "10011100".
        /// </summary>
        private string hex2binary2(string hex2)
        {
            string binario = "";
            for (int i = 0; i < hex2.Length; i = i + 2)
            {
                string par = hex2.Substring(i, 2);
                // Each pair is parsed as one byte, 0 to 255, so it always fits in eight bit
                // characters.
                byte valor = Convert.ToByte(par, 16);
                // Convert.ToString(valor, 2) drops leading zeros, for example 5 gives "101". Parsing
                // that as an int and formatting it with D8 restores them as "00000101". The
                // largest value, "11111111", still fits in an int.
                string bits = string.Format("{0:D8}", Int32.Parse(Convert.ToString(valor, 2)));
                binario = binario + bits;
            }
            return binario;
        }
        /// <summary>
        /// Gives a text exactly longitud characters wide: longer text is cut to its first longitud
        /// characters, and shorter text gets spaces on the right. "ABC" with 5 gives "ABC  ",
        /// "ABCDEFG" with 5 gives "ABCDE", and an empty text gives 5 spaces. A null campo throws at
        /// Length.
        /// </summary>
        private String Completar(string campo, int longitud)
        {
            // aux is taken before the cut, so after a cut it is already above longitud and the
            // loop adds nothing.
            int aux = campo.Length;
            if (campo.Length > longitud)
            {
                campo = campo.Substring(0, longitud);
            }
            while (aux < longitud) //completa con espacios derecha
            {
                campo = campo + " ";
                aux++;
            }
            return campo;
        }
        /// <summary>
        /// Adds zeros on the left until the text is longitud wide, but never cuts. "42" with 6
        /// gives "000042", "1234567" with 6 stays 7 characters, and an empty text gives six zeros.
        /// A null campo throws at Length. Callers that need an exact width, such as the trace
        /// number in Genera0220, cut the result themselves.
        /// </summary>
        private String CompletarCeros(string campo, int longitud)
        {
            int aux = campo.Length;
            while (aux < longitud) //completa con ceros derecha
            {
                campo = "0" + campo;
                aux++;
            }
            return campo;
        }
        /// <summary>
        /// Turns a decimal amount into whole cents without a point, then zero-pads it on the left
        /// to longitud. For example, "748500.00" gives "74850000" and, with 12, "000074850000".
        /// "12.5" gives "1250", "12.345" gives "1234" and "7" gives "700".
        /// </summary>
        public string CalcularMonto(string campo, int longitud) //campo{04}  (49) [$748500.00] {74850000}(12)
        {
            // Starts as the two cents digits used when there is no point; both branches below
            // replace it with the cents actually found.
            string ceros = "00";
            int punto;
            if (campo.Contains("."))
            {
                punto = campo.IndexOf(".");
                // Two digits after the point are taken as cents directly. Every other case takes
                // the first two decimals, padded with zeros: one decimal digit gets a zero, no
                // decimal digit gets two, and three or more keep the first two.
                if ((campo.Length - 3) == punto)
                {
                    ceros = campo.Substring(campo.Length - 2, 2);
                    campo = campo.Substring(0, punto) + ceros;
                }
                else
                {
                    // For example, "12." has its point as the last character, so the test above
                    // fails, and the empty decimals padded with "00" give "1200".
                    ceros = (campo.Substring(punto + 1) + "00").Substring(0, 2);

                    campo = campo.Substring(0, punto) + ceros;
                }
                // Only a second point, which the rebuild above can carry into the cents, is left
                // for this Replace to remove.
                campo = campo.Replace(".", "");

            }
            else
            {
                // No point means whole units, so two zeros are appended as cents. An empty string
                // becomes "00", and with longitud 12 the result is twelve zeros.
                campo = campo + ceros;
            }

            // The padding only lengthens: an amount with more digits than longitud is returned
            // whole, so the field widens.
            int aux = campo.Length;
            while (aux < longitud) //completa con ceros derecha
            {
                campo = "0" + campo;
                aux++;
            }
            return campo;
        }

        /// <summary>
        /// Builds a 0220 message from entidad alone, with a fixed header and no request text. The
        /// steps before the try rewrite entidad.Monto into 12-digit cents and derive the trace
        /// number, retrieval reference, token and response code. They run outside the try, so a
        /// null Monto or ReferenciaNumerica throws to the caller. Because Monto is overwritten, a
        /// second call on the same entity converts it again: "74850000" has no point, so it becomes
        /// "007485000000".
        /// </summary>
        public string Genera0220(EntToken entidad)
        {
            string respuesta = "";
            string bitmap = "";
            string fecha = CalcularFecha();
            string hora = CalcularTiempo();
            // This must run before ArmaToken0220, which pads Monto to 20 for its field 7. For
            // example, "748500.00" becomes "000074850000" here and "00000000000074850000" in the
            // token.
            entidad.Monto = CalcularMonto(entidad.Monto, 12);
            // The same numeric reference feeds both the trace number (6 wide) and the retrieval
            // reference (12 wide). CompletarCeros does not cut, so a reference longer than 6
            // digits keeps its first 6 in field 11, as in SPEIIn.Genera0200.
            string  stan = CompletarCeros(entidad.ReferenciaNumerica, 6).Substring(0, 6);
            string rrn = CompletarCeros(entidad.ReferenciaNumerica, 12);
            // ArmaToken0220 catches its own exceptions, so a failure inside it yields a short
            // token here rather than stopping the message. It also rewrites IDDevolucion and three
            // text fields of entidad.
            string token = ArmaToken0220(entidad);
            // CodResp is padded to 4 first, so "1" and "0001" both match the cases in Campo39 and
            // give "83". A code Campo39 does not list, such as "0005", passes through with 4
            // characters.
            string cod = CompletarCeros(entidad.CodResp, 4);
            cod = Campo39(cod);
            Console.Out.WriteLine("****Funcion Genera 0220****");
            try
            {
                // A fixed header, unlike the 0210 replies, which echo the first 12 characters of
                // the request.
                respuesta += "ISO026000050"; // header
                Console.Out.WriteLine("Header: " + "ISO026000050");
                respuesta += "0220"; //tipo de mensaje
                Console.Out.WriteLine("Request: " + "0220");
                respuesta += "B238C4012E81801A"; //Bitmaps...
                bitmap = "B238C4012E81801A";
                Console.Out.WriteLine("Primary Bitmap: " + bitmap);
                bitmap = hex2binary2(bitmap); //convierte el Hexadecimal a Binario
                Console.Out.WriteLine("Primary extended Bitmap: " + bitmap);
                for (int campo = 1; campo <= 64; campo++) //elementos mensajes
                {
                    if (bitmap.Substring(0, 1).Equals("1")) //campo es si marca 1
                    {
                        switch (campo)
                        {
                            case 1:
                                respuesta += "000000000000009C";
                                Console.Out.WriteLine("01-Secundary Bitmap: " + "000000000000009C");
                                break;
                            case 3:
                                respuesta += "040000";
                                Console.Out.WriteLine("03-Processing Code: " + "040000");
                                break;
                            case 4:
                                respuesta +=entidad.Monto;
                                Console.Out.WriteLine("04-Amount: " + entidad.Monto);
                                break;
                            case 7:
                                // MMdd followed by hhmmss, ten characters, from the same two
                                // readings used by fields 12, 13 and 17.
                                respuesta += fecha + hora;
                                Console.Out.WriteLine("07-Transmission date & time: " + fecha + hora);
                                break;
                            case 11:
                                respuesta += stan;
                                Console.Out.WriteLine("11-System trace audit number: " + stan);
                                break;
                            case 12:
                                respuesta += hora;
                                Console.Out.WriteLine("12-Local transaction time: " + hora);
                                break;
                            case 13:
                                respuesta += fecha;
                                Console.Out.WriteLine("13-Local transaction date: " + fecha);
                                break;
                            case 17:
                                respuesta += fecha;
                                Console.Out.WriteLine("17-Capture Date: " + fecha);
                                break;
                            case 18:
                                // Field 18 is "6032" here, while both 0210 replies write "5711".
                                respuesta += "6032";
                                Console.Out.WriteLine("18-Merchant Type: " + "6032");
                                break;
                            case 22:
                                respuesta += "012";
                                Console.Out.WriteLine("22-entry Mode: " + "012");
                                break;
                            case 25:
                                respuesta += "00"; 
                                Console.Out.WriteLine("25-condition Code: " + "00");
                                break;
                            case 32:
                                respuesta += "03697";
                                Console.Out.WriteLine("32-Acquirer institution identification code: " + "03697");
                                break;
                            case 35:
                                // Field 35 is a fixed literal here, while the 0210 replies copy
                                // entidad.Track2.
                                respuesta += "210000000000000000=0000";
                                Console.Out.WriteLine("35-Track2: " + "210000000000000000=0000");
                                break;
                            case 37:
                                respuesta += rrn;
                                Console.Out.WriteLine("37-Retrieval Reference Number: " + rrn);
                                break;
                            case 38:
                                respuesta += "000345";
                                Console.Out.WriteLine("38-Authorization Identification Response: " + "000345");
                                break;
                            case 39:
                                respuesta +=cod;
                                Console.Out.WriteLine("39-Response Code: " + cod);
                                break;
                            case 41:
                                respuesta += "88880099        ";
                                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + "88880099        ");
                                break;
                            case 43:
                                respuesta += "GRUPO FINANCIERO PRIVEMEX    MEXICO    DFMX";
                                Console.Out.WriteLine("43-Card Acceptor Name/Location: " + "GRUPO FINANCIERO PRIVEMEX    MEXICO\u00A0\u00A0\u00A0\u00A0DFMX");
                                break;
                            case 48:
                                respuesta +="0278248452            00010100";
                                Console.Out.WriteLine("48-Retailer Data: " + "0278248452            00010100");
                                break;
                            case 49:
                                respuesta +="484";
                                Console.Out.WriteLine("49-Transaction Currency Code: " + "484");
                                break;
                            case 60:
                                respuesta +=("016B697WDA1+0000000");
                                Console.Out.WriteLine("60-Terminal Data: " + "016B697WDA1+0000000");
                                break;
                            case 61:
                                respuesta +=("0190000000000000000000");
                                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: " + "0190000000000000000000");
                                break;
                            case 63:
                                respuesta += token;
                                Console.Out.WriteLine("63-POS Additional Data: " + token);
                                break;
                        }
                    }
                    bitmap = bitmap.Substring(1);
                }
                // The same trailer as the 0210 replies, again ending with the character whose code
                // is 3.
                respuesta += ("020000000000000000000P0009001001001012  HOSTMPG 0003800000000000000000000000000000000000000" + Convert.ToChar(03));
            }
            catch (Exception e)
            {
                // Only logged; the text built up to the failing field is returned as the message.
                Console.Out.WriteLine("Error parser mensaje 0220: " + e);
            } 
          return respuesta;
        }
        /// <summary>
        /// Builds the field 63 token for Genera0220 in the same 25-field order as ArmaToken, with
        /// different sources. The two accounts are appended unpadded, fields 10, 14, 15, 17 and 19
        /// come from the entity, CuentaWanda is zero-padded to 19, fields 20 and 22 depend on
        /// IDDevolucion, and fields 24 and 25 are "200" and "RP". Besides the three padded text
        /// fields, it strips the spaces out of entidad.IDDevolucion and stores that back. A null
        /// text property throws, and the catch returns the token built so far.
        /// </summary>
        public string ArmaToken0220(EntToken entidad)
        {
            string tokenRespuesta = "";
            try
            {
                Console.Out.WriteLine("****Funcion Arma Token 0220****");
                tokenRespuesta = "516& 0000200516! QX00504 ";
                Console.Out.WriteLine("Header: " + "516& 0000200516! QX00504 ");
                //Campo 1 Nombre Ordenante.
                entidad.NomOrdenante = Completar(entidad.NomOrdenante.Trim(), 60);
                tokenRespuesta += entidad.NomOrdenante;
                Console.Out.WriteLine("01-Principal Name: " + entidad.NomOrdenante);
                //Campo 2 Cuenta Ordenante
                tokenRespuesta += (entidad.CuentaOrdenante);
                Console.Out.WriteLine("02-Principal Key(Clabe): " + entidad.CuentaOrdenante);
                //Campo 3 RFC Ordenante
                tokenRespuesta += Completar(entidad.RFCOrdenante.Trim(), 13);
                Console.Out.WriteLine("03-Principal RFC: " + Completar(entidad.RFCOrdenante.Trim(), 13));
                //Campo 4 Nombre Beneficiario
                entidad.NomBeneficiario = Completar(entidad.NomBeneficiario.Trim(), 60);
                tokenRespuesta += entidad.NomBeneficiario;
                Console.Out.WriteLine("04-Beneficiary Name: " + entidad.NomBeneficiario);
                //Campo 5 Cuenta Beneficiario
                tokenRespuesta += (entidad.CuentaBeneficiario);
                Console.Out.WriteLine("05-Beneficiary Key(Clabe): " + entidad.CuentaBeneficiario);
                //Campo 6 Concepto
                entidad.ConceptoPago = Completar(entidad.ConceptoPago.Trim(), 40);
                tokenRespuesta += entidad.ConceptoPago;
                Console.Out.WriteLine("06-Payment Item: " + entidad.ConceptoPago);
                //Campo 7 Monto
                tokenRespuesta += CompletarCeros(entidad.Monto, 20);
                Console.Out.WriteLine("07-Operation Amount: " + CompletarCeros(entidad.Monto, 20));
                //Campo 8 Referencia Numerica
                tokenRespuesta += CompletarCeros(entidad.ReferenciaNumerica, 10);
                Console.Out.WriteLine("08-Numeric Reference: " + CompletarCeros(entidad.ReferenciaNumerica, 10));
                //Campo 9 ID Institucion Ordenante
                tokenRespuesta += "          ";
                Console.Out.WriteLine("09-ID Institution ORD: " + "          ");
                //Campo 10 ID Institucion Beneficiario
                tokenRespuesta += Completar(entidad.IDInstitucion, 10);
                Console.Out.WriteLine("10-ID Institution BEN: " + Completar(entidad.IDInstitucion, 10));
                //Campo 11 Folio Privemex
                tokenRespuesta += CompletarCeros(entidad.Folio, 10);
                Console.Out.WriteLine("11-ID Privemex: " + CompletarCeros(entidad.Folio, 10));
                //Campo 12 Cuenta Daltelor
                tokenRespuesta += CompletarCeros(entidad.CuentaWanda, 19);
                Console.Out.WriteLine("12-Identification account: " + CompletarCeros(entidad.CuentaWanda, 19));
                //Campo 13 ID Solicitud Daltelor
                tokenRespuesta += CompletarCeros(entidad.IDSolicitud, 12);
                Console.Out.WriteLine("13-Payment Order ID: " + CompletarCeros(entidad.IDSolicitud, 12));
                //Campo 14 Código Respuesta
                tokenRespuesta += CompletarCeros(entidad.CodResp, 4);
                Console.Out.WriteLine("14-Response Code: " + CompletarCeros(entidad.CodResp, 4));
                //Campo 15 Descripcion de proceso
                tokenRespuesta += Completar(entidad.DescProceso, 20);
                Console.Out.WriteLine("15-Response Code Description: " + Completar(entidad.DescProceso, 20));
                //Campo 16 Clave de rastreo
                tokenRespuesta += Completar(entidad.TrackingKey, 40);
                Console.Out.WriteLine("16-Tracking Key: " + Completar(entidad.TrackingKey, 40));
                //Campo 17 ID Devolucion
                tokenRespuesta += Completar(entidad.IDDevolucion, 12);
                Console.Out.WriteLine("17-Return ID: " + Completar(entidad.IDDevolucion, 12));
                //Campo 18 Descripcion Devolucion
                tokenRespuesta += "                    ";
                Console.Out.WriteLine("18-Return Description: " + "                    ");
                //Campo 19 Información Adicional
                tokenRespuesta += Completar(entidad.Adicional, 40);
                Console.Out.WriteLine("19-Additional Information: " + Completar(entidad.Adicional, 40));
                //Campo 20 FH transmisión a Banxico
                entidad.IDDevolucion = entidad.IDDevolucion.Replace(" ", "");
                if (entidad.IDDevolucion.Length >= 1)
                {
                    tokenRespuesta += "              ";
                    Console.Out.WriteLine("20-Clearance DateTime: " + "              ");
                }
                else
                {
                    // CalcularFechaToken followed by CalcularTiempo gives yyyyMMdd then hhmmss, 14
                    // characters for a four-digit year.
                    tokenRespuesta += (CalcularFechaToken() + CalcularTiempo());
                    Console.Out.WriteLine("20-Clearance DateTime: " + CalcularFechaToken() + CalcularTiempo());
                }
                //Campo 21 FH recepcion Daltelor
                tokenRespuesta += "              ";
                Console.Out.WriteLine("21-Daltelor Reception DateTime: " + "              ");
                //campo 22 FH presentación devolución
                if (entidad.IDDevolucion.Length >= 1)
                {
                    tokenRespuesta += (CalcularFechaToken() + CalcularTiempo());
                    Console.Out.WriteLine("22-Return Date: " + CalcularFechaToken() + CalcularTiempo());
                }
                else
                {
                    tokenRespuesta += "              ";
                    Console.Out.WriteLine("22-Return Date: " + "              ");
                }
                //campo 23 Reservado
                tokenRespuesta += "           ";
                Console.Out.WriteLine("23-Future Use: " + "           ");
                //campo 24 Codigo Respuesta
                tokenRespuesta += "200";
                Console.Out.WriteLine("24-Response: " + "200");
                //campo 25 Identificador
                tokenRespuesta += ("RP");
                Console.Out.WriteLine("25-Identificator: " + "RP");

            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Error Token mensaje Daltelor: " + e);
            } 
            return tokenRespuesta;
        }
        /// <summary>
        /// Returns yyyyMMdd from one clock reading. Month and day are zero-padded but the year is
        /// not, so the result has 8 characters for years 1000 to 9999. Month 3 and day 7 end it in
        /// "0307".
        /// </summary>
        private string CalcularFechaToken()
        {
            DateTime ahora = DateTime.Now;
            string año = ahora.Year.ToString();
            string mes = ahora.Month.ToString();
            if (mes.Length == 1)
            {
                mes = "0" + mes;
            }
            string dia = ahora.Day.ToString();
            if (dia.Length == 1)
            {
                dia = "0" + dia;
            }
            string fecha = año + mes + dia;
            return fecha;
        }
        /// <summary>
        /// Maps a four-character code to a field 39 value by exact string match, so the input must
        /// already be zero-padded to 4, as Genera0220 does. Several codes share a result: "0001"
        /// and "0017" both give "83", "0014" and "0019" give "30", "0015" and "0016" give "12", and
        /// "0020" and "0021" give "P1". Any other input, including null, is returned unchanged.
        /// </summary>
        private string Campo39(string respuesta)
        {
            switch (respuesta)
            {
                case "0000":
                    respuesta = "00";
                    break;
                case "0001":
                    respuesta = "83";
                    break;
                case "0002":
                    respuesta = "62";
                    break;
                case "0003":
                    respuesta = "41";
                    break;
                case "0014":
                    respuesta = "30";
                    break;
                case "0015":
                    respuesta = "12";
                    break;
                case "0016":
                    respuesta = "12";
                    break;
                case "0017":
                    respuesta = "83";
                    break;
                case "0019":
                    respuesta = "30";
                    break;
                case "0020":
                    respuesta = "P1";
                    break;
                case "0021":
                    respuesta = "P1";
                    break;
                case "0068":
                    respuesta = "06";
                    break;
                default:
                    break;
            }
            return respuesta;
        }


        //Funcion para validaciones
        public string Genera0210Rechazo(string text, entMensaje entidad, EntToken entidadTok)
        {
            string recibido = text;
            string respuesta = "";
            string bitmap = "";
            string fecha = CalcularFecha();
            string hora = CalcularTiempo();
            Console.Out.WriteLine("****Funcion Genera SPEI-OUT Rechazo 0210****");
            try
            {
                respuesta += recibido.Substring(0, 12); //requesrt
                Console.Out.WriteLine("Header: " + recibido.Substring(0, 12));
                recibido = recibido.Substring(12);
                respuesta += "0210"; //msg
                Console.Out.WriteLine("Header: " + "0210");
                recibido = recibido.Substring(4);
                respuesta += "B238C4012E81801A"; //bitmap
                bitmap = "B238C4012E81801A";
                Console.Out.WriteLine("Primary Bitmap: " + bitmap);
                bitmap = hex2binary2(bitmap); //convierte el Hexadecimal a Binario
                Console.Out.WriteLine("Primary extended Bitmap: " + bitmap);
                for (int campo = 1; campo <= 64; campo++) //elementos mensajes
                {
                    if (bitmap.Substring(0, 1).Equals("1"))
                    {
                        switch (campo)
                        {
                            case 1:
                                respuesta += "000000000000009C";
                                Console.Out.WriteLine("01-Secundary Bitmap: " + "000000000000009C");
                                break;
                            case 3:
                                respuesta += "040000";
                                Console.Out.WriteLine("03-Processing Code: " + "040000");
                                break;
                            case 4:
                                respuesta += entidad.Monto;
                                Console.Out.WriteLine("04-Amount: " + entidad.Monto);
                                break;
                            case 7:
                                respuesta += entidad.TransDateTime;
                                Console.Out.WriteLine("07-Transmission date & time: " + entidad.TransDateTime);
                                break;
                            case 11:
                                respuesta += entidad.AuditNumber;
                                Console.Out.WriteLine("11-System trace audit number: " + entidad.AuditNumber);
                                break;
                            case 12:
                                respuesta += hora;
                                Console.Out.WriteLine("12-Local transaction time: " + hora);
                                break;
                            case 13:
                                respuesta += fecha;
                                Console.Out.WriteLine("13-Local transaction date: " + fecha);
                                break;
                            case 17:
                                respuesta += fecha;
                                Console.Out.WriteLine("17-Capture Date: " + fecha);
                                break;
                            case 18:
                                respuesta += "5711";
                                Console.Out.WriteLine("18-Merchant Type: " + "5711");
                                break;
                            case 22:
                                respuesta += "012";
                                Console.Out.WriteLine("22-entry Mode: " + "012");
                                break;
                            case 32:
                                respuesta += "012";
                                Console.Out.WriteLine("32-Acquirer institution identification code: " + "012");
                                break;
                            case 35:
                                respuesta += entidad.Track2;
                                Console.Out.WriteLine("35-Track2: " + entidad.Track2);
                                break;
                            case 37:
                                respuesta += entidad.RefNumber;
                                Console.Out.WriteLine("37-Retrieval Reference Number: " + entidad.RefNumber);
                                break;
                            case 38:
                                respuesta += "862393";
                                Console.Out.WriteLine("38-Authorization Identification Response: " + "862393");
                                break;
                            case 39:
                                // This fixed response code is the value that sets this reply apart
                                // from the one Genera0210 writes.
                                respuesta += "90";
                                Console.Out.WriteLine("39-Response Code: " + "90");
                                break;
                            case 41:
                                respuesta += entidad.TermID;
                                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + entidad.TermID);
                                break;
                            case 48:
                                respuesta += "0278248452            00010100";
                                Console.Out.WriteLine("48-Retailer Data: " + "0278248452            00010100");
                                break;
                            case 49:
                                respuesta += "484";
                                Console.Out.WriteLine("49-Transaction Currency Code: " + "484");
                                break;
                            case 60:
                                respuesta += "016B697WDA1+0000000";
                                Console.Out.WriteLine("60-Terminal Data: " + "016B697WDA1+0000000");
                                break;
                            case 61:
                                respuesta += "0190000000000000000000";
                                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: " + "0190000000000000000000");
                                break;
                            case 63:
                                // ArmaTokenRechazo still trims and pads the three text fields of
                                // entidadTok in place, and the token is stored in entidad.Token as
                                // well as appended.
                                entidad.Token = ArmaTokenRechazo(entidadTok); //Token de privemex
                                respuesta += entidad.Token;
                                Console.Out.WriteLine("63-POS Additional Data: " + entidad.Token);
                                break;
                        }
                    }
                    bitmap = bitmap.Substring(1);
                }
                respuesta += ("020000000000000000000P0009001001001012  HOSTMPG 0003800000000000000000000000000000000000000" + Convert.ToChar(03));
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Error parser respuesta 0210: " + e);
            }

            return respuesta;
        }
        /// <summary>
        /// Builds the field 63 token for the rejection reply. It matches ArmaToken except that
        /// fields 11, 13 and 16 are blank, so Folio, IDSolicitud and TrackingKey are never read,
        /// and a null in any of them cannot make it throw. It still rewrites NomOrdenante,
        /// NomBeneficiario and ConceptoPago with their padded forms, and CuentaWanda is again
        /// appended without padding.
        /// </summary>
        public string ArmaTokenRechazo(EntToken entidad)
        {
            string tokenRespuesta = "";
            try
            {
                Console.Out.WriteLine("****Funcion Arma Token****");
                tokenRespuesta = "516& 0000200516! QX00504 ";
                Console.Out.WriteLine("Header: " + "516& 0000200516! QX00504 ");
                //Campo 1 Nombre Ordenante.
                entidad.NomOrdenante = Completar(entidad.NomOrdenante.Trim(), 60);
                tokenRespuesta += entidad.NomOrdenante;
                Console.Out.WriteLine("01-Principal Name: " + entidad.NomOrdenante);
                //Campo 2 Cuenta Ordenante
                tokenRespuesta += Completar(entidad.CuentaOrdenante, 18);
                Console.Out.WriteLine("02-Principal Key(Clabe): " + Completar(entidad.CuentaOrdenante, 18));
                //Campo 3 RFC Ordenante
                tokenRespuesta += Completar(entidad.RFCOrdenante.Trim(), 13);
                Console.Out.WriteLine("03-Principal RFC: " + Completar(entidad.RFCOrdenante.Trim(), 13));
                //Campo 4 Nombre Beneficiario
                entidad.NomBeneficiario = Completar(entidad.NomBeneficiario.Trim(), 60);
                tokenRespuesta += entidad.NomBeneficiario;
                Console.Out.WriteLine("04-Beneficiary Name: " + entidad.NomBeneficiario);
                //Campo 5 Cuenta Beneficiario
                tokenRespuesta += Completar(entidad.CuentaBeneficiario, 18);
                Console.Out.WriteLine("05-Beneficiary Key(Clabe): " + Completar(entidad.CuentaBeneficiario, 18));
                //Campo 6 Concepto
                entidad.ConceptoPago = Completar(entidad.ConceptoPago.Trim(), 40);
                tokenRespuesta += entidad.ConceptoPago;
                Console.Out.WriteLine("06-Payment Item: " + entidad.ConceptoPago);
                //Campo 7 Monto
                tokenRespuesta += CompletarCeros(entidad.Monto, 20);
                Console.Out.WriteLine("07-Operation Amount: " + CompletarCeros(entidad.Monto, 20));
                //Campo 8 Referencia Numerica
                tokenRespuesta += CompletarCeros(entidad.ReferenciaNumerica, 10);
                Console.Out.WriteLine("08-Numeric Reference: " + CompletarCeros(entidad.ReferenciaNumerica, 10));
                //Campo 9 ID Institucion Ordenante
                tokenRespuesta += "          ";
                Console.Out.WriteLine("09-ID Institution ORD: " + "          ");
                //Campo 10 ID Institucion Beneficiario
                tokenRespuesta += "          ";
                Console.Out.WriteLine("10-ID Institution BEN: " + "          ");
                //Campo 11 Folio Privemex
                tokenRespuesta += "          ";
                Console.Out.WriteLine("11-ID Privemex: " + "          ");
                //Campo 12 Cuenta Daltelor
                tokenRespuesta += (entidad.CuentaWanda);
                Console.Out.WriteLine("12-Identification account: " + entidad.CuentaWanda);
                //Campo 13 ID Solicitud Daltelor
                tokenRespuesta += "            ";
                Console.Out.WriteLine("13-Payment Order ID: " + "              ");
                //Campo 14 Código Respuesta
                tokenRespuesta += "    ";
                Console.Out.WriteLine("14-Response Code: " + "    ");
                //Campo 15 Descripcion de proceso
                tokenRespuesta += "                    ";
                Console.Out.WriteLine("15-Response Code Description: " + "                    ");
                //Campo 16 Clave de rastreo
                tokenRespuesta += "                                        ";
                Console.Out.WriteLine("16-Tracking Key: " + "                                        ");
                //Campo 17 ID Devolucion
                tokenRespuesta += "            ";
                Console.Out.WriteLine("17-Return ID: " + "            ");
                //Campo 18 Descripcion Devolucion
                tokenRespuesta += "                    ";
                Console.Out.WriteLine("18-Return Description: " + "                    ");
                //Campo 19 Información Adicional
                tokenRespuesta += "                                        ";
                Console.Out.WriteLine("19-Additional Information: " + "                                        ");
                //Campo 20 FH transmisión a Banxico
                tokenRespuesta += "              ";
                Console.Out.WriteLine("20-Clearance DateTime: " + "              ");
                //Campo 21 FH recepcion Daltelor
                tokenRespuesta += "              ";
                Console.Out.WriteLine("21-Daltelor Reception DateTime: " + "              ");
                //campo 22 FH presentación devolución
                tokenRespuesta += "              ";
                Console.Out.WriteLine("22-Return Date: " + "              ");
                //campo 23 Reservado
                tokenRespuesta += "           ";
                Console.Out.WriteLine("23-Future Use: " + "           ");
                //campo 24 Codigo Respuesta
                tokenRespuesta += "000";
                Console.Out.WriteLine("24-Response: " + "000");
                //campo 25 Identificador
                tokenRespuesta += ("RA");
                Console.Out.WriteLine("25-Identificator: " + "RA");

            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Error Token mensaje Daltelor: " + e);
            }
            return tokenRespuesta;
        }

       
    }

}
