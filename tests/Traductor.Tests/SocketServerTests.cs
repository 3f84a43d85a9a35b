/*
 * Drives the running main window over TCP on loopback port 7001, acting as the switch, and checks
 * its echo reply and when it sends pending transfers. One window is shared by every test of
 * SocketServerTests through the VentanaAbierta fixture, and the database is cleared before each
 * test. ProgramTests instead launches iniciar.sh twice as separate processes and requires both to
 * keep running once the first one listens on the port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// La ventana principal abierta como la abre Program, en su propio hilo, con el switch en un
    /// TcpClient sobre loopback.
    /// </summary>
    public class VentanaAbierta : IDisposable
    {
        public SocketServer Ventana;
        private readonly Thread hilo;

        public VentanaAbierta()
        {
            // Set from the Shown event, so the constructor returns only once the form is
            // displayed, or after 20 seconds if it never shows.
            ManualResetEvent lista = new ManualResetEvent(false);
            hilo = new Thread(() =>
            {
                Ventana = new SocketServer();
                Ventana.Shown += (s, e) => lista.Set();
                // Application.Run gives the form a message loop on this thread and returns when
                // the form closes, which is what lets the Join in Dispose finish.
                Application.Run(Ventana);
            });
            hilo.Start();
            lista.WaitOne(20000);
        }

        public void Dispose()
        {
            // The form belongs to the fixture thread, so Close is marshalled there with Invoke
            // rather than called from the test thread.
            Ventana.Invoke((MethodInvoker)Ventana.Close);
            hilo.Join(10000);
        }
    }

    public class SocketServerTests : IClassFixture<VentanaAbierta>
    {
        /// <summary>
        /// Code page 28591 maps each byte to one character, so the received text keeps the byte
        /// offsets that CampoToken works with.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public SocketServerTests()
        {
            // xUnit builds a new instance for each test, so the data cleanup runs before every
            // test while the window stays open.
            Ayuda.Limpiar();
        }

        // Lee lo que llega del programa durante el tiempo dado.
        private static string Recibir(TcpClient cliente, int milisegundos)
        {
            StringBuilder recibido = new StringBuilder();
            Stopwatch reloj = Stopwatch.StartNew();
            byte[] buffer = new byte[8192];
            while (reloj.ElapsedMilliseconds < milisegundos)
            {
                if (cliente.Available > 0)
                    recibido.Append(Latin1.GetString(buffer, 0, cliente.GetStream().Read(buffer, 0, buffer.Length)));
                else
                    Thread.Sleep(50);
            }
            return recibido.ToString();
        }

        [Fact]
        public void ContestaElEchoDelSwitch()
        {
            using (TcpClient cliente = new TcpClient("127.0.0.1", 7001))
            {
                byte[] eco = Latin1.GetBytes(Ayuda.Eco + "\u0003");
                cliente.GetStream().Write(eco, 0, eco.Length);

                Assert.Equal("ISO00600005408108220000002000000040000000000000003051000001234560" + "0301\u0003", Recibir(cliente, 2000));
            }
        }

        [Fact]
        public void MandaLosPendientesSoloConElSwitchConectado()
        {
            Ayuda.Recepcion("RASTREOIN01");
            Ayuda.Envio("RASTREOOUT1");
            // No client is connected yet, so after six seconds no reception row may have a send
            // time.
            Thread.Sleep(6000);
            Assert.Equal(0L, Convert.ToInt64(Ayuda.Valor("select count(*) from tra_recepcion where fh_envio is not null")));

            using (TcpClient cliente = new TcpClient("127.0.0.1", 7001))
            {
                string recibido = Recibir(cliente, 7000);

                // The 0220 for the outgoing transfer must arrive before the 0200 for the incoming
                // one; the tracking key at offset 349 identifies each message.
                int envio = recibido.IndexOf("ISO0260000500220");
                int recepcion = recibido.IndexOf("ISO0260000500200");
                Assert.True(envio >= 0 && recepcion > envio, recibido);
                Assert.Equal("RASTREOOUT1".PadRight(40), Ayuda.CampoToken(recibido.Substring(envio), 349, 40));
                Assert.Equal("RASTREOIN01".PadRight(40), Ayuda.CampoToken(recibido.Substring(recepcion), 349, 40));
            }
        }

        [Fact]
        public void NoMandaNadaSinPendientes()
        {
            using (TcpClient cliente = new TcpClient("127.0.0.1", 7001))
            {
                Assert.Equal("", Recibir(cliente, 6000));
            }
        }
    }

    /// <summary>
    /// El arranque como lo hace el README: un segundo arranque solo muestra el aviso.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void UnSegundoArranqueNoAbreOtraVentana()
        {
            // Climbs five directories from the test output folder to reach iniciar.sh.
            string iniciar = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../iniciar.sh"));
            using (Process primero = Process.Start(new ProcessStartInfo("bash", iniciar) { UseShellExecute = false }))
            {
                try
                {
                    Stopwatch reloj = Stopwatch.StartNew();
                    bool escucha = false;
                    // Polls the port every 200 ms for up to 30 seconds, so the second start
                    // happens only after the first instance is listening.
                    while (!escucha && reloj.ElapsedMilliseconds < 30000)
                    {
                        try
                        {
                            new TcpClient("127.0.0.1", 7001).Close();
                            escucha = true;
                        }
                        catch (SocketException)
                        {
                            Thread.Sleep(200);
                        }
                    }
                    Assert.True(escucha);

                    using (Process segundo = Process.Start(new ProcessStartInfo("bash", iniciar) { UseShellExecute = false, RedirectStandardError = true }))
                    {
                        // The second start must still be running after 8 seconds; it is then
                        // killed, and its standard error becomes the failure message.
                        bool termino = segundo.WaitForExit(8000);
                        if (!termino)
                            segundo.Kill();
                        Assert.False(termino, segundo.StandardError.ReadToEnd());
                    }
                    Assert.False(primero.HasExited);
                }
                finally
                {
                    // Runs even when an assertion fails, so the first instance does not keep port
                    // 7001 busy for later tests.
                    primero.Kill();
                    primero.WaitForExit(5000);
                }
            }
        }
    }
}
