/*
 * Checks the fixed-width ISO 8583 text that SPEIIn builds as a 0200 and SPEIOut builds as a 0220,
 * both from one shared EntToken sample. It matches message prefixes, substrings and fields cut out
 * at fixed offsets with Ayuda.CampoToken. Each built message is also parsed back with
 * ISO8583.getIsoCit8583 to confirm that the token it reads equals the 519 characters taken from
 * offset 0. Dates and hours are read from the clock inside each test because the builders stamp
 * the current time into the message.
 */
using System;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// Los mensajes que el programa manda al switch: 0200 de SPEI-IN y 0220 de SPEI-OUT.
    /// </summary>
    public class MensajesTests
    {
        /// <summary>
        /// Returns a new instance on each call, so a test can change one copy (a null name, another
        /// response code) without touching the sample the other assertions build from.
        /// </summary>
        private static EntToken Transferencia()
        {
            return new EntToken
            {
                NomOrdenante = "PEDRO GOMEZ", CuentaOrdenante = "002180001111111111", RFCOrdenante = "GOPP800101BBB",
                NomBeneficiario = "CLIENTE WANDA", CuentaBeneficiario = "036180102000000001", ConceptoPago = "RENTA",
                Monto = "2500.5", ReferenciaNumerica = "1234567", Folio = "55", TrackingKey = "RASTREOIN01",
                CuentaWanda = "123456", IDSolicitud = "42", CodResp = "0003", DescProceso = "CUENTA INEXISTENTE",
                IDInstitucion = "40036", Adicional = "INFO", IDDevolucion = "0003", MotivoDevolucion = "CUENTA CANCELADA"
            };
        }

        [Fact]
        public void Genera0200LlevaElMontoEnCentavosYCamposDeAnchoFijo()
        {
            // Taken before building so the expected month and day match the stamp the builder
            // writes; the amount 2500.5 appears just before it as 250050, in cents, zero-padded to
            // 12 digits.
            string fecha = DateTime.Now.ToString("MMdd");

            string mensaje = new SPEIIn().Genera0200(Transferencia());
            EntToken sinNombre = Transferencia();
            sinNombre.NomOrdenante = null;

            Assert.StartsWith("ISO0260000500200B238C40128A1801A000000000000009C040000000000250050" + fecha, mensaje);
            Assert.Contains("123456" + DateTime.Now.ToString("HH"), mensaje);
            Assert.Contains("=0000" + "0RASTREOIN01" + "88880099        ", mensaje);
            // The ordering name sits at offset 25 of the token, right-padded with spaces to 60
            // characters.
            Assert.Equal("PEDRO GOMEZ".PadRight(60), Ayuda.CampoToken(mensaje, 25, 60));
            // The same 2500.5 again as cents, here padded to 20 digits; the numeric reference
            // 1234567 follows at offset 254, padded to 10.
            Assert.Equal("00000000000000250050", Ayuda.CampoToken(mensaje, 234, 20));
            Assert.Equal("0001234567", Ayuda.CampoToken(mensaje, 254, 10));
            Assert.Equal("RASTREOIN01".PadRight(40), Ayuda.CampoToken(mensaje, 349, 40));
            Assert.Equal("OP" + "020000000000000000000P0009001001001012  HOSTMPG 0003800000000000000000000000000000000000000\u0003",
                mensaje.Substring(mensaje.IndexOf("& 0000200") - 3 + 517));
            Assert.Equal(Ayuda.CampoToken(mensaje, 0, 519), new ISO8583().getIsoCit8583(mensaje, new entMensaje()).Token);
            // 1500.754 becomes 000000150075: the third decimal is dropped and the cents are
            // zero-padded to the 12 digits asked for.
            Assert.Equal("000000150075", new SPEIIn().CalcularMonto("1500.754", 12));
            // The Genera0200 of LeerMensaje must return an empty string when the ordering name is
            // null.
            Assert.Equal("", new LeerMensaje().Genera0200(sinNombre));
        }

        [Fact]
        public void Genera0220DeUnaDevolucionMapeaElCodigoYFechaLaDevolucion()
        {
            string hoy = DateTime.Now.ToString("yyyyMMdd");

            // With IDDevolucion set, the sample is built as a return: its CodResp 0003 is expected
            // as 41 in the response field, and the return date is written at offset 489.
            string mensaje = new SPEIOut().Genera0220(Transferencia());
            entMensaje leido = new ISO8583().getIsoCit8583(mensaje, new entMensaje());

            Assert.StartsWith("ISO0260000500220B238C4012E81801A000000000000009C040000000000250050", mensaje);
            Assert.Equal("123456", leido.AuditNumber);
            Assert.Equal(Ayuda.CampoToken(mensaje, 0, 519), leido.Token);
            Assert.Equal("000000150075", new SPEIOut().CalcularMonto("1500.754", 12));
            Assert.Contains("000001234567" + "000345" + "41" + "88880099        ", mensaje);
            Assert.Equal("40036     ", Ayuda.CampoToken(mensaje, 274, 10));
            // Account 123456 padded to 19 digits, request ID 42 padded to 12, then the code and
            // the description padded to 20, all in one 55-character span.
            Assert.Equal("0000000000000123456" + "000000000042" + "0003" + "CUENTA INEXISTENTE  ", Ayuda.CampoToken(mensaje, 294, 55));
            Assert.Equal("0003        ", Ayuda.CampoToken(mensaje, 389, 12));
            Assert.Equal("INFO".PadRight(40) + new string(' ', 28), Ayuda.CampoToken(mensaje, 421, 68));
            Assert.StartsWith(hoy, Ayuda.CampoToken(mensaje, 489, 14));
            Assert.Equal("200RP", Ayuda.CampoToken(mensaje, 514, 5));
        }

        [Fact]
        public void Genera0220DeUnResultadoFechaLaLiquidacionYDejaSinMapearLosCodigosDesconocidos()
        {
            EntToken pagado = Transferencia();
            // A single blank IDDevolucion turns the 0220 into a result, so CodResp 0000 is
            // expected as 00 and the date moves to offset 461 with 28 blanks after it.
            pagado.IDDevolucion = " ";
            pagado.CodResp = "0000";
            EntToken desconocido = Transferencia();
            desconocido.CodResp = "0099";

            string mensaje = new SPEIOut().Genera0220(pagado);

            Assert.Contains("000001234567" + "000345" + "00" + "88880099        ", mensaje);
            Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), Ayuda.CampoToken(mensaje, 461, 14));
            Assert.Equal(new string(' ', 28), Ayuda.CampoToken(mensaje, 475, 28));
            // A code with no mapping, 0099, passes through as four characters where 41 and 00
            // appear as two.
            Assert.Contains("000345" + "0099" + "88880099        ", new SPEIOut().Genera0220(desconocido));
        }
    }
}
