/*
 * Takes raw ISO 8583 text from the switch, cuts it down to its framing and routes it by length.
 * Long messages are dispatched on the type code that ISO8583.ValidaLogon returns. Short ones get
 * an echo reply through ValidaEcho. The parsed message and its token stay in the instance fields
 * entidad and entidadTok, so VerificaEnPrivemex works on whatever the last LeerDatos call left
 * there. Every log write first runs LimpiarLog, which deletes earlier daily files before today's
 * file is appended to. Each public method catches its own exceptions, writes them to the err file
 * and returns an empty or default result.
 */
using System;


using System.IO;



namespace Traductor
{
    /// <summary>
    /// Entry point for switch traffic: it parses incoming ISO 8583 text, stores it through
    /// Privemex, builds the replies and writes the daily app and err logs.
    /// </summary>
    public class LeerMensaje
    {
        /// <summary>
        /// Parsed message entity kept between calls; each transaction passes it into getIsoCit8583
        /// and keeps the entity that call returns.
        /// </summary>
        private entMensaje entidad;
        /// <summary>
        /// Token entity kept between calls; getToken receives it and its result replaces it, and
        /// VerificaEnPrivemex starts from whatever it holds.
        /// </summary>
        private EntToken entidadTok;
        public string inicio;
        public string fin;
        /// <summary>
        /// Both entities are created here, so LeerDatos and VerificaEnPrivemex find non-null fields
        /// unless a setter assigns null.
        /// </summary>
        public LeerMensaje()
        {
            Entidad = new entMensaje();
            EntidadTok = new EntToken();
        }
        public entMensaje Entidad
        {
            get { return entidad; }
            set { entidad = value; }
        }
        public EntToken EntidadTok
        {
            get { return entidadTok; }
            set { entidadTok = value; }
        }

