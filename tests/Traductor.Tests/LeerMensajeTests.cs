/*
 * Drives LeerMensaje with messages built by Ayuda, then checks the reply and the rows in tra_envio
 * and tra_recepcion. xUnit creates a new instance for each test, so the constructor empties both
 * tables before every test. Some tests append today's date to holiday.txt and restore it
 * afterwards. Others compare the daily error log against a length saved before the call. The last
 * test runs the code in a second AppDomain whose config points DBPrivemex at port 1, and reads the
 * results back through domain data.
 */
using System;
using System.IO;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// LeerDatos y las revisiones de Privemex como las llama SocketServer, sobre MariaDB.
    /// Las pruebas corren con el reloj en un jueves a las 10:00.
    /// </summary>
    public class LeerMensajeTests
    {
        private readonly LeerMensaje leer = new LeerMensaje();

        public LeerMensajeTests()
        {
            Ayuda.Limpiar();
        }

        [Fact]
        public void Echo0800SeContestaCon0810YLosDemasCortosNo()
        {
            // The echo comes back as 0810 with bitmap 8220000002000000. That is the echo's bitmap
            // plus bit 39, whose value "00" sits between field 11 and field 70 ("301").
            Assert.Equal("ISO006000054" + "0810" + "8220000002000000" + "0400000000000000" + "0305100000" + "123456" + "00" + "301" + "\u0003",
                leer.LeerDatos(Ayuda.Eco + "\u0003", ""));
            // An incoming 0810 gets no reply, and a 10-character fragment gets none either.
            Assert.Equal("", leer.LeerDatos(Ayuda.Eco.Replace("0540800", "0540810") + "\u0003", ""));
            Assert.Equal("", leer.LeerDatos("ISO0060000", ""));
        }

        [Fact]
        public void Genera0800ArmaElEchoYSuRespuestaNoSeContesta()
        {
            string eco = leer.Genera0800();

            // Field 7 is checked only as 5 March at hour 10 of the test clock. The trace number
            // may be any six digits.
            Assert.Matches("^ISO0060000540800822000000000000004000000000000000305" + "10[0-5][0-9][0-5][0-9]" + "[0-9]{6}301\u0003$", eco);
            // The echo, fed back as 0810, must get no reply, the same as the switch's own answer.
            Assert.Equal("", leer.LeerDatos(eco.Replace("0540800", "0540810"), ""));
        }

        [Fact]
        public void Orden0200EnHorarioSeGuardaYSeApruebaConElFolio()
        {
            // Reading the sequence uses up one value, so the order saved next gets that value plus
            // one.
            long siguiente = Convert.ToInt64(Ayuda.Valor("select next value for SQ01_Solicitud")) + 1;

            // The authorisation adds field 38 to the request.
            string respuesta = leer.LeerDatos(Ayuda.Mensaje("0200", Ayuda.Token(), autorizacion: "AB12CD"), "");

            Assert.StartsWith("ISO0260000500210", respuesta);
            // Field 37 is kept, field 38 becomes 862393 in place of AB12CD, and field 39 is 09,
            // followed by field 41.
            Assert.Contains("000000012345" + "862393" + "09" + "88880099        ", respuesta);
            // Offset 313 is 25 header characters plus 288 for the earlier columns. The new folio
            // lands there zero-padded, so 101 becomes 000000000101.
            Assert.Equal(siguiente.ToString().PadLeft(12, '0'), Ayuda.CampoToken(respuesta, 313, 12));
            Assert.Equal("0000000000000123456", Ayuda.CampoToken(respuesta, 294, 19));
            // The token's 150075 is stored as 1500.75, meaning two implied decimals. The reference
            // 0000012345 is stored as 12345.
            Assert.Equal(1500.75m, Ayuda.Valor("select monto from tra_envio where id_solicitud = " + siguiente));
            Assert.Equal(12345m, Ayuda.Valor("select referencia_numerica from tra_envio where id_solicitud = " + siguiente));
            Assert.Equal("0000000000000123456", Ayuda.Valor("select cuenta_wanda from tra_envio where id_solicitud = " + siguiente));
            // fecha_captura is field 7 (0305093015, as MMddHHmmss) with the current year in front.
            Assert.Equal(1L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_envio where id_solicitud = " + siguiente +
                " and fecha_captura = str_to_date(concat(year(sysdate()), '0305093015'), '%Y%m%d%H%i%s')" +
                " and nom_ordenante = 'PEDRO GOMEZ' and cuenta_beneficiario = '036180102000000001'")));
        }

        [Fact]
        public void Orden0200EnDiaFestivoSeRechazaSinGuardar()
        {
            string original = File.ReadAllText("holiday.txt");
            File.WriteAllText("holiday.txt", original + DateTime.Now.ToString("dd/MM") + "\n");
            try
            {
                string respuesta = leer.LeerDatos(Ayuda.Mensaje("0200", Ayuda.Token()), "");

                Assert.StartsWith("ISO0260000500210", respuesta);
                Assert.Contains("000000012345" + "862393" + "90", respuesta);
                // Offset 284 is the column the request fills with 0000000055. The reject blanks
                // it, and also blanks the folio because nothing was saved.
                Assert.Equal(new string(' ', 10), Ayuda.CampoToken(respuesta, 284, 10));
                Assert.Equal(new string(' ', 12), Ayuda.CampoToken(respuesta, 313, 12));
                Assert.Equal(0L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_envio")));
            }
            finally
            {
                File.WriteAllText("holiday.txt", original);
            }
        }

        [Fact]
        public void Respuesta0210RechazadaGuardaElCodigoYLaDevolucion()
        {
            Ayuda.Recepcion("RASTREO0210");

            string respuesta = leer.LeerDatos(Ayuda.Mensaje("0210", Ayuda.Token(rastreo: "RASTREO0210", codResp: "0003",
                descProceso: "CUENTA INEXISTENTE")), "");

            Assert.Equal("", respuesta);
            // The reception is found by rastreo. referencia comes from the orden column, and the
            // code and description are also copied into the devolucion columns. All three
            // timestamps come from the token's fecha 20260305093015.
            string recepcion = "select count(*) from tra_recepcion where cve_rastreo = 'RASTREO0210' and referencia = '000000000099'" +
                " and cod_resp = '0003' and desc_proceso = 'CUENTA INEXISTENTE' and id_devolucion = '0003'" +
                " and desc_devolucion = 'CUENTA INEXISTENTE' and fh_recepcion = '2026-03-05 09:30:15'" +
                " and fh_envio_mps = fh_recepcion and fh_rec_msg_cte = fh_recepcion";
            Assert.Equal(1L, Convert.ToInt64(Ayuda.Valor(recepcion)));
            // The return swaps ordenante and beneficiario names and accounts from the reception.
            // It takes the beneficiario's RFC as rfc_ordenante and copies monto, iva and the
            // institution.
            string devolucion = "select count(*) from tra_envio where cve_rastreo = 'RASTREO0210' and nom_ordenante = 'CLIENTE WANDA'" +
                " and cuenta_ordenante = '036180102000000001' and nom_beneficiario = 'PEDRO GOMEZ'" +
                " and cuenta_beneficiario = '002180001111111111' and rfc_ordenante = 'CLWA800101CCC' and monto = 2500.50" +
                " and iva = 16.00 and id_institucion = 40036 and cod_resp = '0003' and id_devolucion = '0003' and devolucion = 1";
            Assert.Equal(1L, Convert.ToInt64(Ayuda.Valor(devolucion)));
        }

        [Fact]
        public void Respuesta0210AceptadaGuardaElCodigoSinDevolucion()
        {
            Ayuda.Recepcion("RASTREO0210");

            Assert.Equal("", leer.LeerDatos(Ayuda.Mensaje("0210", Ayuda.Token(rastreo: "RASTREO0210")), ""));

            // Code 0000 leaves id_devolucion null.
            Assert.Equal(1L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_recepcion where cod_resp = '0000'" +
                " and desc_proceso = 'LIQUIDADA' and id_devolucion is null and fh_recepcion = '2026-03-05 09:30:15'")));
            Assert.Equal(0L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_envio")));
        }

        [Fact]
        public void Mensaje0230GuardaLasFechasY0220NoSeContesta()
        {
            Ayuda.Recepcion("RASTREO0230");

            // The 0230's fecha fills the three timestamps, and cod_resp stays null. The later 0220
            // leaves those timestamps at 11:12:13.
            Assert.Equal("", leer.LeerDatos(Ayuda.Mensaje("0230", Ayuda.Token(rastreo: "RASTREO0230", fecha: "20260305111213")), ""));
            Assert.Equal("", leer.LeerDatos(Ayuda.Mensaje("0220", Ayuda.Token(rastreo: "RASTREO0230")), ""));

            Assert.Equal(1L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_recepcion where fh_recepcion = '2026-03-05 11:12:13'" +
                " and fh_envio_mps = fh_recepcion and fh_rec_msg_cte = fh_recepcion and cod_resp is null")));
        }

        [Fact]
        public void VerificaEnPrivemexTomaSoloLaRecepcionPendienteDeLaCuenta102()
        {
            // Only the last row is both in account 102 and free of a devolucion.
            Ayuda.Recepcion("OTRACUENTA", cuentaBeneficiario: "036180999000000001");
            Ayuda.Recepcion("DEVUELTA", idDevolucion: "0003");
            Ayuda.Recepcion("PENDIENTE");

            // The second call returns "0" because the first one set fh_envio on the row it took.
            Assert.Equal("PENDIENTE", leer.VerificaEnPrivemex("").TrackingKey);
            Assert.Equal("0", leer.VerificaEnPrivemex("").TrackingKey);

            Assert.Equal("PENDIENTE", Ayuda.Valor("select group_concat(cve_rastreo) from tra_recepcion where fh_envio is not null"));
        }

        [Fact]
        public void VerificaSPEIOUTTomaElEnvioPagadoConSuDevolucion()
        {
            Ayuda.Envio("RASTREOOUT1");
            Ayuda.Recepcion("RASTREOOUT1", idDevolucion: "0003");
            // Recepcion leaves desc_devolucion unset, so the reason is set here.
            Ayuda.Ejecutar("update tra_recepcion set desc_devolucion = 'CUENTA CANCELADA'");

            EntToken token = leer.VerificaSPEIOUT();

            Assert.Equal("RASTREOOUT1", token.TrackingKey);
            Assert.Equal("0003", token.IDDevolucion);
            Assert.Equal("CUENTA CANCELADA", token.MotivoDevolucion);
            // id_status becomes 1 on the order, so the next call finds nothing.
            Assert.Equal(1, Ayuda.Valor("select id_status from tra_envio"));
            Assert.Equal("0", leer.VerificaSPEIOUT().TrackingKey);
        }

        [Fact]
        public void LosErroresVanAlLogDelDiaYElProgramaSigue()
        {
            // Each step looks only at text appended after the saved length.
            int antes = Ayuda.Leer(Ayuda.LogErr()).Length;

            Assert.Equal("", leer.LeerDatos("sin cabecera valida", ""));
            Assert.Contains("ValidarMensaje2", Ayuda.Leer(Ayuda.LogErr()).Substring(antes));

            antes = Ayuda.Leer(Ayuda.LogErr()).Length;
            // A token cut to 200 characters fails while the message is being parsed.
            string incompleto = Ayuda.Mensaje("0200", Ayuda.Token().Substring(0, 200));
            Assert.Equal("", leer.LeerDatos(incompleto, ""));
            Assert.Contains("getIsoCit8583", Ayuda.Leer(Ayuda.LogErr()).Substring(antes));

            antes = Ayuda.Leer(Ayuda.LogErr()).Length;
            // The letter in monto makes the save fail, so no row is written.
            Assert.Equal("", leer.LeerDatos(Ayuda.Mensaje("0200", Ayuda.Token(monto: "15007A")), ""));
            Assert.Contains("GuardarPrivemex", Ayuda.Leer(Ayuda.LogErr()).Substring(antes));
            Assert.Equal(0L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_envio")));

            antes = Ayuda.Leer(Ayuda.LogErr()).Length;
            AppDomainSetup datos = AppDomain.CurrentDomain.SetupInformation;
            // The copy is the test config with the port changed from 3306 to 1, so DBPrivemex
            // points where no database answers.
            File.WriteAllText("sin-base.config", File.ReadAllText(datos.ConfigurationFile).Replace("Port=3306", "Port=1"));
            datos.ConfigurationFile = "sin-base.config";
            // The configuration is cached per AppDomain, so the changed file takes effect only in
            // a new domain.
            AppDomain sinBase = AppDomain.CreateDomain("sin-base", null, datos);
            try
            {
                sinBase.DoCallBack(GuardarSinBase);
                // All three saves threw, so each failure reaches the caller.
                Assert.Equal(3, sinBase.GetData("avisos"));
                Assert.Contains("MySqlException", Ayuda.Leer(Ayuda.LogErr()).Substring(antes));

                antes = Ayuda.Leer(Ayuda.LogErr()).Length;
                sinBase.DoCallBack(VerificaSinBase);
                // The failed check must not return TOMADA, the key preset in EntidadTok.
                Assert.Equal("0", sinBase.GetData("clave"));
                Assert.Contains("VerificaSPEIIN", Ayuda.Leer(Ayuda.LogErr()).Substring(antes));
            }
            finally
            {
                // The domain is unloaded even when an assertion fails.
                AppDomain.Unload(sinBase);
            }
        }

        // Corre en un dominio cuya configuracion apunta DBPrivemex a un puerto sin base: cada guardado
        // que falla se lo hace saber a quien lo llama.
        private static void GuardarSinBase()
        {
            // IDSolicitud and FechaCaptura are set by hand because no 0200 went through LeerDatos
            // here.
            EntToken token = new ISO8583().getToken(Ayuda.Token(codResp: "0003"), new EntToken());
            token.IDSolicitud = "1";
            token.FechaCaptura = "0305093015";
            Privemex privemex = new Privemex();
            Action[] guardados = { () => privemex.GuardarPrivemex(token), () => privemex.GuardarSPEI_IN(token),
                () => privemex.GuardarPrivemexDevolucion(token) };
            int avisos = 0;
            foreach (Action guardar in guardados)
            {
                try
                {
                    guardar();
                }
                catch (Exception)
                {
                    // The failure is counted and the loop goes on, so every save is tried.
                    avisos++;
                }
            }
            AppDomain.CurrentDomain.SetData("avisos", avisos);
        }

        // Sin base, la verificacion no debe devolver la clave de la fila que se tomo antes.
        private static void VerificaSinBase()
        {
            LeerMensaje leer = new LeerMensaje();
            // EntidadTok is preset, so a returned TOMADA would show that the earlier row leaked
            // through.
            leer.EntidadTok = new ISO8583().getToken(Ayuda.Token(rastreo: "TOMADA"), new EntToken());
            AppDomain.CurrentDomain.SetData("clave", leer.VerificaEnPrivemex("").TrackingKey);
        }
    }
}
