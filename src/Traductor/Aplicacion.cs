/*
 * Shows a calendar and a read-only text box. When the button is pressed, the last selected day
 * becomes a file name: "app", then the year, a dash, the two-digit month, a dash, the two-digit
 * day, and ".xml". That name is looked up relative to the current working directory, and the
 * file's text is copied into the box. Minimizing the window hides it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace Traductor
{
    public class Aplicacion: Form
    {
        // Declaración de Controles
        #region Visual Studio
        private PictureBox pictureBox2;
        private RichTextBox txtMensaje;
        private MonthCalendar calendario;
        private Button button1;
        #endregion
        public Aplicacion()
        {
            InitializeComponent();
            calendario.Show();
        }
        private void button1_Click(object sender, EventArgs e)
        {
            txtMensaje.Text = string.Empty;
            // SelectionEnd is the last day of the selected range, so when a range is selected only
            // its final day is looked up.
            DateTime fecha = calendario.SelectionEnd;
            string archivo = "";
            // The four branches only zero-pad month and day to two digits; month 3 with day 14
            // gives "-03-14".
            if (fecha.Month.ToString().Length == 1)
                if (fecha.Day.ToString().Length == 1)
                    archivo = "app" + fecha.Year + "-0" + fecha.Month + "-0" + fecha.Day + ".xml";
                else
                    archivo = "app" + fecha.Year + "-0" + fecha.Month + "-" + fecha.Day + ".xml";
            else
                if (fecha.Day.ToString().Length == 1)
                    archivo = "app" + fecha.Year + "-" + fecha.Month + "-0" + fecha.Day + ".xml";
                else
                    archivo = "app" + fecha.Year + "-" + fecha.Month + "-" + fecha.Day + ".xml";

            if (File.Exists(archivo))
            {
                TextReader file = File.OpenText(archivo);
                string Linea = file.ReadLine();
                while (Linea != null)
                {
                    // Lines are joined without line breaks, so the box shows the whole file as one
                    // run of text.
                    txtMensaje.Text += Linea;
                    Linea = file.ReadLine();
                }
                file.Close();
            }            
        }
        #region Visual Studio generado
        private void Aplicacion_Resize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == this.WindowState)
                this.Hide();            
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Aplicacion));
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.txtMensaje = new System.Windows.Forms.RichTextBox();
            this.calendario = new System.Windows.Forms.MonthCalendar();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(100, 50);
            this.pictureBox2.TabIndex = 29;
            this.pictureBox2.TabStop = false;
            // 
            // txtMensaje
            // 
            this.txtMensaje.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtMensaje.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMensaje.ForeColor = System.Drawing.SystemColors.InfoText;
            this.txtMensaje.Location = new System.Drawing.Point(24, 185);
            this.txtMensaje.Name = "txtMensaje";
            this.txtMensaje.ReadOnly = true;
            this.txtMensaje.Size = new System.Drawing.Size(594, 179);
            this.txtMensaje.TabIndex = 25;
            this.txtMensaje.Text = "";
            // 
            // calendario
            // 
            this.calendario.Location = new System.Drawing.Point(25, 10);
            this.calendario.Name = "calendario";
            this.calendario.TabIndex = 27;
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(466, 138);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(137, 30);
            this.button1.TabIndex = 28;
            this.button1.Text = "Consultar Log";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Aplicacion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(636, 399);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.calendario);
            this.Controls.Add(this.txtMensaje);
            this.Controls.Add(this.pictureBox2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Aplicacion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log de Transacciones";
            this.Resize += new System.EventHandler(this.Aplicacion_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