        /// <summary>
        /// Lee mensajes de diferentes tamaños: mas de 150 caracteres son transacciones,
        /// los mas cortos son logon o echo.
        /// Valida inicio y fin para asegurarnos que el mensaje va completo
        /// </summary>
        public string LeerDatos(string mensaje, string calc)
        {
            // Stays empty and is returned only from the catch block.
            string respuesta = string.Empty;
            string msgout = "";
            try
            {
                ISO8583 iso8583 = new ISO8583();
                // Drops everything before the first 'I'; on failure, such as blank input, it
                // returns "", which has length 0 and falls through to the final else, giving "".
                mensaje = ValidarMensaje2(mensaje);

                // Line breaks are removed before the length test, so a 151-character body followed
                // by a newline still counts as 151.
                mensaje = mensaje.Replace(Environment.NewLine, string.Empty);

                // Length thresholds: more than 150 characters is a transaction, 11 to 150 is
                // network traffic, and 10 or fewer is ignored.
                if (mensaje.Length > 150)
                {
                    this.LogAplicacion("recibido:" + mensaje);
                    // Here ValidaLogon yields the message type code that the chain of comparisons
                    // below switches on.
                    msgout = iso8583.ValidaLogon(mensaje);

                    // The code returned by ValidaLogon selects the branch; only 0200 gets a reply,
                    // every other code an empty one, but the exchange is still logged as sent.
                    if (msgout.Equals("0230"))
                    {
                        entidad = iso8583.getIsoCit8583(mensaje, entidad);
                        entidadTok = iso8583.getToken(entidad.Token, entidadTok);
                        Privemex privemex = new Privemex();                        
                        privemex.GuardarFechasDevolucion(entidadTok);        
                        msgout = "";
                    }
                    else
                        if (msgout.Equals("0210"))
                        {
                            entidad = iso8583.getIsoCit8583(mensaje, entidad);
                            entidadTok = iso8583.getToken(entidad.Token, entidadTok);
                            Privemex privemex = new Privemex();
                            // A response code other than "0000" first gets a refund folio and a
                            // refund record; the SPEI-IN record is saved in both cases.
                            if (!entidadTok.CodResp.Equals("0000"))
                            {
                                entidadTok = privemex.GeneraFolioDevolucion(entidadTok);
                                privemex.GuardarPrivemexDevolucion(entidadTok);
                            }
                            privemex.GuardarSPEI_IN(entidadTok);
                            // For 0230, 0210 and 0220 the reply is cleared, so nothing is sent back
                            // to the switch after the data is stored.
                            msgout = "";   
                        }
                        else
                            if (msgout.Equals("0220"))
                            {
                                entidad = iso8583.getIsoCit8583(mensaje, entidad);
                                entidadTok = iso8583.getToken(entidad.Token, entidadTok);
                                msgout = "";
                            }
                            else
                                if (msgout.Equals("0200"))
                                {
                                    entidad = iso8583.getIsoCit8583(mensaje, entidad);
                                    // The capture date is copied from the parsed transmission
                                    // date-time before getToken fills the token from the entity's
                                    // Token field.
                                    entidadTok.FechaCaptura = entidad.TransDateTime;     
                                    Privemex privemex = new Privemex();
                                    entidadTok = iso8583.getToken(entidad.Token, entidadTok);    
                                    SPEIOut speiout = new SPEIOut();        
                                    Holiday h = new Holiday();
                                    bool festivo, diadeOperacion;
                                    bool horadeoperacion = true;
                                    festivo = h.ValidaDiaFestivo();
                                    diadeOperacion = h.ValidaDia();
                                    horadeoperacion = h.ValidaHora();
                                    // All three Holiday checks must return true; if any is false,
                                    // for example ValidaHora, the rejection 0210 is built and no
                                    // folio is generated or stored.
                                    if (festivo && diadeOperacion != false && horadeoperacion)
                                    {
                                        // The folio has to be generated before GuardarPrivemex
                                        // stores the token and before IDOrdenPago is copied from
                                        // IDSolicitud, because the outgoing 0210 carries that
                                        // order id.
                                        entidadTok = privemex.GeneraFolio(entidadTok, mensaje, entidad.Tipo);    
                                        privemex.GuardarPrivemex(entidadTok);        
                                        entidad.IDOrdenPago = entidadTok.IDSolicitud;              
                                        msgout = speiout.Genera0210(mensaje, entidad, entidadTok);
                                    }
                                    else
                                    {//Fuera de Horario
                                        // The rejection is built from the same parsed entity and
                                        // token, so it reflects the incoming data without any
                                        // stored order.
                                        msgout = speiout.Genera0210Rechazo(mensaje, entidad, entidadTok);
                                    }  
                                }
                                else
                                {
                                    msgout = "";
                                }

                    this.LogAplicacion("enviado:" + msgout);
                }
                else if (mensaje.Length > 10)
                {
                    // Short messages get a second clean-up: " C" pairs are removed and trailing
                    // characters are dropped until the text ends in '1'.
                    mensaje = ValidarMensaje(mensaje);
                    msgout = iso8583.ValidaLogon(mensaje);

                    if (msgout.Equals("0800"))
                    {
                        // Only the 0800 code gets a reply, built by ValidaEcho from the cleaned
                        // message. These short exchanges are not written to the app log.
                        msgout = iso8583.ValidaEcho(mensaje);
                    }
                    else
                    {
                        msgout = "";
                    }
                }
                else
                {
                    msgout = "";
                }

                return msgout;
            }
            catch (Exception e)
            {
                // Error files use unpadded month and day: month 3, day 7 gives "-3-7", the same
                // pattern LimpiarLog builds when deleting err files.
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("Mensaje:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                // Nothing goes back to the switch for a message that failed, not even its type.
                return respuesta;
            }
        }

        /// <summary>
        /// Builds year, month, day with two-digit month and day; month 3 and day 7 give the year
        /// followed by "0307".
        /// </summary>
        private string CalcularFecha()
        {
            string dia, mes;
            mes = System.DateTime.Now.Month.ToString();
            if (mes.Length == 1)
                mes = "0" + mes;

            dia = System.DateTime.Now.Day.ToString();
            if (dia.Length == 1)
                dia = "0" + dia;

            string fecha = System.DateTime.Now.Year.ToString() + mes + dia;
            return fecha;
        }

        /// <summary>
        /// The hour comes from calcularHora in 12-hour form, and minute and second are padded to
        /// two digits. The AM/PM suffix depends on whether the current culture's long time string
        /// contains "P" after upper-casing.
        /// </summary>
        private string CalcularTiempo()
        {
            string hora, minuto, segundo;
            hora = calcularHora();

            minuto = System.DateTime.Now.Minute.ToString();
            if (minuto.Length == 1)
                minuto = "0" + minuto;

            segundo = System.DateTime.Now.Second.ToString();
            if (segundo.Length == 1)
                segundo = "0" + segundo;

            string tiempo = System.DateTime.Now.ToLongTimeString();
            tiempo = tiempo.ToUpper();
            if (tiempo.IndexOf("P") != -1)
                tiempo = hora + ":" + minuto + ":" + segundo + " PM";
            else
                tiempo = hora + ":" + minuto + ":" + segundo + " AM";

            return tiempo;
        }
        /// <summary>
        /// Same hour and padding as CalcularTiempo, but only the hour and minute go into the
        /// result, for example "03:05".
        /// </summary>
        private string CalcularTiempoSMS()
        {
            string hora, minuto, segundo;
            hora = calcularHora();

            minuto = System.DateTime.Now.Minute.ToString();
            if (minuto.Length == 1)
                minuto = "0" + minuto;
           
            segundo = System.DateTime.Now.Second.ToString();
            if (segundo.Length == 1)
                segundo = "0" + segundo;

            string tiempo = hora + ":" + minuto;           
                
            return tiempo;
        }


        /// <summary>
        /// Converts the current hour to a two-digit 12-hour value. Hour 7 becomes "07". Hour 15
        /// maps to horaspan 2 and then "03". Hours 10, 11 and 12 match no case (horaspan -1) and
        /// stay as they are. Midnight gives "00".
        /// </summary>
        public string calcularHora()
        {
         string hora;
         int horaspan;
         hora = System.DateTime.Now.Hour.ToString();
         if (hora.Length == 1)
                    hora = "0" + hora;
         else
         {
             switch (hora)
             {
                 case "13": horaspan = 0;break;
                 case "14": horaspan = 1; break;
                 case "15": horaspan = 2; break;
                 case "16": horaspan = 3; break;
                 case "17": horaspan = 4; break;
                 case "18": horaspan = 5; break;
                 case "19": horaspan = 6; break;
                 case "20": horaspan = 7; break;
                 case "21": horaspan = 8; break;
                 case "22": horaspan = 9; break;
                 case "23": horaspan = 10; break;
                 default: horaspan = -1; break;
             }
             switch (horaspan)
             {
                 case 0: hora = "01"; break;
                 case 1: hora = "02"; break;
                 case 2: hora = "03"; break;
                 case 3: hora = "04"; break;
                 case 4: hora = "05"; break;
                 case 5: hora = "06"; break;
                 case 6: hora = "07"; break;
                 case 7: hora = "08"; break;
                 case 8: hora = "09"; break;
                 case 9: hora = "10"; break;
                 case 10: hora = "11"; break;
             }
         }
            return hora;
        }

        /// <summary>
        /// Genera archivo de log del sistema
        /// </summary>
        public void LogAplicacion(string datos)
        {
            // Old files are cleared before every write, so app logging also prunes the folder.
            this.LimpiarLog();
            // The month and day are padded with "00", matching the padded app names that
            // LimpiarLog deletes. Each entry is the time of day, then the data, then a separator
            // line.
            string filename = "app" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString("00") + "-" + System.DateTime.Now.Day.ToString("00") + ".xml";
            StreamWriter Log;
            Log = File.AppendText(filename);
            Log.WriteLine(System.DateTime.Now.TimeOfDay + ":   ");
            Log.WriteLine(datos);
            Log.WriteLine("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            Log.Close();
        }
        /// <summary>
        /// Deletes the app and err files for days 1 to (yesterday's day − 1) of yesterday's month.
        /// If today is the 10th, days 1 to 8 are removed and yesterday's and today's files are
        /// kept. On the 1st, yesterday falls in the previous month, so that month is cleared except
        /// its last day.
        /// </summary>
        private void LimpiarLog()
        {
            DateTime inicio = System.DateTime.Now.AddDays(-1);
            string filename = "";

            for (int i = 1; i < inicio.Day; i++)
            {
                if (inicio.Month.ToString().Length == 1)
                {
                    if (i.ToString().Length == 1)
                    {
                        filename = "app" + inicio.Year.ToString() + "-0" + inicio.Month.ToString() + "-0" + i + ".xml";
                    }
                    else
                    {
                        filename = "app" + inicio.Year.ToString() + "-0" + inicio.Month.ToString() + "-" + i + ".xml";
                    }
                }
                else
                {
                    if (i.ToString().Length == 1)
                    {
                        filename = "app" + inicio.Year.ToString() + "-" + inicio.Month.ToString() + "-0" + i + ".xml";
                    }
                    else
                    {
                        filename = "app" + inicio.Year.ToString() + "-" + inicio.Month.ToString() + "-" + i + ".xml";
                    }
                }
                // File.Delete does not throw for a missing file, so the loop can run over days
                // that never had a log.
                File.Delete(filename);

                // Err names are built unpadded, matching the names the catch blocks write.
                filename = "err" + inicio.Year.ToString() + "-" + inicio.Month.ToString() + "-" + i + ".xml";
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Network-message clean-up: it removes every " C", trims, then cuts characters from the
        /// front until the text starts with 'I' and from the back until it ends with '1'.
        /// </summary>
        private string ValidarMensaje(string mensaje)
        {
            int count = 0;
            mensaje = mensaje.Replace(" C", "");
            mensaje = mensaje.Trim();
            // The loop exits only when the first character is 'I'; if the text runs out, Substring
            // throws ArgumentOutOfRangeException, which LeerDatos catches.
            while (count == 0)
            {
                if (mensaje.Substring(0, 1).Equals("I"))
                {
                    count = 1;
                }
                else
                {
                    mensaje = mensaje.Substring(1);
                }
            }
            count = 0;
            // Same approach at the tail: characters are removed one at a time until the last one
            // is '1'.
            while (count == 0)
            {
                if (mensaje.Substring(mensaje.Length - 1).Equals("1"))
                {
                    count = 1;
                }
                else
                {
                    mensaje = mensaje.Substring(0, mensaje.Length - 1);
                }
            }

            return mensaje;
        }
        /// <summary>
        /// Trims only the front up to the first 'I', without removing " C" or cutting the tail, so
        /// long transactions keep their trailing fields.
        /// </summary>
        private string ValidarMensaje2(string mensaje)
        {
            int count = 0;
            try
            {
                mensaje = mensaje.Trim();
                while (count == 0)
                {
                    if (mensaje.Substring(0, 1).Equals("I"))
                    {
                        count = 1;
                    }
                    else
                    {
                        mensaje = mensaje.Substring(1);
                    }
                }
             }
             catch (Exception e)
             {
                 // For example, input with no 'I' shrinks to empty and Substring throws; the
                 // remaining text is logged and "" is returned.
                 this.LimpiarLog();
                 string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                 StreamWriter Log;
                 Log = File.AppendText(filename);
                 Log.WriteLine("ValidarMensaje2:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + ":'" + mensaje + "' error:" + e.ToString());
                 Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                 Log.Close();
                 return "";
             }
            return mensaje;
        }

        /// <summary>
        /// Verifica si la CEP es de nuestro banco mediante privemex 
        /// </summary>
        public EntToken VerificaEnPrivemex(string mensaje)
        {
            // Works on this.entidadTok, whatever the last LeerDatos call or the constructor left
            // there, and stores Privemex's result back into that field.
            Privemex privemex = new Privemex();
            
            try
            {
                this.entidadTok = privemex.VerificaSPEIIN(entidadTok);
                // A TrackingKey of "0" means there is nothing to report, so only other values are
                // logged; the catch sets "0" too, so callers see the same no-result value on
                // error.
                if (entidadTok.TrackingKey != "0")
                {
                    this.LogAplicacion("SPEI-IN clave rastreo verifica en privemex:" + entidadTok.TrackingKey);
                }
            }
            catch (Exception e)
            {
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("Mensaje:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                this.entidadTok.TrackingKey = "0";
                return this.entidadTok;
            }
            return this.entidadTok;
        }

        /// <summary>
        /// Verifica si hay una orden de pago pagada en privemex
        /// </summary>
        /// <returns>Entidad Token</returns>
        public EntToken VerificaSPEIOUT()
        {
            // Starts from a new token and leaves the instance fields untouched; on an exception it
            // returns that token unfilled by Privemex.
            Privemex privemex = new Privemex();
            EntToken token = new EntToken();
            try
            {
                token = privemex.VerificaSPEIOUT(token);
                if (token.TrackingKey != "0")
                {
                    LogAplicacion("TrackingKey verifica SPEI-OUT:" + token.TrackingKey);
                }
            }
            catch (Exception e)
            {
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("VerificaSPEIOUT:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                return token;
            }
            return token;
        }
        /// <summary>
        /// The parameter hides the field of the same name; SPEIIn builds the outgoing 0200 from the
        /// token given. The message is logged as sent only on success, and on error "" is returned.
        /// </summary>
        public string Genera0200(EntToken entidadTok)
        {
            string mensaje = string.Empty;

            SPEIIn speiIn = new SPEIIn();
            try
            {
                mensaje = speiIn.Genera0200(entidadTok);
            }
            catch (Exception e)
            {
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("Mensaje:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                return mensaje;
            }
            this.LogAplicacion("Enviado:" + mensaje);
            return mensaje;
        }
        /// <summary>
        /// Genera ISO 0220 de respuesta cuando un SPEI IN fue traspasado a nuestra cuenta
        /// </summary>
        public string Genera0220(EntToken entidadTok)
        {            
            // Same pattern as Genera0200, but the 0220 is built by SPEIOut from the token passed
            // in, not from the instance field.
            string mensaje = string.Empty;

            SPEIOut speiOut = new SPEIOut();
            try
            {         
                mensaje = speiOut.Genera0220(entidadTok);
            }
            catch (Exception e)
            {
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("Mensaje:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                return mensaje;
            }
            this.LogAplicacion("Enviado:" + mensaje);
            return mensaje;
        }

        /// <summary>
        /// Builds the network 0800 through ISO8583; unlike the 0200 and 0220 generators it is not
        /// written to the app log, and it returns "" on error.
        /// </summary>
        public string Genera0800()
        {
            ISO8583 iso = new ISO8583();
            string mensaje = "";
            try
            {
                mensaje = iso.Genera0800();
            }
            catch (Exception e)
            {
                this.LimpiarLog();
                string filename = "err" + System.DateTime.Now.Year.ToString() + "-" + System.DateTime.Now.Month.ToString() + "-" + System.DateTime.Now.Day.ToString() + ".xml";
                StreamWriter Log;
                Log = File.AppendText(filename);
                Log.WriteLine("Mensaje:" + System.DateTime.Now.Date.ToShortDateString() + " " + System.DateTime.Now.TimeOfDay.ToString() + " " + e.ToString());
                Log.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                Log.Close();
                return mensaje;
            }
            return mensaje;
        }

    }
}
