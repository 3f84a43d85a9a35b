/*
 * Runs a window that hosts a TCP server for one switch connection at a time. The constructor
 * starts the listener and a background thread that accepts a client, reads blocks from it and
 * passes each decoded block to LeerMensaje.LeerDatos, writing any non-empty reply back. Two UI
 * timers share that LeerMensaje under the same lock to check Privemex every 5 seconds and send an
 * echo every 60 seconds, and both do nothing while no switch is connected. The cliente field is
 * the state shared across threads: the accept thread sets and clears it, while Enviar and the
 * timers read it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Traductor
{
    /// <summary>
    /// Ventana principal: escucha al switch en el puerto de App.config, pasa cada bloque leido a
    /// LeerMensaje y le devuelve la respuesta; mientras el switch esta conectado revisa Privemex y
    /// manda el echo.
    /// </summary>
    public class SocketServer : Form
    {
        // Declaración de Controles
        #region Visual Studio
        private System.ComponentModel.IContainer components;
        private Label lblEstado;
        private Button btnTransacciones;
        private Button btnEventos;
        /// <summary>
        /// Ticks on the UI thread every 5000 ms, as set in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Timer tmrVerifica;
        private System.Windows.Forms.Timer tmrEcho;
        #endregion
        // Un byte por caracter: los campos del mensaje son de ancho fijo.
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        // LeerMensaje no es seguro entre hilos: el socket y los timers lo usan bajo este candado.
        private readonly LeerMensaje leer = new LeerMensaje();
        private readonly TcpListener servidor;
        /// <summary>
        /// Non-null only while Escuchar is serving a switch. It is volatile because Enviar and the
        /// timers read it from other threads.
        /// </summary>
        private volatile TcpClient cliente;
        private readonly int puerto;

        public SocketServer()
        {
            InitializeComponent();
            // A missing or non-numeric Puerto setting throws here, so the form is never built.
            puerto = int.Parse(System.Configuration.ConfigurationSettings.AppSettings["Puerto"]);
            servidor = new TcpListener(IPAddress.Any, puerto);
            // If the port is already taken this throws, and again the form is never built.
            servidor.Start();
            lblEstado.Text = "Escuchando en el puerto " + puerto;
            // As a background thread it does not keep the process alive once the window closes.
            Thread hilo = new Thread(Escuchar);
            hilo.IsBackground = true;
            hilo.Start();
        }

        /// <summary>
        /// Acepta al switch, uno a la vez; al caerse la conexion espera la siguiente.
        /// </summary>
        private void Escuchar()
        {
            // While Atender runs, further connections wait in the listener's backlog until the
            // current one ends.
            while (true)
            {
                TcpClient nuevo;
                try
                {
                    nuevo = servidor.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    // A blocked accept throws SocketException when the listener is stopped, which
                    // ends this thread.
                    return;
                }
                // The field is set before Atender, so the timers can reach the switch as soon as
                // it connects.
                cliente = nuevo;
                Estado("Switch conectado en el puerto " + puerto);
                Atender(nuevo);
                // The field is cleared before Close, so timer ticks after this point skip sending.
                cliente = null;
                nuevo.Close();
                Estado("Escuchando en el puerto " + puerto);
            }
        }

        private void Atender(TcpClient conexion)
        {
            // Each block from one Read is passed on as it stands. Nothing here joins or splits
            // blocks at message boundaries.
            byte[] buffer = new byte[8192];
            try
            {
                NetworkStream stream = conexion.GetStream();
                int leidos;
                // Read returns 0 once the switch closes its side, which ends the loop.
                while ((leidos = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Latin1 gives one char per byte, so 300 bytes read become a 300-character
                    // string.
                    string mensaje = Latin1.GetString(buffer, 0, leidos);
                    lock (leer)
                    {
                        // Every Enviar call runs inside this lock, so writes to the stream never
                        // overlap.
                        Enviar(leer.LeerDatos(mensaje, string.Empty));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Manda el texto al switch conectado; un texto vacio no se manda.
        /// </summary>
        private void Enviar(string texto)
        {
            // The volatile field is copied once, so the null check and the write use the same
            // client even if Escuchar clears the field meanwhile.
            TcpClient conexion = cliente;
            if (conexion == null || string.IsNullOrEmpty(texto))
                return;
            byte[] datos = Latin1.GetBytes(texto);
            try
            {
                // A failed write is printed to the console and not rethrown, so the caller carries
                // on.
                conexion.GetStream().Write(datos, 0, datos.Length);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Error al enviar al switch: " + e);
            }
        }

        private void Estado(string texto)
        {
            // BeginInvoke needs a window handle, so updates made before the handle exists are
            // dropped. It moves the change onto the UI thread.
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)delegate { lblEstado.Text = texto; });
        }

        private void tmrVerifica_Tick(object sender, EventArgs e)
        {
            if (cliente == null)
                return;
            lock (leer)
            {
                // A TrackingKey of "0" means there is nothing to send. Any other key turns that
                // token into a 0220.
                EntToken token = leer.VerificaSPEIOUT();
                if (token.TrackingKey != "0")
                    Enviar(leer.Genera0220(token));
                // This check runs after the 0220 check, so one tick can send a 0220 and then a
                // 0200.
                token = leer.VerificaEnPrivemex(string.Empty);
                if (token.TrackingKey != "0")
                    Enviar(leer.Genera0200(token));
            }
        }

        private void tmrEcho_Tick(object sender, EventArgs e)
        {
            if (cliente == null)
                return;
            lock (leer)
            {
                // The switch's 0810 answer arrives through Atender.
                Enviar(leer.Genera0800());
            }
        }

        private void btnTransacciones_Click(object sender, EventArgs e)
        {
            // Each click opens a new window, and earlier ones stay open.
            new Aplicacion().Show();
        }

        private void btnEventos_Click(object sender, EventArgs e)
        {
            new Errores().Show();
        }

        /// <summary>
        /// Stopping the listener ends a blocked accept. Closing the client makes the blocked read
        /// throw, and Atender swallows that.
        /// </summary>
        private void SocketServer_FormClosed(object sender, FormClosedEventArgs e)
        {
            servidor.Stop();
            TcpClient conexion = cliente;
            if (conexion != null)
                conexion.Close();
        }

        #region Visual Studio generado
        /// <summary>
        /// Both timers start enabled here, so they tick from the moment the form exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblEstado = new System.Windows.Forms.Label();
            this.btnTransacciones = new System.Windows.Forms.Button();
            this.btnEventos = new System.Windows.Forms.Button();
            this.tmrVerifica = new System.Windows.Forms.Timer(this.components);
            this.tmrEcho = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblEstado
            // 
            this.lblEstado.Location = new System.Drawing.Point(20, 20);
            this.lblEstado.Name = "lblEstado";
            this.lblEstado.Size = new System.Drawing.Size(360, 20);
            this.lblEstado.TabIndex = 0;
            // 
            // btnTransacciones
            // 
            this.btnTransacciones.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnTransacciones.Location = new System.Drawing.Point(20, 60);
            this.btnTransacciones.Name = "btnTransacciones";
            this.btnTransacciones.Size = new System.Drawing.Size(170, 30);
            this.btnTransacciones.TabIndex = 1;
            this.btnTransacciones.Text = "Log de Transacciones";
            this.btnTransacciones.UseVisualStyleBackColor = true;
            this.btnTransacciones.Click += new System.EventHandler(this.btnTransacciones_Click);
            // 
            // btnEventos
            // 
            this.btnEventos.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnEventos.Location = new System.Drawing.Point(210, 60);
            this.btnEventos.Name = "btnEventos";
            this.btnEventos.Size = new System.Drawing.Size(170, 30);
            this.btnEventos.TabIndex = 2;
            this.btnEventos.Text = "Log de Eventos";
            this.btnEventos.UseVisualStyleBackColor = true;
            this.btnEventos.Click += new System.EventHandler(this.btnEventos_Click);
            // 
            // tmrVerifica
            // 
            this.tmrVerifica.Enabled = true;
            this.tmrVerifica.Interval = 5000;
            this.tmrVerifica.Tick += new System.EventHandler(this.tmrVerifica_Tick);
            // 
            // tmrEcho
            // 
            this.tmrEcho.Enabled = true;
            this.tmrEcho.Interval = 60000;
            this.tmrEcho.Tick += new System.EventHandler(this.tmrEcho_Tick);
            // 
            // SocketServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(400, 110);
            this.Controls.Add(this.btnEventos);
            this.Controls.Add(this.btnTransacciones);
            this.Controls.Add(this.lblEstado);
            this.Name = "SocketServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Traductor";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SocketServer_FormClosed);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
