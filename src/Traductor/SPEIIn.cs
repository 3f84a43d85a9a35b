/*
 * Builds a fixed-layout 0200 request message as text from an EntToken. Genera0200 first normalizes
 * the amount, audit number and retrieval value, and builds the field-63 token through ArmaToken.
 * It then expands a fixed hexadecimal bitmap into 64 bits, appends the value of each field whose
 * bit is set in ascending order, and ends with a fixed trailer. Completar and CompletarCeros give
 * every token part a fixed width, so each part's position depends on the widths before it. Both
 * public builders write normalized values back into the entity and log each field to the console.
 */
using System;

namespace Traductor
{
    public class SPEIIn
    {
        /// <summary>
        /// Returns the message text; an error while appending fields is logged, and the text built
        /// up to that point is returned.
        /// </summary>
        public string Genera0200(EntToken entidad) {
            var mensaje0200 = "";
            var bitmap = "";
            // The date is MMdd and the time is HHmmss; they feed fields 7, 12, 13 and 17.
            var fecha = CalcularFecha();
            var hora = CalcularTiempo();
            // Monto is overwritten with its cents form before ArmaToken reads it, so message and
            // token carry the same value: "150.5" becomes "000000015050" here and is later widened
            // to 20 digits in the token. A second call on the same entity starts from that result
            // and appends another "00".
            entidad.Monto = CalcularMonto(entidad.Monto, 12);
            // Keeps the first 6 characters of the reference, or left-pads it with zeros: "42"
            // gives "000042", "1234567" gives "123456".
            var auditoria = CompletarCeros(entidad.ReferenciaNumerica,6);
            // Always 12 characters, taken from the right end of the zero-padded tracking key.
            var retrival = CalcularRetrival(entidad.TrackingKey);
            // Built before the try block, so an exception inside ArmaToken reaches the caller and no
            // message is built.
            var token = ArmaToken(entidad);

            Console.WriteLine("****Funcion Genera 0200****");
            try {
                //Header 
                mensaje0200 += "ISO026000050";
                Console.WriteLine("Header: ISO026000050");
                //Request
                mensaje0200 += "0200";
                Console.WriteLine("Request: 0200");
                //Primary Bitmap
                bitmap = "B238C40128A1801A";
                mensaje0200 += bitmap;
                Console.WriteLine("Primary Bitmap: " + bitmap);
                //Primary Bitmap Extendido
                bitmap = hex2binary2(bitmap);
                Console.WriteLine("Primary extended Bitmap: " + bitmap);
                //Obtiene los campos indicados
                for (int campoBinary = 1; campoBinary <= 64; campoBinary++) {
                    //toma la primera posición del bitmap 1 indica que trae el campo
                    if (bitmap.Substring(0, 1).Equals("1"))
                    {
                        // The loop always tests the first character and then drops it, so on pass
                        // n that character is bit n and campoBinary is the field number; a set bit
                        // with no matching case appends nothing, so the bitmap and these cases
                        // must agree for later fields to sit in the right place.
                        switch (campoBinary) {
                            case 1:
                                // Field 1 is appended as fixed text; the loop itself reads only
                                // the 64 primary bits.
                                mensaje0200 += ("000000000000009C");
                                Console.WriteLine("01-Secundary Bitmap: 000000000000009C");
                                break;
                            case 3:
                                mensaje0200 += "040000";
                                Console.WriteLine("03-Processing Code: 040000");
                                break;
                            case 4:
                                // Field 4 is the cents amount from CalcularMonto, at least 12
                                // digits.
                                mensaje0200 += entidad.Monto;
                                Console.WriteLine("04-Amount: " + entidad.Monto);
                                break;
                            case 7:
                                // Field 7 is MMdd followed by HHmmss, ten digits in all.
                                mensaje0200 += (fecha + hora);
                                Console.WriteLine("07-Transmission date & time: " + fecha + hora);
                                break;
                            case 11:
                                mensaje0200 += auditoria;
                                Console.WriteLine("11-System trace audit number: " + auditoria);
                                break;
                            case 12:
                                mensaje0200 += hora;
                                Console.WriteLine("12-Local transaction time: " + hora);
                                break;
                            case 13:
                                mensaje0200 += fecha;
                                Console.WriteLine("13-Local transaction date: " + fecha);
                                break;
                            case 17:
                                mensaje0200 += fecha;
                                Console.WriteLine("17-Capture Date: " + fecha);
                                break;
                            case 18:
                                mensaje0200 += "6032";
                                Console.WriteLine("18-Merchant Type: 6032");
                                break;
                            case 22:
                                mensaje0200 += "012";
                                Console.WriteLine("22-entry Mode: 012");
                                break;
                            case 32:
                                mensaje0200 += "03697";
                                Console.WriteLine("32-Acquirer institution identification code: 03697");
                                break;
                            case 35:
                                mensaje0200 += "210000000000000000=0000";
                                Console.WriteLine("35-Track2: 210000000000000000=0000");
                                break;
                            case 37:
                                // Field 37 is the 12-character value from CalcularRetrival.
                                mensaje0200 += retrival;
                                Console.WriteLine("37-Retrieval Reference Number: " + retrival);
                                break;
                            case 38:
                                mensaje0200 += "000345";
                                Console.WriteLine("38-Authorization Identification Response: 000345");
                                break;
                            case 39:
                                mensaje0200 += "00";
                                Console.WriteLine("39-Response Code: 00");
                                break;
                            case 41:
                                mensaje0200 += "88880099        ";
                                Console.WriteLine("41-Card Acceptor Terminal Identification: 88880099        ");
                                break;
                            case 43:
                                // 40 fixed: name 22, city 13, state 3, country 2.
                                mensaje0200 += "GRUPO FINANCIERO PRIVE    MEXICO    DFMX";
                                Console.WriteLine("43-Card Acceptor Name/Location: GRUPO FINANCIERO PRIVE    MEXICO\u00A0\u00A0\u00A0\u00A0DFMX");
                                break;
                            case 48:
                                mensaje0200 += "0278248452            00010100";
                                Console.WriteLine("48-Retailer Data: 0278248452            00010100");
                                break;
                            case 49:
                                mensaje0200 += "484";
                                Console.WriteLine("49-Transaction Currency Code: 484");
                                break;
                            case 60:
                                // Length 016, then the 16 characters, laid out as in SPEIOut.
                                mensaje0200 += "016B697VALV+0000000";
                                Console.WriteLine("60-Terminal Data: 016B697VALV+0000000");
                                break;
                            case 61:
                                mensaje0200 += "0190000000000000000000";
                                Console.WriteLine("61-POS Card Issuer Category Response Code Data: 0190000000000000000000");
                                break;
                            case 63:
                                // The token from ArmaToken, appended unchanged.
                                mensaje0200 += (token);
                                Console.WriteLine("63-POS Additional Data: " + token);
                                break;
                        }
                    }

                    //Borra el campo actual para que pase al siguiente
                    bitmap = bitmap.Substring(1);
                }

                // Fixed trailer after the last field, ending with character code 3 (ASCII ETX).
                mensaje0200 += "020000000000000000000P0009001001001012  HOSTMPG 0003800000000000000000000000000000000000000" + (char)0x3;
            }
            catch (Exception ex) {
                // The exception is swallowed, so the caller gets the partly built message.
                Console.WriteLine("Error parser respuesta 0200: " + ex);
            }

            return mensaje0200;
        }
        /// <summary>
        /// Builds the field-63 token: a fixed header, then 25 numbered fixed-width parts, each
        /// either fitted from an entity value or filled with spaces. A null among the values it
        /// reads makes Trim or a padding helper throw; the exception is logged and rethrown.
        /// </summary>
        public string ArmaToken(EntToken entidad) {
                var token = "";
            try
            {
                Console.WriteLine("****Funcion Arma Token****");
                token = "516& 0000200516! QX00504 ";
                Console.WriteLine("Header: 516& 0000200516! QX00504 ");

                //Nombre Ordenante 60 posiciones 
                entidad.NomOrdenante = Completar((entidad.NomOrdenante).Trim(), 60);
                token += entidad.NomOrdenante;
                Console.WriteLine("01-Principal Name: " + entidad.NomOrdenante);

                //Cuenta Ordenante clabe 18 posiciones 
                token += Completar(entidad.CuentaOrdenante, 18);
                Console.WriteLine("02-Principal Key(Clabe): " + Completar(entidad.CuentaOrdenante, 18));

                //RFC Ordenante  13 posiciones
                token += (Completar((entidad.RFCOrdenante).Trim(), 13));
                Console.WriteLine("03-Principal RFC: " + Completar((entidad.RFCOrdenante).Trim(), 13));

                //Nombre Beneficiario 60 posiciones 
                entidad.NomBeneficiario = Completar((entidad.NomBeneficiario).Trim(), 60);
                token += entidad.NomBeneficiario;
                Console.WriteLine("04-Beneficiary Name: " + entidad.NomBeneficiario);

                //Cuenta Beneficiario  clabe  18 posiciones
                token += (Completar(entidad.CuentaBeneficiario, 18));
                Console.WriteLine("05-Beneficiary Key(Clabe): " + Completar(entidad.CuentaBeneficiario, 18));

                //Concepto 40 posiciones
                entidad.ConceptoPago = Completar((entidad.ConceptoPago).Trim(), 40);
                token += (entidad.ConceptoPago);
                Console.WriteLine("06-Payment Item: " + entidad.ConceptoPago);

                //Importe  20 posiciones
                token += (CompletarCeros(entidad.Monto, 20));
                Console.WriteLine("07-Operation Amount: " + CompletarCeros(entidad.Monto, 20));

                //Numerico  10 posiciones
                token += (CompletarCeros(entidad.ReferenciaNumerica, 10));
                Console.WriteLine("08-Numeric Reference: " + CompletarCeros(entidad.ReferenciaNumerica, 10));

                //ID Institucion Ordenante
                token += ("          ");
                Console.WriteLine("09-ID Institution ORD:           ");

                //ID Institucion Beneficiario
                token += ("          ");
                Console.WriteLine("10-ID Institution BEN:           ");

                //ID Privemex  10 posiciones
                token += (CompletarCeros(entidad.Folio, 10));
                Console.WriteLine("11-ID Privemex: " + CompletarCeros(entidad.Folio, 10));

                //Cuenta Identificacion
                token += ("                   ");
                Console.WriteLine("12-Identification account:                    ");

                //Orden de pago
                token += ("            ");
                Console.WriteLine("13-Payment Order ID:             ");

                //Codigo Respuesta
                token += ("    ");
                Console.WriteLine("14-Response Code:     ");

                //Descripcion Codigo Respuesta
                token += ("                    ");
                Console.WriteLine("15-Response Code Description:                     ");

                //Clave de rastreo  40 posiciones
                token += (Completar(entidad.TrackingKey, 40));
                Console.WriteLine("16-Tracking Key: " + Completar(entidad.TrackingKey, 40));

                //ID Devolucion
                token += ("            ");
                Console.WriteLine("17-Return ID:             ");

                //Motivo Devolucion
                token += ("                    ");
                Console.WriteLine("18-Return Description:                     ");

                //Informacion adicional
                token += ("                                        ");
                Console.WriteLine("19-Additional Information:                                         ");

                //Fecha de liquidacion
                token += ("              ");
                Console.WriteLine("20-Clearance DateTime:               ");

                //Fecha de recepción
                token += ("              ");
                Console.WriteLine("21-Wanda Reception DateTime:               ");

                //Fecha de devolución
                token += ("              ");
                Console.WriteLine("22-Return Date:               ");

                //Fille
                token += ("           ");
                Console.WriteLine("23-Future Use:            ");

                //Respueta
                token += ("   ");
                Console.WriteLine("24-Response:    ");

                //Identificador
                token += ("OP");
                Console.WriteLine("25-Identificator: OP");
            }
            catch (Exception ex) {
                Console.WriteLine("Error Token mensaje Wanda: " + ex);
                // Rethrown after logging, so the caller sees the failure instead of receiving a
                // partial token.
                throw;
            }

            return token;
        }
        /// <summary>
        /// Converts the whole hex text as one number, so leading zero bits are lost: "01" gives "1"
        /// rather than eight digits.
        /// </summary>
        private string hex2binary(string hex) {
            var binaryVal = "";
            binaryVal = Convert.ToString(Convert.ToInt64(hex, 16), 2);
            return binaryVal;
        }
        /// <summary>
        /// Converts two hex digits at a time into exactly 8 bits, so leading zeros are kept: "01"
        /// gives "00000001" and "B2" gives "10110010". An odd number of digits makes Substring
        /// throw on the last pair.
        /// </summary>
        private string hex2binary2(string hex2) {
            string binario = String.Empty;
            for (int i = 0; i < hex2.Length; i += 2) {
                string par = hex2.Substring(i, 2);
                byte valor = Convert.ToByte(par, 16);
                // The binary text is parsed as a decimal integer only so that D8 can left-pad it
                // to 8 digits; the largest value, 11111111, fits in an int.
                string bits = string.Format("{0:D8}", int.Parse(Convert.ToString(valor, 2)));
                binario += bits;
            }
            return binario;
        }
        /// <summary>
        /// Reads DateTime.Now once, so month and day always belong to the same date; CalcularTiempo
        /// does the same for hours, minutes and seconds.
        /// </summary>
        private string CalcularFecha() { //MMdd
            var ahora = DateTime.Now;
            var mes = (ahora.Month).ToString();
            if (mes.Length == 1)
                mes = "0" + mes;
            var dia = (ahora.Day).ToString();
            if (dia.Length == 1)
                dia = "0" + dia;
            String fecha = mes + dia;
            return fecha;
        }
        /// <summary>
        /// Each of hour, minute and second is zero-padded to two digits; 9:05:07 gives "090507".
        /// </summary>
        private string CalcularTiempo() { //HHmmss
            var ahora = DateTime.Now;
            String hora = (ahora.Hour).ToString();
            if (hora.Length == 1)
                hora = "0" + hora;
            String minutos = (ahora.Minute).ToString();
            if (minutos.Length == 1)
                minutos = "0" + minutos;
            String segundos = (ahora.Second).ToString();
            if (segundos.Length == 1)
                segundos = "0" + segundos;
            String tiempo = hora + minutos + segundos;
            return tiempo;
        }
        /// <summary>
        /// Right-pads with spaces up to the length; longer input is cut to the length and null
        /// input throws.
        /// </summary>
        private string Completar(string campo, int longitud) {
            var longActual = campo.Length;
            if (longActual > (longitud)) {
                campo = campo.Substring(0, longitud);
            }
            // After a cut, longActual still holds the original length, but that is greater than
            // the target, so the loop does not run.
            while (longActual < (longitud))
            {
                campo += " ";
                longActual = longActual + 1;
            }
            return campo;
        }
        /// <summary>
        /// Left-pads with zeros up to the length; longer input keeps its leftmost characters, so
        /// "42" with 6 gives "000042" and "1234567" gives "123456". Null input throws.
        /// </summary>
        private string CompletarCeros(string campo, int longitud) {
            var longActual = campo.Length;
            if (longActual > (longitud)) {
                campo = campo.Substring(0, longitud);
            }
            while (longActual < (longitud)) {
                campo = "0" + campo;
                longActual = longActual + 1;
            }
            return campo;
        }
        /// <summary>
        /// Turns a decimal text into cents without a separator, then left-pads with zeros.
        /// Examples: "12.34" gives "1234", "12.5" gives "1250", "12" gives "1200", "12.345" gives
        /// "1234"; each is then padded to the requested length.
        /// </summary>
        public string CalcularMonto(string campo, int longitud) {
            String centavos = "00";
            int pos;
            if (campo.Contains(".")) {
                pos = campo.IndexOf(".");
                // Exactly two decimals are the cents; any other count takes the first two decimals,
                // padded with zeros, so "1.2" gives "120" and "1.234" gives "123".
                if (campo.Length - 3 == pos)
                {
                    centavos = (campo.Substring(campo.Length - 2, 2));
                    campo = ((campo.Substring(0, pos)) + centavos);
                }
                else
                {
                    centavos = (campo.Substring(pos + 1) + "00").Substring(0, 2);
                    campo = (campo.Substring(0, pos)) + centavos;
                }

                // A dot can still arrive through the two decimal characters, as with "1.2.3",
                // where they are "2."; it is removed here, giving "12".
                campo = campo.Replace(".", "");
            }
            else {
                campo = campo + centavos;
            }
            var longActual = campo.Length;

            // Only pads: a result longer than longitud is kept whole, unlike with Completar and
            // CompletarCeros.
            while (longActual < (longitud))
            {
                campo = "0" + campo;
                longActual = longActual + 1;
            }

            return campo;
        }
        /// <summary>
        /// Returns exactly 12 characters. Short input is first prefixed with twelve zeros, then the
        /// rightmost 12 are kept, so "ABC" gives "000000000ABC" and a 20-character key keeps its
        /// last 12.
        /// </summary>
        private string CalcularRetrival(string campo) {
            if (campo.Length < 12) {
                campo = "000000000000" + campo;
            }
            // After the padding above, the length is at least 12, so this branch runs for every
            // input.
            if (!(campo.Length < 12))
            {
                campo = campo.Substring(campo.Length - 12, 12);
            }


            return campo;
        }
    }
}
