/*
 * Checks the daily application and error logs and the windows that show them. Consultar shows a
 * window, sets its calendario to a date, clicks button1 and returns the text of txtMensaje,
 * closing the window even if that fails. The last test seeds older log files and expects a single
 * log write to delete those dated this month before yesterday.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// Los logs del dia y las ventanas que los muestran, con el reloj el 5 de marzo.
    /// </summary>
    public class LogTests
    {
        private static string Consultar(Form ventana, DateTime fecha)
        {
            ventana.Show();
            try
            {
                ((MonthCalendar)ventana.Controls["calendario"]).SetDate(fecha);
                ((Button)ventana.Controls["button1"]).PerformClick();
                return ventana.Controls["txtMensaje"].Text;
            }
            finally
            {
                ventana.Close();
            }
        }

        [Fact]
        public void AplicacionMuestraElIntercambioDeHoy()
        {
            File.Delete(Ayuda.LogApp());
            new LeerMensaje().LeerDatos(Ayuda.Mensaje("0220", Ayuda.Token(rastreo: "RASTREOLOG")), "");

            Assert.Contains("recibido:ISO0260000500220", Consultar(new Aplicacion(), DateTime.Today));
            // A day with no log shows empty text.
            Assert.Equal("", Consultar(new Aplicacion(), new DateTime(2026, 2, 10)));
        }

        [Fact]
        public void ErroresMuestraElErrorDeHoy()
        {
            File.Delete(Ayuda.LogErr());
            new LeerMensaje().LeerDatos("mensaje sin cabecera", "");

            Assert.StartsWith("ValidarMensaje2:", Consultar(new Errores(), DateTime.Today));
        }

        [Fact]
        public void CadaEscrituraBorraLosLogsDelMesAnterioresAAyer()
        {
            // With the clock on 5 March, the 1st to 3rd count as old and the 4th as yesterday. The
            // err names are unpadded, as in LogErr.
            string[] viejos = { "app2026-03-01.xml", "app2026-03-03.xml", "err2026-3-2.xml" };
            string[] recientes = { "app2026-03-04.xml", "err2026-3-4.xml" };
            foreach (string archivo in viejos)
                File.WriteAllText(archivo, "viejo");
            foreach (string archivo in recientes)
                File.WriteAllText(archivo, "ayer");

            // Writing the application log also triggers deletion of both kinds of old file.
            new LeerMensaje().LogAplicacion("limpieza");

            Assert.All(viejos, archivo => Assert.False(File.Exists(archivo)));
            Assert.All(recientes, archivo => Assert.True(File.Exists(archivo)));
            Assert.Contains("limpieza", Ayuda.Leer(Ayuda.LogApp()));
        }
    }
}
