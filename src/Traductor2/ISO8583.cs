/*
 * Parses and builds fixed-layout text messages that carry hex bitmaps in the ISO 8583 style, and
 * parses a fixed-width token record. getIsoCit8583 walks a request field by field and copies
 * selected fields into an entMensaje. Genera0210 then builds a 0210 reply from that entity, the
 * clock and fixed literals. ValidaLogon classifies a message by its four-character type, and
 * ValidaEcho turns an echo request into an 0810 reply. Every parser cuts fields off the front of a
 * shrinking string, then logs any exception and returns what it has built so far.
 */
namespace Traductor2 {
    using System;
    using Traductor;
    using System.Linq;
    using System.Text;


    public class ISO8583 {
        /// <summary>
        /// Each field is cut from the front of cadena, so every offset depends on all earlier
        /// widths. After the 12-character header and the 4-character type, the primary bitmap is
        /// expanded to 64 bits and tested one bit per field. Bit 1 brings in a secondary bitmap for
        /// fields 65–128. Only Tipo, Monto, TransDateTime, AuditNumber, Track2, RefNumber, TermID
        /// and Token are stored on entidad; the other fields are only printed.
        /// </summary>
        public entMensaje getIsoCit8583(String text, entMensaje entidad) {
            String cadena = text;
            String temp = "";
            String bitmap = "";
            String bitmap2 = "";
            try {
                // The layout before the type is 3 header + 2 pos + 2 version + 3 status + 1
                // originator + 1 responder = 12 characters, the same 12 that Genera0210 copies
                // back.
                temp = cadena.Substring(0, 3);                
                cadena = cadena.Substring(3);
                Console.Out.WriteLine("Header: " + temp);
                temp = cadena.Substring(0, 2);
                cadena = cadena.Substring(2);
                Console.Out.WriteLine("Pos: " + temp);
                temp = cadena.Substring(0, 2);
                cadena = cadena.Substring(2);
                Console.Out.WriteLine("Version: " + temp);
                temp = cadena.Substring(0, 3);
                cadena = cadena.Substring(3);
                Console.Out.WriteLine("Status: " + temp);
                temp = cadena.Substring(0, 1);
                cadena = cadena.Substring(1);
                Console.Out.WriteLine("Originator Code: " + temp);
                temp = cadena.Substring(0, 1);
                cadena = cadena.Substring(1);
                Console.Out.WriteLine("Responder Code: " + temp);
                temp = cadena.Substring(0, 4);
                entidad.Tipo = temp;
                cadena = cadena.Substring(4);
                Console.Out.WriteLine("Request: " + temp);                
                temp = cadena.Substring(0, 16);
                cadena = cadena.Substring(16);
                Console.Out.WriteLine("Primary Bitmap: " + temp);
                // The 16 hex digits become a 64-character string of '0' and '1', where position
                // k-1 holds the bit for field k.
                bitmap = hex2binary(temp);
                Console.Out.WriteLine("Primary Bitmap: " + bitmap);
                // The bitmap string loses its first character at the end of each pass, so its
                // first character is always the bit for field i. A set bit with no case here
                // consumes nothing, and every later field would then be cut at the wrong offset.
                // Supporting a new field therefore needs a case with its exact width.
                for (int i = 1; i <= 64; i++) {
                    if (bitmap.Substring(0, 1).Equals("1")) {
                        switch (i) {
                            case 1:
                                // The secondary bitmap stays in hex and is expanded only after all
                                // primary fields are read, because fields 65–128 follow them in
                                // the string.
                                temp = cadena.Substring(0, 16);
                                cadena = cadena.Substring(16);
                                Console.Out.WriteLine("01-Secundary Bitmap: " + temp);
                                bitmap2 = temp;
                            break;
                            case 3:
                                temp = cadena.Substring(0, 6);
                                cadena = cadena.Substring(6);
                                Console.Out.WriteLine("03-Processing Code: " + temp);
                            break;
                            case 4:
                                temp = cadena.Substring(0, 12);
                                // Monto keeps the raw 12 digits with no decimal point, and
                                // Genera0210 echoes them unchanged.
                                entidad.Monto = temp;
                                cadena = cadena.Substring(12);
                                Console.Out.WriteLine("04-Amount: " + temp);
                            break;
                            case 7:
                                temp = cadena.Substring(0, 10);
                                entidad.TransDateTime = temp;
                                cadena = cadena.Substring(10);
                                Console.Out.WriteLine("07-Transmission date & time: " + temp);
                            break;
                            case 11:
                                temp = cadena.Substring(0, 6);
                                entidad.AuditNumber = temp;
                                cadena = cadena.Substring(6);
                                Console.Out.WriteLine("11-System trace audit number: " + temp);
                            break;
                            case 12:
                                temp = cadena.Substring(0, 6);
                                cadena = cadena.Substring(6);
                                Console.Out.WriteLine("12-Local transaction time: " + temp);
                            break;
                            case 13:
                                temp = cadena.Substring(0, 4);
                                cadena = cadena.Substring(4);
                                Console.Out.WriteLine("13-Local transaction date: " + temp);
                            break;
                            case 14:
                                temp = cadena.Substring(0, 4);
                                cadena = cadena.Substring(4);
                                Console.Out.WriteLine("14-Expiration Date: " + temp);
                            break;
                            case 16:
                                temp = cadena.Substring(0, 4);
                                cadena = cadena.Substring(4);
                                Console.Out.WriteLine("16-Conversion Date: " + temp);
                            break;
                            case 17:
                                temp = cadena.Substring(0, 4);
                                cadena = cadena.Substring(4);
                                Console.Out.WriteLine("17-Capture Date: " + temp);
                            break;
                            case 18:
                                temp = cadena.Substring(0, 4);
                                cadena = cadena.Substring(4);
                                Console.Out.WriteLine("18-merchant Type: " + temp);
                            break;
                            case 22:
                                temp = cadena.Substring(0, 3);
                                cadena = cadena.Substring(3);
                                Console.Out.WriteLine("22-entry Mode: " + temp);
                            break;
                            case 25:
                                temp = cadena.Substring(0, 2);
                                cadena = cadena.Substring(2);
                                Console.Out.WriteLine("25-condition Code: " + temp);
                            break;
                            case 32:
                                // LVAR returns the two-digit length plus 2, so temp keeps its
                                // length prefix. For example, "06123456..." yields the 8
                                // characters "06123456".
                                int dato32 = LVAR(cadena, 2);
                                temp = cadena.Substring(0, dato32);
                                cadena = cadena.Substring(dato32);
                                Console.Out.WriteLine("32-Acquirer institution identification code: " + temp);
                            break;
                            case 35:
                                int dato35 = LVAR(cadena, 2);
                                temp = cadena.Substring(0, dato35);
                                // Track2 is stored with its two-digit prefix, and Genera0210
                                // appends it as-is, so the reply reproduces the prefix.
                                entidad.Track2 = temp;
                                cadena = cadena.Substring(dato35);
                                Console.Out.WriteLine("35-Track2: " + temp);
                            break;
                            case 37:                                                          
                                temp = cadena.Substring(0, 12);
                                entidad.RefNumber = temp;
                                cadena = cadena.Substring(12);
                                Console.Out.WriteLine("37-Retrieval Reference Number: " + temp);
                            break;
                            case 38:
                                // Six blank characters give dato38 = 0. In that case temp becomes
                                // empty, but the six characters are still skipped.
                                int dato38 = cadena.Substring(0, 6).Trim().Length;
                                if (dato38 != 0) {
                                    temp = cadena.Substring(0, 6);
                                    cadena = cadena.Substring(6);                                                                      
                                } else {
                                    temp = cadena.Substring(0, dato38);
                                    cadena = cadena.Substring(6);
                                }
                                Console.Out.WriteLine("38-Authorization Identification Response: " + temp);
                            break;
                            case 39:
                                temp = cadena.Substring(0, 2);
                                cadena = cadena.Substring(2);
                                Console.Out.WriteLine("39-Response Code: " + temp);
                            break;
                            case 41:
                                temp = cadena.Substring(0, 8);
                                entidad.TermID = temp;
                                 cadena = cadena.Substring(16);
                                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + temp);
                            break;
                            case 42:
                                temp = cadena.Substring(0, 15);
                                cadena = cadena.Substring(15);
                                Console.Out.WriteLine("42-Card Acceptor Identification Code: " + temp);
                            break;
                            case 43:
                                temp = cadena.Substring(0, 40);
                                cadena = cadena.Substring(40);
                                Console.Out.WriteLine("43-Card Acceptor Name/Location: " + temp);
                            break;
                            case 44:
                                // A prefix of exactly two spaces makes LVAR return 0. temp is then
                                // empty, and only the two prefix characters are skipped.
                                int dato44 = LVAR(cadena, 2);
                                temp = cadena.Substring(0, dato44);
                                if (dato44 != 0) {
                                    cadena = cadena.Substring(dato44);                                                                      
                                } else {                                    
                                    cadena = cadena.Substring(2);
                                }
                                Console.Out.WriteLine("44-Additional Response Data: " + temp);
                            break;
                            case 45:
                                // TRACK1 returns 76 only when the first character is '%'.
                                // Otherwise temp is empty and 9 characters are skipped.
                                int dato45 = TRACK1(cadena, 9);
                                temp = cadena.Substring(0, dato45);
                                if (dato45 != 0) {
                                    cadena = cadena.Substring(dato45);                                                                     
                                } else {                                    
                                    cadena = cadena.Substring(9);
                                }
                                Console.Out.WriteLine("45-Track1 Data: " + temp);
                            break;
                            case 48:
                                // This field uses a three-digit length prefix. For example,
                                // "005ABCDE" gives 5 + 3 = 8 characters, while three spaces give 0
                                // and skip only the prefix.
                                int dato48 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato48);
                                if (dato48 != 0) {
                                    cadena = cadena.Substring(dato48);
                                } else {                                    
                                    cadena = cadena.Substring(3);
                                }
                                Console.Out.WriteLine("48-Retailer Data: " + temp);
                            break;
                            case 49:
                                temp = cadena.Substring(0, 3);
                                cadena = cadena.Substring(3);
                                Console.Out.WriteLine("49-Transaction Currency Code: " + temp);
                            break;
                            case 54:
                                int dato54 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato54);
                                cadena = cadena.Substring(dato54);
                                Console.Out.WriteLine("54-Additional Amounts: " + temp);
                            break;
                            case 59:
                                int dato59 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato59);
                                cadena = cadena.Substring(dato59);
                                Console.Out.WriteLine("59-Transport Data: " + temp);
                            break;
                            case 60:
                                int dato60 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato60);
                                cadena = cadena.Substring(dato60);
                                Console.Out.WriteLine("60-Terminal Data: " + temp);
                            break;
                            case 61:
                                int dato61 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato61);
                                cadena = cadena.Substring(dato61);
                                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: " + temp);
                            break;
                            case 63:
                                int dato63 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato63);
                                // Token keeps its three-digit prefix too, and Genera0210 appends
                                // it unchanged.
                                entidad.Token = temp;
                                cadena = cadena.Substring(dato63);
                                Console.Out.WriteLine("63-POS Additional Data: " + temp);
                            break;
                        }
                    }
                    bitmap = bitmap.Substring(1);
                }

                Console.Out.WriteLine("01-Secundary Bitmap: " + bitmap2);
                // hex2binary2 expands the secondary bitmap two hex digits at a time. When bit 1
                // was clear, bitmap2 is empty and so is its expansion. The first Substring in the
                // loop below then throws, and the catch absorbs it after all primary fields are
                // already stored.
                bitmap = hex2binary2(bitmap2);
                Console.Out.WriteLine("01-Secundary Bitmap: " + bitmap);
                 // This is the same one-bit-per-pass walk, where i is the field number from 65 to
                 // 128.
                 for (int i = 65; i <= 128; i++) {
                    if (bitmap.Substring(0, 1).Equals("1")) {
                        switch (i) {
                            // Fields 70 and 90 are fixed at 3 and 42 characters. Fields 100 and
                            // 102 use two-digit LVAR prefixes, and fields 120–126 use three-digit
                            // ones.
                            case 70:
                                temp = cadena.Substring(0, 3);
                                cadena = cadena.Substring(3);
                                Console.Out.WriteLine("70-Network Management Information Code: " + temp);
                            break;
                            case 90:
                                temp = cadena.Substring(0, 42);
                                cadena = cadena.Substring(42);
                                Console.Out.WriteLine("90-Original Data Elements: " + temp);
                            break;
                            case 100:
                                int dato100 = LVAR(cadena, 2);
                                temp = cadena.Substring(0, dato100);
                                cadena = cadena.Substring(dato100);
                                Console.Out.WriteLine("100-Receiving Institution Identification Code: " + temp);                            
                            break;
                            case 102:
                                int dato102 = LVAR(cadena, 2);
                                temp = cadena.Substring(0, dato102);
                                cadena = cadena.Substring(dato102);
                                Console.Out.WriteLine("102-Account Identification: " + temp);
                            break;
                            case 120:
                                int dato120 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato120);
                                cadena = cadena.Substring(dato120);
                                Console.Out.WriteLine("120-POS Terminal Address-Branch: " + temp);
                                break;
                            case 121:
                                int dato121 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato121);
                                cadena = cadena.Substring(dato121);
                                Console.Out.WriteLine("121-Authorization Indicators: " + temp);
                                break;
                            case 122:
                                int dato122 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato122);
                                cadena = cadena.Substring(dato122);
                                Console.Out.WriteLine("122-Card Issuer Identification Code: " + temp);
                            break;
                            case 123:
                                int dato123 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato123);
                                // Fields 123–126 share one rule: a blank three-character prefix
                                // yields an empty value and a three-character skip.
                                if (dato123 != 0) {
                                    cadena = cadena.Substring(dato123);
                                } else {                                    
                                    cadena = cadena.Substring(3);
                                }
                                Console.Out.WriteLine("123-POS Invoice Data: " + temp);
                                break;
                            case 124:
                                int dato124 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato124);
                                if (dato124 != 0) {
                                    cadena = cadena.Substring(dato124);
                                } else {                                    
                                    cadena = cadena.Substring(3);
                                }
                                Console.Out.WriteLine("124-B24 ATM/POS Special Data: " + temp);
                                break;
                            case 125:
                                int dato125 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato125);
                                if (dato125 != 0) {
                                    cadena = cadena.Substring(dato125);
                                } else {                                    
                                    cadena = cadena.Substring(3);
                                }
                                Console.Out.WriteLine("125-POS Settlement Data: " + temp);
                                break;
                            case 126:
                                int dato126 = LVAR(cadena, 3);
                                temp = cadena.Substring(0, dato126);
                                if (dato126 != 0) {
                                    cadena = cadena.Substring(dato126);
                                } else {                                    
                                    cadena = cadena.Substring(3);
                                }
                                Console.Out.WriteLine("126-POS Preauthorization and Chargeback Data: " + temp);
                                break;
                        }
                    }
                    bitmap = bitmap.Substring(1);
                }
            } catch (Exception e) {
                // Parsing stops here on any overrun (ArgumentOutOfRangeException), unparsable
                // length (FormatException) or null input. entidad is still returned with every
                // field assigned before the failure.
                Console.Out.WriteLine("Error parser mensaje Daltelor: " + e);
            }
            return entidad;
        }
      
        /// <summary>
        /// Cuts a fixed-width record made of a 25-character header and 25 fields, 479 characters in
        /// all. Values are stored untrimmed, padding included, except the numeric reference. A
        /// shorter record throws at the first field that overruns. The catch logs it, and entidad
        /// keeps every field assigned before that point.
        /// </summary>
        public EntToken getToken(String token, EntToken entidad) {
            String cadena = token;
            String temp = "";
            try {
                Console.Out.WriteLine("****Funcion Verifica Token****");
                temp = cadena.Substring(0, 25);
                cadena = cadena.Substring(25);
                Console.Out.WriteLine("Header: " + temp);
            
                entidad.NomOrdenante = cadena.Substring(0, 40);
                cadena = cadena.Substring(40);
                Console.Out.WriteLine("01-Principal Name: "+entidad.NomOrdenante);
                entidad.CuentaOrdenante = cadena.Substring(0, 18);
                cadena = cadena.Substring(18);
                Console.Out.WriteLine("02-Principal Key: "+entidad.CuentaOrdenante);
                entidad.RFCOrdenante = cadena.Substring(0, 13);
                cadena = cadena.Substring(13);
                Console.Out.WriteLine("03-Principal RFC: "+entidad.RFCOrdenante);
                entidad.NomBeneficiario = cadena.Substring(0, 40);
                cadena = cadena.Substring(40);
                Console.Out.WriteLine("04-Beneficiary Name: "+entidad.NomBeneficiario);
                entidad.CuentaBeneficiario = cadena.Substring(0, 18);
                cadena = cadena.Substring(18);
                Console.Out.WriteLine("05-Beneficiary Key: "+entidad.CuentaBeneficiario);
                entidad.ConceptoPago = cadena.Substring(0, 40);
                cadena = cadena.Substring(40);
                Console.Out.WriteLine("06-Payment Item: "+entidad.ConceptoPago);
                entidad.Monto = cadena.Substring(0, 20);
                cadena = cadena.Substring(20);
                Console.Out.WriteLine("07-operation amount: "+entidad.Monto);
                String referencia = cadena.Substring(0, 10);
                // ValidarReferencia trims the value and strips leading zeros. For example, "
                // 00012300" becomes "12300", while the console line below still prints the raw ten
                // characters.
                entidad.ReferenciaNumerica =  ValidarReferencia(referencia);
                cadena = cadena.Substring(10);
                Console.Out.WriteLine("08-Numeric Reference: "+referencia);
                temp = cadena.Substring(0, 10);
                cadena = cadena.Substring(10);
                Console.Out.WriteLine("09-Id Institution ORD: "+temp);
                temp = cadena.Substring(0, 10);
                cadena = cadena.Substring(10);
                Console.Out.WriteLine("10-Id Institution BEN: "+temp);
                entidad.Folio = cadena.Substring(0, 10);
                cadena = cadena.Substring(10);
                Console.Out.WriteLine("11-ID Privemex: "+entidad.Folio);
                temp = cadena.Substring(0, 19);
                entidad.CuentaWanda = temp;
                cadena = cadena.Substring(19);
                Console.Out.WriteLine("12-Identification account: "+temp);
                entidad.IdOrdenPago = cadena.Substring(0, 12);
                cadena = cadena.Substring(12);
                Console.Out.WriteLine("13-Payment Order ID: "+entidad.IdOrdenPago);
                entidad.CodResp = cadena.Substring(0, 4);
                cadena = cadena.Substring(4);
                Console.Out.WriteLine("14-Response Code: "+entidad.CodResp);
                entidad.DescProceso = cadena.Substring(0, 20);
                cadena = cadena.Substring(20);
                Console.Out.WriteLine("15-Response Code Description: "+entidad.DescProceso);
                temp = cadena.Substring(0, 40);
                entidad.TrackingKey = temp;
                cadena = cadena.Substring(40);
                Console.Out.WriteLine("16-Tracking Key: "+temp);
                entidad.IDDevolucion = cadena.Substring(0, 12);
                cadena = cadena.Substring(12);
                Console.Out.WriteLine("17-Return ID: "+entidad.IDDevolucion);
                entidad.MotivoDevolucion = cadena.Substring(0, 20);
                cadena = cadena.Substring(20);
                Console.Out.WriteLine("18-Return Description: "+entidad.MotivoDevolucion);
                temp = cadena.Substring(0, 40);
                cadena = cadena.Substring(40);
                Console.Out.WriteLine("19-Additional Information: "+temp);
                entidad.FechaLiquidacion = cadena.Substring(0, 14);
                cadena = cadena.Substring(14);
                Console.Out.WriteLine("20-Clearance DateTime: "+entidad.FechaLiquidacion);
                entidad.FechaRecepcion = cadena.Substring(0, 14);
                cadena = cadena.Substring(14);
                Console.Out.WriteLine("21-SyC Reception DateTime: "+entidad.FechaRecepcion);
                entidad.FechaDevolucion = cadena.Substring(0, 14);
                cadena = cadena.Substring(14);
                Console.Out.WriteLine("22-Return Date: "+entidad.FechaDevolucion);
                temp = cadena.Substring(0, 11);
                cadena = cadena.Substring(11);
                Console.Out.WriteLine("23-Future Use: "+temp);
                temp = cadena.Substring(0, 3);
                cadena = cadena.Substring(3);
                Console.Out.WriteLine("24-Response: "+temp);
                temp = cadena.Substring(0, 2);
                cadena = cadena.Substring(2);
                Console.Out.WriteLine("25-Identificator: "+temp);

            } catch (Exception e) {
                Console.Out.WriteLine("Error Token mensaje SyC: " + e);
            }
            return entidad;
        }
    
        /// <summary>
        /// All hex digits are parsed as one Int64, so at most 16 digits fit. A leading digit of 8
        /// or more gives a negative value, whose base-2 text is the full 64-bit two's-complement
        /// pattern, so the bits still come out in order. For example, "8000000000000000" gives '1'
        /// followed by 63 '0'. PadLeft restores leading zeros, so "0000000000000001" gives 63 '0'
        /// then '1'.
        /// </summary>
        private String hex2binary(String hex) {
            String bin = "";
            bin = Convert.ToString(Convert.ToInt64(hex, 16), 2).PadLeft(hex.Length * 4, '0');
            return bin;
        }
        
        /// <summary>
        /// Left-pads the bit string to a multiple of 8, then turns each 8-bit group into two
        /// uppercase hex digits. For example, "101" becomes "00000101" and then "05". A 64-bit
        /// bitmap gives 16 hex digits.
        /// </summary>
        public String Bin2Hex(String binary) {
            System.Text.StringBuilder result = new System.Text.StringBuilder(binary.Length / 8 + 1);
            int mod4Len = binary.Length % 8;
            if (mod4Len != 0) {
                binary = binary.PadLeft(((binary.Length / 8) + 1) * 8, '0');
            }
            for (int i = 0; i < binary.Length; i += 8) {
                String eightBits = binary.Substring(i, 8);
                result.AppendFormat("{0:X2}", Convert.ToByte(eightBits, 2));
            }
            return result.ToString();
        }
        
        /// <summary>
        /// Converts one byte, written as two hex digits, per pass. For example, 0x0A gives "1010",
        /// which is read as the integer 1010 and formatted with D8 to "00001010"; B2 gives
        /// "10110010". Odd-length input throws on its last pair, and an empty string gives an empty
        /// result.
        /// </summary>
        private String hex2binary2(String hex2) {
            String binario = "";
            for (int i = 0; i < hex2.Length; i = i + 2) {
                String par = hex2.Substring(i, 2);
                Byte valor = Convert.ToByte(par, 16);
                String bits = String.Format("{0:D8}", int.Parse(Convert.ToString(valor, 2)));
                binario = binario + bits;
            }
            return binario;
        }
       
        /// <summary>
        /// Returns the whole field width, prefix included: the integer in the first dato characters
        /// plus dato. For example, "12" with dato 2 gives 14. Only exactly two or three spaces
        /// count as blank and give 0. Any other non-digit prefix makes int.Parse throw to the
        /// caller's catch.
        /// </summary>
        private int LVAR(String campo, int dato) {
            int largo = 0;
            if (campo.Substring(0, dato).Equals("  ")) {
                largo = 0;
            } else if (campo.Substring(0 ,dato).Equals("   ")) {
                largo = 0;
            } else {
                largo = int.Parse(campo.Substring(0, dato));
                largo = largo + dato;
            }
            return largo;
        }
       
        /// <summary>
        /// Only i = 1 can produce a one-character string, so the loop just tests whether campo
        /// starts with '%', returning 76 if so and 0 otherwise. dato only bounds the loop and must
        /// be at least 2 for that test to run.
        /// </summary>
        private int TRACK1(String campo, int dato) {
            int largo = 0;            
            for (int i = 1; i < dato; i++) {
                if (campo.Substring(0, i).Equals("%")) {
                    largo = 76;
                }
            }
            return largo;
        }

        /// <summary>
        /// Reads the four-character message type after the header. The header is 13 characters when
        /// the text is exactly 71 long, otherwise 12. For example, a 12-character header followed
        /// by "0800..." returns "0800". Too-short text or null lands in the catch and gives "0".
        /// </summary>
        public String ValidaLogon(String text) {
            String temp = text;
            try {
                if (temp.Length == 71) {
                    temp = temp.Substring(13);
                } else {
                    temp = temp.Substring(12);
                }
                temp = temp.Substring(0, 4);
                // Nine types come back unchanged: 0810, 0800, 9200, 9810, 0210, 0200, 0220, 0221
                // and 0230. Any other type gives "0".
                if (temp.Equals("0810")) {
                    temp = "0810";
                } else if (temp.Equals("0800")) {
                    temp = "0800";
                } else if (temp.Equals("9200")) {
                    temp = "9200";
                } else if (temp.Equals("9810")) {                    
                    temp = "9810";
                } else if (temp.Equals("0210")) {
                    temp = "0210";
                } else if (temp.Equals("0200")) {
                    temp = "0200";
                } else if (temp.Equals("0220")) {
                    temp = "0220";
                } else if (temp.Equals("0221")) {
                    temp = "0221";
                } else if (temp.Equals("0230")) {
                    temp = "0230";
                } else {
                    temp = "0";
                }
            } catch (Exception) {                
                temp = "0";
            }
            return temp;
        }
                
        /// <summary>
        /// Builds an 0810 reply from an echo request. It copies the header (13 characters at length
        /// 71, otherwise 12), drops the 4-character type, sets bit 39 in the primary bitmap, and
        /// places the response code "00" just before a short tail. For a 71-character input, 13 + 4
        /// + 16 characters leave 38. The last 4 of those stay as the tail, so the reply is 13 + 4 +
        /// 16 + 34 + 2 + 4 = 73 characters.
        /// </summary>
        public String ValidaEcho(String text) {
            String cadena = text;
            String bitmap = "";
            String aux = "";
            try {
                String header;
                String resto;
                if (text.Length == 71) {
                    header = cadena.Substring(0, 13);
                    cadena = cadena.Substring(13);
                    cadena = cadena.Substring(4);
                    bitmap = hex2binary(cadena.Substring(0, 16));
                    cadena = cadena.Substring(16);
                    // Index 38 is bit 39. The pieces 38 + 1 + 25 keep the string at 64 bits, so
                    // Bin2Hex returns 16 hex digits again.
                    aux = bitmap.Substring(0, 38) + "1";
                    bitmap = aux + bitmap.Substring(39, 25);
                    bitmap = Bin2Hex(bitmap);
                    aux = header + "0810" + bitmap;
                    resto = "";
                    // Both paths here keep the last four characters as the tail.
                    if (text.Length == 68) {
                        resto = cadena.Substring(cadena.Length - 4);
                        cadena = cadena.Substring(0, cadena.Length - 4);
                    } else {
                        resto = cadena.Substring(cadena.Length - 4);
                         cadena = cadena.Substring(0, cadena.Length - 4);
                    }
                    aux = aux + cadena + "00" + resto;
                } else {
                    header = cadena.Substring(0, 12);
                    cadena = cadena.Substring(12);
                    cadena = cadena.Substring(4);
                    bitmap = hex2binary(cadena.Substring(0, 16));
                    cadena = cadena.Substring(16);
                    aux = bitmap.Substring(0, 38) + "1";
                    bitmap = aux + bitmap.Substring(39, 25);
                    bitmap = Bin2Hex(bitmap);
                    aux = header + "0810" + bitmap;
                    resto = "";
                    // A 68-character input keeps a four-character tail. Here 12 + 4 + 16
                    // characters leave 36, so the reply is 12 + 4 + 16 + 32 + 2 + 4 = 70
                    // characters. Any other length keeps a three-character tail.
                    if (text.Length == 68) {
                        resto = cadena.Substring(cadena.Length - 4);
                        cadena = cadena.Substring(0, cadena.Length - 4);
                    } else {
                        resto = cadena.Substring(cadena.Length - 3);
                        cadena = cadena.Substring(0, cadena.Length - 3);
                    }
                    aux = aux + cadena + "00" + resto;
                }
            } catch (Exception e) {
                // Whatever aux holds at this point is returned. It is empty if the failure came
                // before the bitmap was rebuilt.
                Console.Out.WriteLine("Error validar Echo: " + e);
            }
            return aux;
        }

        /// <summary>
        /// Produces the month then the day, two digits each, so March 7 gives "0307". The reply
        /// uses this value for fields 13 and 17.
        /// </summary>
        private String CalcularFecha() {
            String mes = DateTime.Now.Month.ToString();
            if (mes.Length == 1) {
                mes = "0" + mes;
            }
            String dia = DateTime.Now.Day.ToString();
            if (dia.Length == 1) {
                dia = "0" + dia;
            }
            String temp = mes + dia;
            return temp;
        }

        /// <summary>
        /// Produces 24-hour HHmmss, so 9:05:03 gives "090503".
        /// </summary>
        private String CalcularTiempo() {
            String horas = DateTime.Now.Hour.ToString();
            if (horas.Length == 1) {
                horas = "0" + horas;
            }
            String minutos = DateTime.Now.Minute.ToString();
            if (minutos.Length == 1) {
                minutos = "0" + minutos;
            }
            String segundos = DateTime.Now.Second.ToString();
            if (segundos.Length == 1) {
                segundos = "0" + segundos;
            }
            return horas + minutos + segundos;
        }

        /// <summary>
        /// Builds a 0210 reply: the request's first 12 characters as header, the type "0210", a
        /// fixed primary bitmap, then one value per set bit. Those values come from entidad, the
        /// clock or fixed literals. entidad values are appended without padding, so their widths
        /// are the ones cut by getIsoCit8583, which must have filled them first. On an exception,
        /// the partial mensaje is logged and returned.
        /// </summary>
        public String Genera0210(String text, entMensaje entidad) {
            String cadena = text;
            String mensaje = "";
            // Date and time are read once before the loop, so fields 13 and 17 carry the same MMDD
            // value.
            string fecha = CalcularFecha();
            string tiempo = CalcularTiempo();
            String temp = "";
            Console.Out.WriteLine("****Funcion Genera 0210****");
            try {
                mensaje += cadena.Substring(0, 12);
                Console.Out.WriteLine("Header: " + cadena.Substring(0, 12));
                cadena = cadena.Substring(12);
                mensaje += "0210";
                Console.Out.WriteLine("Header: 0210");
                // Drops the request's four-character type. The rest of cadena is not read after
                // this.
                cadena = cadena.Substring(4);
                // This bitmap sets fields 1, 3, 4, 7, 11, 12, 13, 17, 18, 22, 32, 35, 37, 38, 39,
                // 41, 48, 49, 60, 61 and 63; for example, B2 = 10110010 gives fields 1, 3, 4 and
                // 7. Each of these fields has a case below. Changing the bitmap needs a matching
                // change to the cases, because a set bit without a case adds nothing.
                mensaje += "B238C4012E81801A";
                temp = "B238C4012E81801A";
                Console.Out.WriteLine("Primary Bitmap: " + temp);
                temp = hex2binary2(temp);
                Console.Out.WriteLine("Primary extended Bitmap: " + temp);
                for (int i = 1; i <= 64; i++) {
                    if (temp.Substring(0, 1).Equals("1")) {
                        switch (i) {
                            case 1:
                                // This secondary bitmap sets fields 100, 120, 121, 125 and 126.
                                // The loop covers only fields 1–64, so data for those fields can
                                // only come from the fixed block appended after the loop.
                                mensaje = mensaje + "000000001000018C";
                                Console.Out.WriteLine("01-Secundary Bitmap: 000000001000018C");
                            break;
                            case 3:
                                mensaje = mensaje + "090000";
                                Console.Out.WriteLine("03-Processing Code: 090000");
                            break;
                            case 4:
                                mensaje += entidad.Monto;
                                Console.Out.WriteLine("04-Amount: " + entidad.Monto);
                            break;
                            case 7:
                                mensaje += entidad.TransDateTime;
                                Console.Out.WriteLine("07-Transmission date & time: " + entidad.TransDateTime);
                            break;
                            case 11:
                                mensaje += entidad.AuditNumber;
                                Console.Out.WriteLine("11-System trace audit number: " + entidad.AuditNumber);
                            break;
                            case 12:
                                mensaje += tiempo;
                                Console.Out.WriteLine("12-Local transaction time: " + tiempo);
                            break;
                            case 13:
                                mensaje += fecha;
                                Console.Out.WriteLine("13-Local transaction date: " + fecha);
                            break;
                            case 17:
                                mensaje += fecha;
                                Console.Out.WriteLine("17-Capture Date: " + fecha);
                            break;
                           
                            case 18:
                                mensaje += "5711";
                                Console.Out.WriteLine("18-Merchant Type: 5711");
                            break;
                            
                            case 22:
                                mensaje += "052";
                                Console.Out.WriteLine("22-entry Mode: 052");
                            break;
                            case 32:
                                mensaje += "012";
                                Console.Out.WriteLine("32-Acquirer institution identification code: 012");
                            break;
                            case 35:
                                // Track2 already carries its two-digit length prefix from the
                                // parse, so no prefix is added here.
                                mensaje += entidad.Track2;
                                Console.Out.WriteLine("35-Track2: " + entidad.Track2);
                            break;
                            case 37:
                                mensaje += entidad.RefNumber;
                                Console.Out.WriteLine("37-Retrieval Reference Number: " + entidad.RefNumber);
                            break;
                            case 38:
                                mensaje += "862393";
                                Console.Out.WriteLine("38-Authorization Identification Response: 862393");
                            break;
                            case 39:
                                mensaje += "00";
                                Console.Out.WriteLine("39-Response Code: 00");
                            break;
                            case 41:
                                mensaje += entidad.TermID;
                                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + entidad.TermID);
                            break;

                            case 48:
                                mensaje += "        0278248452            00010100";
                                Console.Out.WriteLine("48-Retailer Data: 0278248452            00010100");
                            break;
                            case 49:
                                mensaje += "484";
                                Console.Out.WriteLine("49-Transaction Currency Code: 484");
                            break;
                            case 60:
                                // This literal carries its own three-digit prefix: 016 for the 16
                                // characters that follow, matching how getIsoCit8583 reads field
                                // 60.
                                mensaje += "016B021WAND+0000000";
                                Console.Out.WriteLine("60-Terminal Data: 016B021WAND+0000000");
                            break;
                            case 61:
                                // This literal likewise starts with 019 for the 19 characters that
                                // follow.
                                mensaje += "019CDM1PRO100000000000";
                                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: 019CDM1PRO100000000000");
                            break;
                            case 63:
                                mensaje += entidad.Token;
                                Console.Out.WriteLine("63-POS Additional Data: 012& " + entidad.Token);
                            break;
                        }
                    }
                    temp = temp.Substring(1);
                }
                // This fixed block follows every primary field. None of it is built from entidad
                // or the clock.
                mensaje += "04200016548234092729309802900000000000000000000000000000020000000000000000000P0012C3HOSTB24 1003800000000000000000000000000000000000000";
            } catch (Exception e) {
                Console.Out.WriteLine("Error parser respuesta 0210: " + e);
            }
            return mensaje;
        }

        /// <summary>
        /// Right-pads with spaces up to longitud, so "AB" with 5 gives "AB   ". A value already
        /// that long or longer is returned unchanged.
        /// </summary>
        private string Completar(string campo, int longitud) {
            int i = campo.Length;
            while (i < longitud) {
                campo = campo + " ";
                i++;
            }
            return campo;
        }

        /// <summary>
        /// Left-pads with zeros, so "42" with 6 gives "000042". Longer values are not cut.
        /// </summary>
        private string CompletarCeros(string campo, int longitud) {
            int i = campo.Length;
            while (i < longitud) {
                campo = "0" + campo;
                i++;
            }
            return campo;
        }

        /// <summary>
        /// Turns decimal text into digits with two implied decimals, then left-pads with zeros to
        /// longitud. For example, "12.34" gives "1234", "12.5" gives "1250" and "12" gives "1200".
        /// With longitud 12, "12.5" becomes "000000001250".
        /// </summary>
        private string CalcularMonto(string campo, int longitud) {
            string valor;
            valor = "00";
            int punto;
            if (campo.Contains(".")) {
                punto = campo.IndexOf(".");
                // A point three characters from the end means two decimals, which are kept.
                // Otherwise the last character is taken as a single decimal and followed by "0".
                if (campo.Length - 3 == punto) {
                    valor = campo.Substring(campo.Length - 2, 2);
                    campo = campo.Substring(0, punto) + valor;
                } else {
                    valor = campo.Substring(campo.Length - 1, 1) + "0";
                    campo = campo.Substring(0, punto) + valor;
                }
                campo = campo.Replace(".", "");
            } else {
                campo = campo + valor;
            }
            int i = campo.Length;
            while (i < longitud) {
                campo = "0" + campo;
                i++;
            }
            return campo;
        }

        /// <summary>
        /// Trims the value, then strips leading zeros one at a time until a non-zero character
        /// appears. All zeros or all blanks yield an empty string, which ends the loop.
        /// </summary>
        private string ValidarReferencia(string mensaje)
        {
            int valida = 0;
            mensaje = mensaje.Trim();
            while (valida == 0 && mensaje.Length > 0)
            {
                if (mensaje.Substring(0, 1).Equals("0"))
                {
                    mensaje = mensaje.Substring(1);
                }
                else
                {
                    valida = 1;
                }
            }
            return mensaje;
        }
    }
}
