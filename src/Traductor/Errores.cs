/*
 * Windows Forms window that lets the user pick a date on a month calendar and, on the button
 * click, loads that day's log file into a read-only text box. The click handler clears the box,
 * builds the file name from the selected date, then reads the file line by line when it exists.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Traductor
{
    /// <summary>
    /// Shows the error log chosen by date from the calendar.
    /// </summary>
    public class Errores : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.MonthCalendar calendario;
        private System.Windows.Forms.RichTextBox txtMensaje;
        private System.Windows.Forms.PictureBox pictureBox2;

        /// <summary>
        /// The designer must run before the calendar is touched, since calendario is created there.
        /// </summary>
        public Errores() {
            InitializeComponent();
            calendario.Show();
        }
        private void button1_Click(object sender, EventArgs e) {
            // Cleared first so a missing file leaves no text from an earlier query.
            txtMensaje.Text = string.Empty;
            // SelectionEnd is used, so with a range selected only the last day's log is read.
            DateTime fecha = calendario.SelectionEnd;            
            // Month and day are not zero-padded here, so 5 March gives "err2024-3-5.xml"; the file
            // must be named that way to be found.
            string archivo = "err" + fecha.Year + "-" + fecha.Month + "-" + fecha.Day + ".xml";
            // The name carries no directory, so it resolves against the current working directory.
            if (File.Exists(archivo)) {
                // Lines are concatenated with no newline between them. A read exception leaves the
                // reader unclosed.
                TextReader file = File.OpenText(archivo);
                string Linea = file.ReadLine();
                while (Linea != null) {
                    txtMensaje.Text += Linea;
                    Linea = file.ReadLine();
                }
                file.Close();
            }
        }
        private void Errores_Resize(object sender, EventArgs e) {
            // Minimizing hides the window entirely, so it leaves the taskbar.
            if (FormWindowState.Minimized == this.WindowState) this.Hide();
        }
        #region Visual Studio generated code
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Errores));
            this.button1 = new System.Windows.Forms.Button();
            this.calendario = new System.Windows.Forms.MonthCalendar();
            this.txtMensaje = new System.Windows.Forms.RichTextBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(476, 135);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(128, 35);
            this.button1.TabIndex = 33;
            this.button1.Text = "Consultar Log";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // calendario
            // 
            this.calendario.Location = new System.Drawing.Point(21, 11);
            this.calendario.Name = "calendario";
            this.calendario.TabIndex = 32;
            // 
            // txtMensaje
            // 
            this.txtMensaje.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtMensaje.Location = new System.Drawing.Point(20, 186);
            this.txtMensaje.Name = "txtMensaje";
            this.txtMensaje.ReadOnly = true;
            this.txtMensaje.Size = new System.Drawing.Size(584, 175);
            this.txtMensaje.TabIndex = 30;
            this.txtMensaje.Text = "";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(100, 50);
            this.pictureBox2.TabIndex = 34;
            this.pictureBox2.TabStop = false;
            // 
            // Errores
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
            this.Name = "Errores";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log de Eventos";
            this.Resize += new System.EventHandler(this.Errores_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
