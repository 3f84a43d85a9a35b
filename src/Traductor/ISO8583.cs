/*
 * Parses and builds fixed-layout text messages of the ISO 8583 kind: a 12-character prefix, a
 * 4-character message type, a primary bitmap of 16 hex digits, then data fields that are present
 * only when their bitmap bit is set. getIsoCit8583 and getToken walk a string from left to right,
 * cutting each field off the front and copying chosen fields into the entity passed in, which they
 * then return. ValidaLogon sorts an incoming message by its type, ValidaEcho turns a request into
 * a 0810 reply by setting bit 39 and inserting "00", and Genera0800 builds a message stamped with
 * the current date, time and a random number. The bitmap converters, the length-prefix readers and
 * the date formatters are private helpers these methods share, and the class keeps no state
 * between calls.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Traductor
{
  public class ISO8583
  {
    /// <summary>
    /// Fills Tipo, Monto, TransDateTime, AuditNumber, Track2, RefNumber, TermID and Token on the
    /// entidad passed in, and returns that same object. Every value keeps its raw characters, with
    /// padding, and no numeric conversion is done. Any exception, such as a Substring running past
    /// the end of the text or a length prefix that is not a number, is logged and then rethrown.
    /// </summary>
    public entMensaje getIsoCit8583(string text, entMensaje entidad)
    {
      // bitmap2 starts as 16 zero digits, so when bit 1 of the primary bitmap is clear the second
      // loop finds no set bits and reads nothing.
      string mensaje,
        tmp = "",
        bitmap1 = "",
        bitmap2 = "0000000000000000";
      // Holds the number of characters to cut for a variable field, counting its length prefix, as
      // returned by LVAR or TRACK1.
      int intlenght = 0;

      try
      {
        // The first 12 characters (3+2+2+3+1+1) form a fixed prefix that is logged but not stored.
        // Each step removes what it read from the front of mensaje, so every later Substring(0, n)
        // starts at the next field.
        mensaje = text;

        //Header
        tmp = mensaje.Substring(0, 3);
        mensaje = mensaje.Substring(3);
        Console.Out.WriteLine("Header: " + tmp);

        //TPDU
        tmp = mensaje.Substring(0, 2);
        mensaje = mensaje.Substring(2);
        Console.Out.WriteLine("Pos: " + tmp);

        //OriginatorResponder CODE
        tmp = mensaje.Substring(0, 2);
        mensaje = mensaje.Substring(2);
        Console.Out.WriteLine("Version: " + tmp);

        //Status
        tmp = mensaje.Substring(0, 3);
        mensaje = mensaje.Substring(3);
        Console.Out.WriteLine("Status: " + tmp);

        //OriginatorCode Responder Code
        tmp = mensaje.Substring(0, 1);
        mensaje = mensaje.Substring(1);
        Console.Out.WriteLine("Originator Code: " + tmp);

        tmp = mensaje.Substring(0, 1);
        mensaje = mensaje.Substring(1);
        Console.Out.WriteLine("Responder Code: " + tmp);

        //Mensaje-0210 Response-0110
        tmp = mensaje.Substring(0, 4);
        // The message type is the 4 characters at offsets 12 to 15, the same place ValidaLogon
        // reads.
        entidad.Tipo = tmp;
        mensaje = mensaje.Substring(4);
        Console.Out.WriteLine("Request: " + tmp);

        //Parte que regresa como valor del primatyBitmap el valor de la cadena bitmap
        //Este dato se usara para encontrar los campos que tenemos que leer.
        //REGLA DE VALIDACIÓN: El valor del Bitmap es el dato que nos indica los campos a leer. 
        //El tamaño del Bitmap siempre es en Hexadecimal por 16 es el valor de sus digitos totales.
        tmp = mensaje.Substring(0, 16);
        // 16 hex digits hold 64 bits, one for each of fields 1 to 64.
        mensaje = mensaje.Substring(16);
        Console.Out.WriteLine("Primary Bitmap: " + tmp);

        //Conversion 
        bitmap1 = hex2binary(tmp);

        // bitmap1 is now a string of 64 '0'/'1' characters. For example, "8000000000000000"
        // becomes a '1' followed by 63 '0's, which means only field 1, the secondary bitmap, is
        // present.
        Console.Out.WriteLine("Primary Bitmap: " + bitmap1);

        // The bit for field i is always at index 0, because bitmap1 loses its first character at
        // the end of every pass. Fields have to be taken in ascending order because each one is
        // cut from the current front of mensaje.
        for (int i = 1; i <= 64; i++)
        {
          // A set bit whose case is empty, or that falls to default, cuts no characters, so the
          // next field is read from where this one would have begun.
          if ((bitmap1.Substring(0, 1)).Equals("1"))
          {
            switch (i)
            {
              case 1:
                tmp = mensaje.Substring(0, 16);
                mensaje = mensaje.Substring(16);
                Console.Out.WriteLine("01-Secundary Bitmap: " + tmp);
                // The secondary bitmap is kept as 16 raw hex digits and is converted to binary
                // only after this loop ends.
                bitmap2 = tmp;
                break;
              case 2:
                break;
              case 3:
                tmp = mensaje.Substring(0, 6);
                mensaje = mensaje.Substring(6);
                Console.Out.WriteLine("03-Processing Code: " + tmp);
                break;
              case 4:
                tmp = mensaje.Substring(0, 12);
                
                // The amount is stored as 12 raw digits, without any decimal point inserted.
                entidad.Monto = tmp;
                
                mensaje = mensaje.Substring(12);
                Console.Out.WriteLine("04-Amount: " + tmp);
                break;
              case 5:
                break;
              case 6:
                break;
              case 7:
                tmp = mensaje.Substring(0, 10);
                entidad.TransDateTime = tmp;

                mensaje = mensaje.Substring(10);
                Console.Out.WriteLine("07-Transmission date & time: " + tmp);
                break;
              case 8:
                break;
              case 9:
                break;
              case 10:
                break;
              case 11:
                tmp = mensaje.Substring(0, 6);
                entidad.AuditNumber = tmp;
                mensaje = mensaje.Substring(6);
                Console.Out.WriteLine("11-System trace audit number: " + tmp);
                break;
              case 12:
                tmp = mensaje.Substring(0, 6);
                mensaje = mensaje.Substring(6);
                Console.Out.WriteLine("12-Local transaction time: " + tmp);
                break;
              case 13:
                tmp = mensaje.Substring(0, 4);
                mensaje = mensaje.Substring(4);
                Console.Out.WriteLine("13-Local transaction date: " + tmp);
                break;
              case 14:
                tmp = mensaje.Substring(0, 4);
                mensaje = mensaje.Substring(4);
                Console.Out.WriteLine("14-Expiration Date: " + tmp);
                break;
              case 15:
                break;
              case 16:
                tmp = mensaje.Substring(0, 4);
                mensaje = mensaje.Substring(4);
                Console.Out.WriteLine("16-Conversion Date: " + tmp);
                break;
              case 17:
                tmp = mensaje.Substring(0, 4);
                mensaje = mensaje.Substring(4);
                Console.Out.WriteLine("17-Capture Date: " + tmp);
                break;
              case 18:
                tmp = mensaje.Substring(0, 4);
                mensaje = mensaje.Substring(4);
                Console.Out.WriteLine("18-merchant Type: " + tmp);
                break;
              case 19:
                break;
              case 20:
                break;
              case 21:
                break;
              case 22:
                tmp = mensaje.Substring(0, 3);
                mensaje = mensaje.Substring(3);
                Console.Out.WriteLine("22-entry Mode: " + tmp);
                break;
              case 23:
                break;
              case 24:
                break;
              case 25:
                tmp = mensaje.Substring(0, 2);
                mensaje = mensaje.Substring(2);
                Console.Out.WriteLine("25-condition Code: " + tmp);
                break;
              case 26:
                break;
              case 27:
                break;
              case 28:
                break;
              case 29:
                break;
              case 30:
                break;
              case 31:
                break;
              case 32:
                // LVAR adds the prefix width to the declared length, so tmp holds the 2-digit
                // prefix plus the value. For example, "06123456..." gives 8, so tmp is "06123456".
                intlenght = LVAR(mensaje, 2);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("32-Acquirer institution identification code: " + tmp);
                break;
              case 33:
                break;
              case 34:
                break;
              case 35:
                intlenght = LVAR(mensaje, 2);
                tmp = mensaje.Substring(0, intlenght);
                // Track2 is stored with its 2-character length prefix still attached.
                entidad.Track2 = tmp;
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("35-Track2: " + tmp);
                break;
              case 36:
                break;
              case 37:
                tmp = mensaje.Substring(0, 12);
                entidad.RefNumber = tmp;
                mensaje = mensaje.Substring(12);
                Console.Out.WriteLine("37-Retrieval Reference Number: " + tmp);
                break;
              case 38:
                // Field 38 always takes 6 characters. If all 6 are blank, tmp becomes an empty
                // string instead of 6 spaces.
                intlenght = mensaje.Substring(0, 6).Trim().Length;

                if (intlenght != 0)
                {
                  tmp = mensaje.Substring(0, 6);
                  mensaje = mensaje.Substring(6);

                }
                else
                {
                  tmp = mensaje.Substring(0, intlenght);
                  mensaje = mensaje.Substring(6);
                }

                Console.Out.WriteLine("38-Authorization Identification Response: " + tmp);
                break;
              case 39:
                tmp = mensaje.Substring(0, 2);
                mensaje = mensaje.Substring(2);
                Console.Out.WriteLine("39-Response Code: " + tmp);
                break;
              case 40:
                break;
              case 41:
                tmp = mensaje.Substring(0, 16);
                entidad.TermID = tmp;
                mensaje = mensaje.Substring(16);
                Console.Out.WriteLine("41-Card Acceptor Terminal Identification: " + tmp);
                break;
              case 42:
                tmp = mensaje.Substring(0, 15);
                mensaje = mensaje.Substring(15);
                Console.Out.WriteLine("42-Card Acceptor Identification Code: " + tmp);
                break;
              case 43:
                tmp = mensaje.Substring(0, 40);
                mensaje = mensaje.Substring(40);
                Console.Out.WriteLine("43-Card Acceptor Name/Location: " + tmp);
                break;
              case 44:
                // When the 2-character prefix is blank, LVAR returns 0, tmp is empty and the else
                // branch skips the two blanks.
                intlenght = LVAR(mensaje, 2);

                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(2);
                }
                Console.Out.WriteLine("44-Additional Response Data: " + tmp);
                break;
              case 45:
                // TRACK1 returns 76 only when the first character is '%', so 76 characters are
                // then taken. Otherwise tmp is empty and 9 characters are skipped.
                intlenght = TRACK1(mensaje, 9);
                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(9);
                }

                Console.Out.WriteLine("45-Track1 Data: " + tmp);
                break;
              case 46:
                break;
              case 47:
                break;
              case 48:
                // Field 48 uses a 3-digit length prefix. A blank prefix gives an empty tmp, and
                // the else branch skips the 3 blanks.
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(3);
                }
                Console.Out.WriteLine("48-Retailer Data: " + tmp);
                break;
              case 49:
                tmp = mensaje.Substring(0, 3);
                mensaje = mensaje.Substring(3);
                Console.Out.WriteLine("49-Transaction Currency Code: " + tmp);
                break;
              case 54:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("54-Additional Amounts: " + tmp);
                break;
              case 59:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("59-Transport Data: " + tmp);
                break;
              case 60:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("60-Terminal Data: " + tmp);
                break;
              case 61:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("61-POS Card Issuer Category Response Code Data: " + tmp);
                break;
              case 62:
                break;
              case 63:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                // Token keeps its 3-digit length prefix in front of the value.
                entidad.Token = tmp;
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("63-POS Additional Data: " + tmp);
                break;
              default:
                break;
            }
          }
          //"bitmap.substring(1)" borra el valor q inicia en cero del bit del string que valida si se lee el respectivo campo hasta terminar sus 64 posiciones
          bitmap1 = bitmap1.Substring(1);
        }
        Console.Out.WriteLine("01-Secundary Bitmap: " + bitmap2);
        // hex2binary2 works one byte at a time and gives the same 64-character pattern that
        // hex2binary gives for 16 digits.
        bitmap2 = hex2binary2(bitmap2);
        Console.Out.WriteLine("01-Secundary Bitmap: " + bitmap2);

        // This loop uses the same shift-and-test scheme for fields 65 to 128, with index 0 of
        // bitmap2 as the bit for field i.
        for (int i = 65; i <= 128; i++)
        {
          if ((bitmap2.Substring(0, 1)).Equals("1"))
          {
            switch (i)
            {
              case 70:
                tmp = mensaje.Substring(0, 3);
                mensaje = mensaje.Substring(3);
                Console.Out.WriteLine("70-Network Management Information Code: " + tmp);
                break;
              case 90:
                // Field 90 has a fixed width of 42 characters.
                tmp = mensaje.Substring(0, 42);
                mensaje = mensaje.Substring(42);
                Console.Out.WriteLine("90-Original Data Elements: " + tmp);
                break;
              case 100:
                intlenght = LVAR(mensaje, 2);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("100-Receiving Institution Identification Code: " + tmp);
                break;
              case 101:

                break;
              case 102:
                intlenght = LVAR(mensaje, 2);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("102-Account Identification: " + tmp);
                break;
              case 120:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("120-POS Terminal Address-Branch: " + tmp);
                break;
              case 121:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("121-Authorization Indicators: " + tmp);
                break;
              case 122:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                mensaje = mensaje.Substring(intlenght);
                Console.Out.WriteLine("122-Card Issuer Identification Code: " + tmp);
                break;
              case 123:
                intlenght = LVAR(mensaje, 3);

                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(3);
                }
                Console.Out.WriteLine("123-POS Invoice Data: " + tmp);
                break;
              case 124:
                intlenght = LVAR(mensaje, 3);

                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(3);
                }
                Console.Out.WriteLine("124-B24 ATM/POS Special Data: " + tmp);
                break;
              case 125:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);
                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(3);
                }
                Console.Out.WriteLine("125-POS Settlement Data: " + tmp);
                break;
              case 126:
                intlenght = LVAR(mensaje, 3);
                tmp = mensaje.Substring(0, intlenght);

                if (intlenght != 0)
                {
                  mensaje = mensaje.Substring(intlenght);
                }
                else
                {
                  mensaje = mensaje.Substring(3);
                }
                Console.Out.WriteLine("126-POS Preauthorization and Chargeback Data: " + tmp);
                break;

              default:
                break;
            }
          }
          bitmap2 = bitmap2.Substring(1);
        }
      }
      catch (Exception e)
      {
        // The fields set before the failure stay on entidad, but the rethrow means the caller
        // never receives it from this call.
        Console.Out.WriteLine("Error parser mensaje Daltelor: " + e);
        throw;
      }
      return entidad;
    }

/// <summary>
/// Reads 26 fixed-width fields in a row, 519 characters in total. A shorter token makes a Substring
/// throw, and that exception is logged and rethrown. Stored values keep their padding, except
/// ReferenciaNumerica, which is trimmed and has its leading zeros removed. The header, the two
/// institution ids, the additional information, the future-use field, the response code and the
/// identifier are only logged.
/// </summary>
public EntToken getToken(string token, EntToken entidad){
			
			string mensaje, tmp;
			
			try{
					Console.Out.WriteLine("****Funcion Verifica Token****");
		
					
	mensaje=token;
	
	//Header
	tmp = mensaje.Substring(0, 25);
	mensaje = mensaje.Substring(25);
	Console.Out.WriteLine("Header: " + tmp);

	//Nombre Ordenate
	entidad.NomOrdenante = mensaje.Substring(0, 60);
	mensaje = mensaje.Substring(60);
	Console.Out.WriteLine("01-Principal Name: " + entidad.NomOrdenante);

	//Cuenta Ordenante
	entidad.CuentaOrdenante = mensaje.Substring(0, 18);
	mensaje = mensaje.Substring(18);
	Console.Out.WriteLine("02-Principal Key: " + entidad.CuentaOrdenante);

	//RFC Ordenante
	entidad.RFCOrdenante = mensaje.Substring(0, 13);
	mensaje = mensaje.Substring(13);
	Console.Out.WriteLine("03-Principal RFC: " + entidad.RFCOrdenante);


	//Beneficiario
	entidad.NomBeneficiario = mensaje.Substring(0, 60);
	mensaje = mensaje.Substring(60);
	Console.Out.WriteLine("04-Beneficiary Name: " + entidad.NomBeneficiario);

	//Cuenta Beneficiario
	entidad.CuentaBeneficiario = mensaje.Substring(0, 18);
	mensaje = mensaje.Substring(18);
	Console.Out.WriteLine("05-Beneficiary Key: " + entidad.CuentaBeneficiario);

	//Concepto
	entidad.ConceptoPago = mensaje.Substring(0, 40);
	mensaje = mensaje.Substring(40);
	Console.Out.WriteLine("06-Payment Item: " + entidad.ConceptoPago);

	//Importe
	entidad.Monto = mensaje.Substring(0, 20);
	mensaje = mensaje.Substring(20);
	Console.Out.WriteLine("07-operation amount: " + entidad.Monto);

	//Referencia
	string referencia = mensaje.Substring(0, 10);
	// The log shows the raw 10 characters, while the entity gets the stripped form. For example,
	// "0000012345" is stored as "12345".
	entidad.ReferenciaNumerica = ValidarReferencia(referencia);
	mensaje = mensaje.Substring(10);
	Console.Out.WriteLine("08-Numeric Reference: " + referencia);

	//idInstOrd
	tmp = mensaje.Substring(0, 10);
	mensaje = mensaje.Substring(10);
	Console.Out.WriteLine("09-Id Institution ORD: " + tmp);

	//idInstBen
	tmp = mensaje.Substring(0, 10);
	mensaje = mensaje.Substring(10);
	Console.Out.WriteLine("10-Id Institution BEN: " + tmp);

	//idPrivemex
	entidad.Folio = mensaje.Substring(0, 10);
	mensaje = mensaje.Substring(10);
	Console.Out.WriteLine("11-ID Privemex: " + entidad.Folio);

	//CuentDaltelor
	tmp = mensaje.Substring(0, 19);
	// The 19-character account field goes into CuentaWanda unchanged.
	entidad.CuentaWanda = tmp;
	mensaje = mensaje.Substring(19);
	Console.Out.WriteLine("12-Identification account: " + tmp);

	//idOrdenPago
	entidad.IdOrdenPago = mensaje.Substring(0, 12);
	mensaje = mensaje.Substring(12);
	Console.Out.WriteLine("13-Payment Order ID: " + entidad.IdOrdenPago);

	//codResp
	entidad.CodResp = mensaje.Substring(0, 4);
	mensaje = mensaje.Substring(4);
	Console.Out.WriteLine("14-Response Code: " + entidad.CodResp);

	//descProceso
	entidad.DescProceso = mensaje.Substring(0, 20);
	mensaje = mensaje.Substring(20);
	Console.Out.WriteLine("15-Response Code Description: " + entidad.DescProceso);

	//trackingkey
	tmp = mensaje.Substring(0, 40);
	entidad.TrackingKey = tmp;
	mensaje = mensaje.Substring(40);
	Console.Out.WriteLine("16-Tracking Key: " + tmp);

	//idDevolucion
	entidad.IDDevolucion = mensaje.Substring(0, 12);
	mensaje = mensaje.Substring(12);
	Console.Out.WriteLine("17-Return ID: " + entidad.IDDevolucion);

	//MotivoDevolucion
	entidad.MotivoDevolucion = mensaje.Substring(0, 20);
	mensaje = mensaje.Substring(20);
	Console.Out.WriteLine("18-Return Description: " + entidad.MotivoDevolucion);

	//InfoAdicional
	tmp = mensaje.Substring(0, 40);
	mensaje = mensaje.Substring(40);
	Console.Out.WriteLine("19-Additional Information: " + tmp);

	//fechaLiquidacion
	entidad.FechaLiquidacion = mensaje.Substring(0, 14);
	mensaje = mensaje.Substring(14);
	Console.Out.WriteLine("20-Clearance DateTime: " + entidad.FechaLiquidacion);

	//fechaRecepcion
	entidad.FechaRecepcion = mensaje.Substring(0, 14);
	mensaje = mensaje.Substring(14);
	Console.Out.WriteLine("21-Daltelor Reception DateTime: " + entidad.FechaRecepcion);

	//FechaDevolucion
	entidad.FechaDevolucion = mensaje.Substring(0, 14);
	mensaje = mensaje.Substring(14);
	Console.Out.WriteLine("22-Return Date: " +entidad.FechaDevolucion);

	//usoFuturo
	tmp = mensaje.Substring(0, 11);
	mensaje = mensaje.Substring(11);
	Console.Out.WriteLine("23-Future Use: " + tmp);

	//codigoRespuesta
	tmp = mensaje.Substring(0, 3);
	mensaje = mensaje.Substring(3);
	Console.Out.WriteLine("24-Response: " + tmp);

	//identificador
	tmp = mensaje.Substring(0, 2);
	mensaje = mensaje.Substring(2);
	Console.Out.WriteLine("25-Identificator: " + tmp);
	
				}catch(Exception e){
					Console.Out.WriteLine("Error Token mensaje Daltelor: " + e.ToString());
					throw;
				}
				return entidad;
			}

    /// <summary>
    /// Convert.ToInt64 with base 16 accepts up to 16 digits. When the top bit is set it returns a
    /// negative long, and ToString(..., 2) then prints all 64 bits in two's complement, so the bit
    /// pattern is kept. PadLeft puts back the leading zeros: "0F" gives "1111", which becomes
    /// "00001111". More than 16 digits overflow and throw.
    /// </summary>
    private string hex2binary(string hex)
    {
      string binary = "";
      binary = System.Convert.ToString(System.Convert.ToInt64(hex, 16), 2).PadLeft(hex.Length * 4, '0');
      return binary;
    }

    /// <summary>
    /// Pads the bit string on the left to a multiple of 8, then writes each group of 8 bits as two
    /// uppercase hex digits. For example, "101" becomes "00000101", which gives "05". A 64-bit
    /// input gives 16 hex digits.
    /// </summary>
    public string Bin2Hex(string binary)
    {
      var result = new System.Text.StringBuilder(binary.Length / 8 + 1);

      int mod4Len = binary.Length % 8;
      if (mod4Len != 0)
      {
        // pad to length multiple of 8
        binary = binary.PadLeft(((binary.Length / 8) + 1) * 8, '0');
      }

      for (int i = 0; i < binary.Length; i += 8)
      {
        string eightBits = binary.Substring(i, 8);
        result.AppendFormat("{0:X2}", Convert.ToByte(eightBits, 2));
      }

      return result.ToString();

    }

    /// <summary>
    /// The input must have an even length, or the last Substring throws. Each hex pair becomes a
    /// byte, and its binary digits are read back as a decimal int so that D8 can zero-pad them. For
    /// example, "0A" gives 10, then "1010", then 1010, then "00001010".
    /// </summary>
    private string hex2binary2(string hex2)
    {
      String binario = "";

      for (int i = 0; i < hex2.Length; i += 2)
      {
        String par = hex2.Substring(i, 2);

        byte valor = Convert.ToByte(par, 16);
        String bits = String.Format("{0:D8}", int.Parse(Convert.ToString(valor, 2)));
        binario = binario + bits;
      }

      return binario;
    }

    /// <summary>
    /// Returns 0 when the prefix of width dato is all blanks (2 blanks for width 2, 3 for width 3).
    /// Otherwise it parses the prefix and adds dato, so the caller can cut the prefix and the value
    /// with one Substring. For example, "015ABC..." with width 3 gives 15 + 3 = 18. A prefix that
    /// is not a number throws FormatException.
    /// </summary>
    private int LVAR(String campo, int dato)
    {
      int resultado = 0;
      if (campo.Substring(0, dato).Equals("  "))
      {
        resultado = 0;
      }
      else if (campo.Substring(0, dato).Equals("   "))
      {
        resultado = 0;
      }
      else
      {
        resultado = int.Parse(campo.Substring(0, dato));
        resultado = resultado + dato;
      }
      return resultado;
    }

    private int TRACK1(String campo, int dato)
    {
      // The loop tests Substring(0, i) for i from 1 to dato-1, but only the 1-character string at
      // i = 1 can equal "%". So the result is 76 exactly when the first character is '%', and 0
      // otherwise.
      int resultado = 0;

      for (int i = 1; i < dato; i++)
      {
        if (campo.Substring(0, i).Equals("%"))
        {
          resultado = 76;
        }
      }
      return resultado;
    }

    /// <summary>
    /// Both branches drop the same 12-character prefix that getIsoCit8583 reads, leaving the
    /// message type at offsets 12 to 15. A type on the list is returned as is, anything else gives
    /// "0", and any exception, such as null text or text shorter than 16 characters, also gives
    /// "0".
    /// </summary>
    public String ValidaLogon(String text)
    {
      String mensaje = text;

      try
      {
        if (mensaje.Length == 71)
          mensaje = mensaje.Substring(12);
        else
          mensaje = mensaje.Substring(12);


        mensaje = mensaje.Substring(0, 4);
        if (mensaje.Equals("0810"))
        {
          mensaje = "0810";
        }
        else if (mensaje.Equals("0800"))
        {
          mensaje = "0800";
        }
        else if (mensaje.Equals("9200"))
        {
          mensaje = "9200";
        }
        else if (mensaje.Equals("9810"))
        {
          mensaje = "9810";
        }
        else if (mensaje.Equals("0210"))
        {
          mensaje = "0210"; //Transferencia out
        }
        else if (mensaje.Equals("0200"))
        {
          mensaje = "0200";//Transferencia in
        }
        else if (mensaje.Equals("0220"))
        {
          mensaje = "0220"; //Consulta out
        }
        else if (mensaje.Equals("0221"))
        {
          mensaje = "0221"; //Consulta in
        }
        else if (mensaje.Equals("0230"))
        {
          mensaje = "0230"; //Reverso out
        }
        else
        {
          mensaje = "0";
        }
      }
      catch (Exception)
      {
        mensaje = "0";
      }



      return mensaje;
    }

    public String ValidaEcho(String text)
    {
      // Trimming happens first, so the length checks below see the text without surrounding
      // whitespace.
      text = text.Trim();
      String mensaje = text;
      String bitmap = "";
      String aux = "";
      try
      {
        String header;
        if (text.Length == 71)
        {
          // In the 71-character path, the header keeps the 12-character prefix, the old
          // 4-character type is dropped, and the 16-digit bitmap is decoded.
          header = mensaje.Substring(0, 12);
          mensaje = mensaje.Substring(12);

          mensaje = mensaje.Substring(4);

          bitmap = hex2binary(mensaje.Substring(0, 16));
          mensaje = mensaje.Substring(16);

          // Index 38 is the bit for field 39, the response code. Forcing it to '1' marks that
          // field as present in the reply. For example, an all-zero bitmap becomes
          // "0000000002000000".
          aux = bitmap.Substring(0, 38) + "1";
          bitmap = aux + bitmap.Substring(39, (64 - 39));
          bitmap = Bin2Hex(bitmap);
          // The reply keeps the request header but replaces the message type with "0810".
          aux = header + "0810" + bitmap;
          string resto;
          if (text.Length == 67)
          {
            resto = mensaje.Substring(mensaje.Length - 5);
            mensaje = mensaje.Substring(0, (mensaje.Length - 5));

          }
          else if (text.Length == 68)
          {
            resto = mensaje.Substring(mensaje.Length - 5);
            mensaje = mensaje.Substring(0, (mensaje.Length - 5));
          }
          else
          {
            // The text here is 71 characters long, so this branch runs and the last 6 characters
            // of the body stay after the inserted code.
            resto = mensaje.Substring(mensaje.Length - 6);
            mensaje = mensaje.Substring(0, (mensaje.Length - 6));
          }
          // The reply is built as the header, "0810", the new bitmap, the body without its tail,
          // "00" as the field 39 value, then the tail.
          aux = aux + mensaje + "00" + resto;
        }
        else
        {

          header = mensaje.Substring(0, 12);
          mensaje = mensaje.Substring(12);

          mensaje = mensaje.Substring(4);

          bitmap = hex2binary(mensaje.Substring(0, 16));
          mensaje = mensaje.Substring(16);

          aux = bitmap.Substring(0, 38) + "1";
          bitmap = aux + bitmap.Substring(39, (64 - 39));
          bitmap = Bin2Hex(bitmap);
          aux = header + "0810" + bitmap;
          string resto;
          // In the path for other lengths, the tail is 3 characters for a 67-character input and 5
          // characters otherwise.
          if (text.Length == 67)
          {
            resto = mensaje.Substring(mensaje.Length - 3);
            mensaje = mensaje.Substring(0, mensaje.Length - 3);

          }
          else if (text.Length == 68)
          {
            resto = mensaje.Substring(mensaje.Length - 5);
            mensaje = mensaje.Substring(0, mensaje.Length - 5);
          }
          else
          {
            resto = mensaje.Substring(mensaje.Length - 5);
            mensaje = mensaje.Substring(0, mensaje.Length - 5);
          }
          // Only this path ends the reply with the U+0003 (ETX) character.
          aux = aux + mensaje + "00" + resto + "\u0003";
        }
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Error validar Echo: " + e.ToString());
        throw;
      }

      return aux;
    }

    /*
     * Funcion para calcular la fecha mes y dia
     */
    private String CalcularFecha()
    {
      // Gives the month and day as MMDD with zero padding. For example, 5 January gives "0105".
      DateTime ahora = DateTime.Now;
      String mes = ahora.Month.ToString();
      if (mes.Length == 1)
        mes = "0" + mes;

      String dia = ahora.Day.ToString();
      if (dia.Length == 1)
        dia = "0" + dia;

      String tmp = mes + dia;
      return tmp;
    }

    /*
     * Funcion para calcular la fecha con formato
     */
    private String CalcularTiempo()
    {
      // Gives the 24-hour time as HHmmss. For example, 9:05:07 gives "090507".
      DateTime ahora = DateTime.Now;
      String horas = ahora.Hour.ToString();
      if (horas.Length == 1)
        horas = "0" + horas;

      String minutos = ahora.Minute.ToString();
      if (minutos.Length == 1)
        minutos = "0" + minutos;

      String segundos = ahora.Second.ToString();
      if (segundos.Length == 1)
        segundos = "0" + segundos;

      return horas + minutos + segundos;
    }

    /// <summary>
    /// Keeps the first 48 characters of the template and appends MMDD, HHmmss, a 6-digit random
    /// number, "301" and U+0003, for 68 characters in total. An exception is logged but not
    /// rethrown, and logon is returned in whatever state it has reached.
    /// </summary>
    public String Genera0800()
    {
      String logon = "ISO0060000540800822000000000000004000000000000000323215800000008301";

      String Fecha;
      int aleatorio;

      try
      {
        Fecha = CalcularFecha();

        Random numAleatorio = new Random();
        // The upper bound of Random.Next is exclusive, so the value ranges from 100000 to 999998
        // and always has 6 digits, which keeps the message length fixed.
        aleatorio = numAleatorio.Next(100000, 999999);

        // Cutting at 48 removes the template's trailing part, which the fresh date, time and
        // random values then replace.
        logon = logon.Substring(0, 48);
        logon = logon + Fecha + CalcularTiempo() + aleatorio + "301";
        logon+="\u0003";
      }
      catch (Exception e)
      {
        Console.Out.WriteLine("Error genera 0800: " + e.ToString());
      }

      return logon;
    }

    /*
     * Quita los ceros a la izquierda de la referencia
     * 
     */
    private string ValidarReferencia(string mensaje)
    {
      // Trims, then removes leading '0' characters one at a time until another character appears
      // or the string is empty. An all-zero reference becomes "". The Length check stops the loop
      // on empty input.
      int val = 0;
      mensaje = mensaje.Trim();
      while (val == 0)
      {
        if (mensaje.Length > 0 && mensaje.Substring(0, 1).Equals("0"))
        {
          mensaje = mensaje.Substring(1);
        }
        else
        {
          val = 1;
        }
      }
      return mensaje;
    }
  }
}
