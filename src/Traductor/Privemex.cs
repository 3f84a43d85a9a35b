/*
 * Moves transfer records between an Oracle database, reached through the DBPrivemex application
 * setting, and EntToken objects handed in by the caller. Each public method opens its own
 * connection, runs its statements and closes it, so the class keeps no state between calls apart
 * from the tables and the app and err log files it appends to in the working directory. Outgoing
 * rows need a folio first: GeneraFolio or GeneraFolioDevolucion fills IDSolicitud from a sequence,
 * then GuardarPrivemex or GuardarPrivemexDevolucion inserts into tra_envio. VerificaSPEIIN and
 * VerificaSPEIOUT each fetch at most one pending row and stamp it so later polls skip it, using a
 * TrackingKey of "0" to signal that nothing is to be sent. GuardarSPEI_IN and
 * GuardarFechasDevolucion write results and dates back onto tra_recepcion by tracking key, while
 * the private helpers turn text into DBNull, cleaned strings, decimals and formatted dates for the
 * bound parameters.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Configuration;
using System.Globalization;

namespace Traductor
{
	public class Privemex
	{
		public Privemex()
		{
		}

		/// <summary>
		/// Reads the next value of the SQ01_Solicitud sequence and stores it as
		/// entidad.IDSolicitud, returning the same object. Selecting from dual yields one row, so
		/// the loop runs once; if no row came back the ID would stay an empty string, which Numero
		/// later binds as DBNull. There is no try block, so a missing DBPrivemex setting (null
		/// ToString) or a database error reaches the caller without an err log entry.
		/// </summary>
		public EntToken GeneraFolio(EntToken entidad,string msg,string tipo)
		{
			string folio="";
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			Conexion.Open();
			string Qry = "select SQ01_Solicitud.nextval from dual";

			OracleCommand Comando = new OracleCommand(Qry);
			Comando.Connection = Conexion;
			Comando.CommandType = System.Data.CommandType.Text;
			OracleDataReader Lector = Comando.ExecuteReader();
			while (Lector.Read()) 
			{
				folio = Lector.GetOracleValue(0).ToString();
			}
			entidad.IDSolicitud = folio;
			Lector.Dispose();
			Comando.Dispose();
			Conexion.Close();
			Conexion.Dispose();
			return entidad;
		}

		/// <summary>
		/// Errors are written to the daily err log and rethrown, so the caller knows that the
		/// insert did not happen.
		/// </summary>
		public void GuardarPrivemex(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			string sMonto;
			string Qry;
			OracleCommand Comando;
			// The amount arrives as digits with two implied decimals and is converted by
			// CalcularMonto before the connection opens; an amount shorter than two characters
			// makes Substring throw, which the catch below logs and rethrows.
			try
			{
				//Calcular Monto
				sMonto = CalcularMonto(entidad.Monto);
				Conexion.Open();
  		
				// The insert is positional, so the named parameters and nulls must match the
				// column order of tra_envio one for one; fecha_captura is parsed with the mask
				// MM-DD HH24:MI:SS, so FechaCaptura must carry month, day and time, and Oracle
				// supplies the current year.
				Qry = "insert into tra_envio values(:id_solicitud,to_date(:fecha_captura,'MM-DD HH24:MI:SS'),:nom_ordenante,";
				Qry = Qry + ":cuenta_ordenante";
				Qry = Qry + ",:rfc_ordenante,:nom_beneficiario,:cuenta_beneficiario,";
				Qry = Qry + ":concepto_pago,:monto,";
				Qry = Qry + "null,:referencia_numerica,";
				Qry = Qry + ":cuenta_wanda,";
				Qry = Qry + "null,";
				Qry = Qry + "null,null,null,null,null,null,null,null,null,null)";
				// Removing the CR LF NUL sequence and any line feed keeps the logged statement on
				// one line; the literal pieces above contain neither, so the text sent is
				// unchanged.
				Qry  = Qry.Replace("\r\n\0", "");
				Qry  = Qry.Replace("\n", "");
				LogAplicacion("Funcion guardar en privemex: "+Qry);
				Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				// Trim is called on the name, RFC, concept and CuentaWanda fields before
				// ValorSinSaltos, so a null in any of those throws NullReferenceException here
				// instead of being bound as DBNull; the account and date fields are passed
				// untrimmed and may be null.
				Comando.Parameters.AddWithValue("id_solicitud", Numero(entidad.IDSolicitud));
				Comando.Parameters.AddWithValue("fecha_captura", ValorSinSaltos(entidad.FechaCaptura));
				Comando.Parameters.AddWithValue("nom_ordenante", ValorSinSaltos(entidad.NomOrdenante.Trim()));
				Comando.Parameters.AddWithValue("cuenta_ordenante", ValorSinSaltos(entidad.CuentaOrdenante));
				Comando.Parameters.AddWithValue("rfc_ordenante", ValorSinSaltos(entidad.RFCOrdenante.Trim()));
				Comando.Parameters.AddWithValue("nom_beneficiario", ValorSinSaltos(entidad.NomBeneficiario.Trim()));
				Comando.Parameters.AddWithValue("cuenta_beneficiario", ValorSinSaltos(entidad.CuentaBeneficiario));
				Comando.Parameters.AddWithValue("concepto_pago", ValorSinSaltos(entidad.ConceptoPago.Trim()));
				Comando.Parameters.AddWithValue("monto", Numero(sMonto));
				Comando.Parameters.AddWithValue("referencia_numerica", Numero(entidad.ReferenciaNumerica));
				Comando.Parameters.AddWithValue("cuenta_wanda", ValorSinSaltos(entidad.CuentaWanda.Trim()));
                
				Comando.ExecuteNonQuery();
				Comando.Dispose();
				Conexion.Close();
				Conexion.Dispose();
			}
			catch (Exception e)
			{
				// Close runs before the log write, so the connection is released even if the file
				// append itself fails; the err file name does not zero-pad month or day, unlike
				// the app log.
				Conexion.Close();
				//Guardo log 
				string archivo;
				archivo="err" +System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString()+".xml";
				System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
				sw.WriteLine("Mensaje:"+System.DateTime.Now.Date.ToShortDateString()+" "+System.DateTime.Now.TimeOfDay.ToString()+" "+e.ToString());
				sw.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
				sw.Close();
				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
		}

		/// <summary>
		/// Picks one unsent, unreturned receipt in tra_recepcion whose beneficiary account has 102
		/// in characters 7 to 9, copies it into entidad and stamps its fh_envio so later calls skip
		/// it. Columns are read by ordinal from a.*, so the mapping depends on the table's column
		/// order, and a layout change shifts every field. With no matching row, TrackingKey becomes
		/// "0" and nothing is updated. There is no try block, so errors reach the caller unlogged.
		/// </summary>
		public EntToken VerificaSPEIIN(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			Conexion.Open();

			string Qry="select a.* ";
			Qry = Qry + " from tra_recepcion a";
			// SUBSTR is 1-based, so for an account "123456102..." characters 7 to 9 are 102 and
			// the row qualifies; null id_devolucion and fh_envio mean it was neither returned nor
			// already handed out.
			Qry = Qry + " where SUBSTR(a.cuenta_beneficiario,7,3)=102 and a.id_devolucion is null and a.fh_envio is null";

			OracleCommand Comando = new OracleCommand(Qry);
			Comando.Connection = Conexion;
			Comando.CommandType = System.Data.CommandType.Text;
			OracleDataReader Lector = Comando.ExecuteReader();
			// Only the first row Oracle returns is read, with no ORDER BY; any others stay pending
			// for later calls.
			if (Lector.Read()) 
			{
				entidad.FechaCaptura = Lector.GetOracleValue(0).ToString(); 
				entidad.NomOrdenante = Lector.GetOracleValue(1).ToString();
				entidad.CuentaOrdenante = Lector.GetOracleValue(2).ToString();
				entidad.RFCOrdenante = Lector.GetOracleValue(3).ToString();
				entidad.NomBeneficiario = Lector.GetOracleValue(4).ToString();
				entidad.CuentaBeneficiario = Lector.GetOracleValue(5).ToString();
				entidad.ConceptoPago = Lector.GetOracleValue(6).ToString();
				entidad.Monto = Lector.GetOracleValue(7).ToString();
				
				entidad.ReferenciaNumerica = Lector.GetOracleValue(8).ToString();
				entidad.Folio = Lector.GetOracleValue(13).ToString();
				entidad.TrackingKey = Lector.GetOracleValue(15).ToString();
			}
			else
			{
				entidad.TrackingKey = "0";
			}
			//Mandar el spei out
			if (entidad.TrackingKey != "0")
			{
				// Stamping fh_envio is what removes the row from the select above; every
				// tra_recepcion row sharing that tracking key is stamped.
				Qry = "update tra_recepcion set fh_envio=SYSDATE";
				Qry = Qry + " where cve_rastreo=:cve_rastreo";

				Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey));
				Comando.ExecuteNonQuery();
			}
			
			Lector.Dispose();
			Comando.Dispose();
			Conexion.Close();
			Conexion.Dispose();
			return entidad;		
		}

		/// <summary>
		/// Writes the response for a received transfer onto its tra_recepcion row, found by the
		/// trimmed tracking key. The SQL and the parameter list are built from the same Devolucion
		/// flag so that placeholders and bound values match: CodResp "0000" writes only the
		/// response code and description, any other code also stores the code as id_devolucion and
		/// the description as desc_devolucion, which takes the row out of VerificaSPEIIN's
		/// selection. All three date columns receive the same FechaRecepcion.
		/// </summary>
		public void GuardarSPEI_IN(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);

			int Devolucion = 0;
			try
			{
				Conexion.Open();

				string Qry = "update tra_recepcion set ";
				Qry = Qry + "referencia=:referencia, ";
				// A null CodResp throws here; like any other failure in this block it lands in the
				// catch, which logs and rethrows.
				if (entidad.CodResp.Equals("0000"))
				{
					Qry = Qry + "cod_resp=:cod_resp, ";
					Qry = Qry + "desc_proceso=:desc_proceso, ";
				}
				else
				{
					Devolucion = 1;
					Qry = Qry + "cod_resp=:cod_resp, ";
					Qry = Qry + "desc_proceso=:desc_proceso, ";
					Qry = Qry + "id_devolucion=:id_devolucion, ";
					Qry = Qry + "desc_devolucion=:desc_devolucion, ";
				}
				Qry = Qry + "fh_recepcion=TO_DATE(:fh_recepcion,'YYYY-MM-DD HH24:MI:SS'), ";
				Qry = Qry + "fh_envio_mps=TO_DATE(:fh_envio_mps,'YYYY-MM-DD HH24:MI:SS'), ";
				Qry = Qry + "fh_rec_msg_cte=TO_DATE(:fh_rec_msg_cte,'YYYY-MM-DD HH24:MI:SS') ";

				Qry = Qry + "where cve_rastreo=:cve_rastreo";

				Qry  = Qry.Replace("\r\n\0", "");
				Qry  = Qry.Replace("\n", "");
				LogAplicacion("Funcion guardar spei-in: "+Qry);
				OracleCommand Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				Comando.Parameters.AddWithValue("referencia", ValorSinSaltos(entidad.IdOrdenPago));
				Comando.Parameters.AddWithValue("cod_resp", ValorSinSaltos(entidad.CodResp));
				Comando.Parameters.AddWithValue("desc_proceso", ValorSinSaltos(entidad.DescProceso.Trim()));
				if (Devolucion == 1)
				{
					Comando.Parameters.AddWithValue("id_devolucion", ValorSinSaltos(entidad.CodResp));
					Comando.Parameters.AddWithValue("desc_devolucion", ValorSinSaltos(entidad.DescProceso));
				}
				// Formato turns the compact text into the layout the TO_DATE mask expects, e.g.
				// "12345678901234" becomes "1234-56-78 90:12:34"; a value shorter than 14
				// characters throws before ExecuteNonQuery.
				Comando.Parameters.AddWithValue("fh_recepcion", ValorSinSaltos(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("fh_envio_mps", ValorSinSaltos(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("fh_rec_msg_cte", ValorSinSaltos(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("cve_rastreo", ValorSinSaltos(entidad.TrackingKey.Trim()));

				Comando.ExecuteNonQuery();
				Comando.Dispose();
				Conexion.Close();
				Conexion.Dispose();
				// Resets to "0" both on success and on failure; a failure is also rethrown, so the
				// caller can tell the two apart.
				entidad.TrackingKey = "0";
			}
			catch (Exception e)
			{
				Conexion.Close();
				entidad.TrackingKey = "0";
				//Guardo log 
				string archivo;
				archivo="err" +System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString()+".xml";
				System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
				sw.WriteLine("Mensaje:"+System.DateTime.Now.Date.ToShortDateString()+" "+System.DateTime.Now.TimeOfDay.ToString()+" "+e.ToString());
				sw.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
				sw.Close();
				throw;
			}
		}

		/// <summary>
		/// Builds today's date as yyyy-MM-dd with zero-padded month and day, e.g. month 3 becomes
		/// "03", for the app log file name.
		/// </summary>
		private string CalcularFecha()
		{
			string year=System.DateTime.Now.Year.ToString();
			string mes=System.DateTime.Now.Month.ToString();
			if(mes.Length==1)mes="0"+mes;
			string day=System.DateTime.Now.Day.ToString();
			if(day.Length==1)day="0"+day;
			string fecha;
			fecha=year+"-"+mes+"-"+day; 
			return fecha;
		}
		/// <summary>
		/// Builds the current time as HH:mm:ss in 24-hour form, padding each part to two digits the
		/// same way.
		/// </summary>
		private string CalcularTiempo()
		{
			string hh=System.DateTime.Now.Hour.ToString();
			if(hh.Length==1)hh="0"+hh;
			string mm=System.DateTime.Now.Minute.ToString();
			if(mm.Length==1)mm="0"+mm;
			string ss=System.DateTime.Now.Second.ToString();
			if(ss.Length==1)ss="0"+ss;
			return hh+":"+mm+":"+ss;
		}
		/// <summary>
		/// Splits a compact timestamp by fixed widths (4 for the year, then 2 each for month, day,
		/// hour, minute and second) and joins them with dashes, a space and colons. Input must have
		/// at least 14 characters or Substring throws ArgumentOutOfRangeException; characters after
		/// the fourteenth are ignored, and no check is made that they are digits. A null input
		/// throws NullReferenceException.
		/// </summary>
		public string Formato(string campo)
		{
			string vYYYY;
			string vMM;
			string vDD;
			string vHH;
			string vMI;
			string vSS;
			string fDate;
			vYYYY = campo.Substring(0, 4);
			campo = campo.Substring(4);
			vMM = campo.Substring(0, 2);
			campo = campo.Substring(2);
			vDD = campo.Substring(0, 2);
			campo = campo.Substring(2);
			vHH = campo.Substring(0, 2);
			campo = campo.Substring(2);
			vMI = campo.Substring(0, 2);
			campo = campo.Substring(2);
			vSS = campo.Substring(0, 2);
			fDate = vYYYY+"-"+vMM+"-"+vDD+" "+vHH+":"+vMI+":"+vSS+"";
			return fDate;
		}

		/// <summary>
		/// Appends a time-of-day line, the given text and a separator line to the day's app log;
		/// the relative path puts the file in the process working directory, and each call opens
		/// and closes it.
		/// </summary>
		private void LogAplicacion(string datos)
		{
			string archivo;
			// Month and day are zero-padded, as the transaction log window looks them up.
			archivo="app" +CalcularFecha()+".xml";
			System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
			sw.WriteLine(System.DateTime.Now.TimeOfDay + ":" + "   ");
			sw.WriteLine(datos);
			sw.WriteLine("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
			sw.Close();
		}

		/// <summary>
		/// Maps null to DBNull.Value so the parameter binds as SQL NULL; any other string is passed
		/// unchanged.
		/// </summary>
		private static object Valor(string campo)
		{
			if (campo == null) return DBNull.Value;
			return campo;
		}

		/// <summary>
		/// Like Valor, but strips every CR LF NUL sequence and then every line feed; a lone
		/// carriage return survives, so "a\r\nb" becomes "a\rb".
		/// </summary>
		private static object ValorSinSaltos(string campo)
		{
			if (campo == null) return DBNull.Value;
			return campo.Replace("\r\n\0", "").Replace("\n", "");
		}

		/// <summary>
		/// Null or blank text becomes DBNull; otherwise the trimmed text is parsed as a decimal.
		/// NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
		/// separator, so "1,500.00" throws.
		/// </summary>
		private static object Numero(string campo)
		{
			if (campo == null || campo.Trim().Length == 0) return DBNull.Value;
			// Uses the invariant culture, so the period written by CalcularMonto is always read as
			// the decimal point whatever the machine locale. A value that does not parse throws,
			// which the saving methods log without inserting and hand on to their caller.
			return decimal.Parse(campo.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads the same sequence as GeneraFolio, so normal sends and returns draw their
		/// IDSolicitud from one numbering; it fills only IDSolicitud and, like GeneraFolio, lets
		/// errors propagate without logging.
		/// </summary>
		public EntToken GeneraFolioDevolucion(EntToken entidad)
		{
			string folio="";
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			Conexion.Open();
			string Qry = "select SQ01_Solicitud.nextval from dual";

			OracleCommand Comando = new OracleCommand(Qry);
			Comando.Connection = Conexion;
			Comando.CommandType = System.Data.CommandType.Text;
			OracleDataReader Lector = Comando.ExecuteReader();
			while (Lector.Read()) 
			{
				folio = Lector.GetOracleValue(0).ToString();
			}
			entidad.IDSolicitud = folio;
			Lector.Dispose();
			Comando.Dispose();
			Conexion.Close();
			Conexion.Dispose();
			return entidad;
		}

		/// <summary>
		/// Inserts a return row into tra_envio for a received transfer identified by
		/// entidad.TrackingKey. It first reads the original tra_recepcion row to take the amount,
		/// RFC, folio, IVA and institution from it, then binds those together with the caller's
		/// names, accounts, concept and response fields. CodResp is stored both as cod_resp and as
		/// id_devolucion. Errors are logged under this method's name and rethrown.
		/// </summary>
		public void GuardarPrivemexDevolucion(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			string Qry;
			OracleCommand Comando;
			OracleDataReader Lector;
			try
			{
				Conexion.Open();
				//Sacar el monto original
				Qry = "select a.* ";
				Qry = Qry + " from tra_recepcion a";
				Qry = Qry + " where a.cve_rastreo=:cve_rastreo";

				LogAplicacion("Funcion Select GuardarPrivemexDevolucion: "+Qry);
				Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey.Trim()));
				Lector = Comando.ExecuteReader();
				// Columns are read by ordinal from a.*, so they follow tra_recepcion's column
				// order; if no row has this key the five fields keep the values the caller set,
				// and if several do, the last one read wins.
				while (Lector.Read()) 
				{
					// The amount is taken as stored in the database, so it does not pass through
					// CalcularMonto as the amount in GuardarPrivemex does.
					entidad.Monto = Lector.GetOracleValue(7).ToString();
					entidad.RFCOrdenante = Lector.GetOracleValue(14).ToString();
					entidad.FolioPrivemex = Lector.GetOracleValue(17).ToString();
					entidad.IVA = Lector.GetOracleValue(18).ToString();
					entidad.IDInstitucion = Lector.GetOracleValue(25).ToString();
				}

				// The beneficiary and originator swap places compared with GuardarPrivemex, so the
				// return goes back to the original sender. The trailing 1 is written as a literal
				// in the last column.
				Qry = "insert into tra_envio values(:id_solicitud,SYSDATE,";
				Qry = Qry + ":nom_beneficiario,";
				Qry = Qry + ":cuenta_beneficiario";
				Qry = Qry + ",:rfc_ordenante,:nom_ordenante,:cuenta_ordenante,";
				Qry = Qry + ":concepto_pago,:monto,";
				Qry = Qry + ":iva,";
				Qry = Qry + ":referencia_numerica,";
				Qry = Qry + ":cuenta_wanda,";
				Qry = Qry + "null,";
				Qry = Qry + ":cod_resp,";
				Qry = Qry + ":desc_proceso,";
				Qry = Qry + ":cve_rastreo,";
				Qry = Qry + ":id_devolucion,";
				Qry = Qry + "null,null,null,null,:id_institucion,1)";
				Qry  = Qry.Replace("\r\n\0", "");
				Qry  = Qry.Replace("\n", "");
				LogAplicacion("Funcion guardar spei-in devolucion: "+Qry);
				Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				// Trim is applied to several fields before binding, so a null NomBeneficiario,
				// NomOrdenante, ConceptoPago, CuentaWanda, CodResp, DescProceso or TrackingKey
				// throws; the catch logs and rethrows it.
				Comando.Parameters.AddWithValue("id_solicitud", Numero(entidad.IDSolicitud));
				Comando.Parameters.AddWithValue("nom_beneficiario", ValorSinSaltos(entidad.NomBeneficiario.Trim()));
				Comando.Parameters.AddWithValue("cuenta_beneficiario", ValorSinSaltos(entidad.CuentaBeneficiario));
				Comando.Parameters.AddWithValue("rfc_ordenante", ValorSinSaltos(entidad.RFCOrdenante));
				Comando.Parameters.AddWithValue("nom_ordenante", ValorSinSaltos(entidad.NomOrdenante.Trim()));
				Comando.Parameters.AddWithValue("cuenta_ordenante", ValorSinSaltos(entidad.CuentaOrdenante));
				Comando.Parameters.AddWithValue("concepto_pago", ValorSinSaltos(entidad.ConceptoPago.Trim()));
				Comando.Parameters.AddWithValue("monto", Numero(entidad.Monto));
				Comando.Parameters.AddWithValue("iva", Numero(entidad.IVA));
				Comando.Parameters.AddWithValue("referencia_numerica", Numero(entidad.ReferenciaNumerica));
				Comando.Parameters.AddWithValue("cuenta_wanda", ValorSinSaltos(entidad.CuentaWanda.Trim()));
				Comando.Parameters.AddWithValue("cod_resp", ValorSinSaltos(entidad.CodResp.Trim()));
				Comando.Parameters.AddWithValue("desc_proceso", ValorSinSaltos(entidad.DescProceso.Trim()));
				Comando.Parameters.AddWithValue("cve_rastreo", ValorSinSaltos(entidad.TrackingKey.Trim()));
				Comando.Parameters.AddWithValue("id_devolucion", ValorSinSaltos(entidad.CodResp.Trim()));
				Comando.Parameters.AddWithValue("id_institucion", Numero(entidad.IDInstitucion));
                
				Comando.ExecuteNonQuery();
				Comando.Dispose();
				Conexion.Close();
				Conexion.Dispose();

			}
			catch (Exception e)
			{
				Conexion.Close();
				//Guardo log 
				string archivo;
				archivo="err" +System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString()+".xml";
				System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
				sw.WriteLine("GuardarPrivemexDevolucion:"+System.DateTime.Now.Date.ToShortDateString()+" "+System.DateTime.Now.TimeOfDay.ToString()+" "+e.ToString());
				sw.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
				sw.Close();
				throw;
			}
		}

		/// <summary>
		/// Picks one pending outgoing row from tra_envio (ordering account with 102 in characters 7
		/// to 9, id_status 0, tracking key set), loads it into entidad, adds any return code and
		/// reason recorded in tra_recepcion for the same key, then stamps fh_envio on the receipt
		/// and sets id_status to 1 on the send row so it is not picked again. Unlike the saving
		/// methods it swallows errors inside the try: it logs them, sets TrackingKey to "0" and
		/// returns the entity. The connection open and the first query run before the try, so their
		/// failures reach the caller.
		/// </summary>
		public EntToken VerificaSPEIOUT(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			Conexion.Open();

			string Qry="select a.* ";
			Qry = Qry + " from tra_envio a";
			Qry = Qry + " where SUBSTR(a.cuenta_ordenante,7,3)=102";
			Qry = Qry + " and a.id_status =0 and cve_rastreo is not null";

			OracleCommand Comando = new OracleCommand(Qry);
			Comando.Connection = Conexion;
			Comando.CommandType = System.Data.CommandType.Text;
			OracleDataReader Lector = Comando.ExecuteReader();
			try
			{
				// Fields are read by position from a.*, so a change to tra_envio's column order
				// shifts them.
				if (Lector.Read()) 
				{
					entidad.IDSolicitud = Lector.GetOracleValue(0).ToString(); 
					entidad.FechaCaptura = Lector.GetOracleValue(1).ToString(); 
					entidad.NomOrdenante = Lector.GetOracleValue(2).ToString();
					entidad.CuentaOrdenante = Lector.GetOracleValue(3).ToString();
					entidad.RFCOrdenante = Lector.GetOracleValue(4).ToString();
					entidad.NomBeneficiario = Lector.GetOracleValue(5).ToString();
					entidad.CuentaBeneficiario = Lector.GetOracleValue(6).ToString();
					entidad.ConceptoPago = Lector.GetOracleValue(7).ToString();
					entidad.Monto = Lector.GetOracleValue(8).ToString();
					entidad.ReferenciaNumerica = Lector.GetOracleValue(10).ToString();
					entidad.CuentaWanda = Lector.GetOracleValue(11).ToString();
					entidad.Folio = Lector.GetOracleValue(12).ToString();
					entidad.CodResp = Lector.GetOracleValue(13).ToString();
					entidad.DescProceso = Lector.GetOracleValue(14).ToString();
					entidad.TrackingKey = Lector.GetOracleValue(15).ToString();
					entidad.Adicional = Lector.GetOracleValue(18).ToString();
					entidad.FolioPrivemex = Lector.GetOracleValue(19).ToString();
					entidad.IDInstitucion = Lector.GetOracleValue(21).ToString();
					// The return fields start as a single space and are replaced only if
					// tra_recepcion has a row for the key.
					entidad.IDDevolucion = " ";
					entidad.MotivoDevolucion = " ";
				}
				// These defaults apply when no row was read and the incoming entity held nulls, so
				// the entity comes back with empty strings rather than null in these fields.
				if(entidad.Adicional == null)
				{
					entidad.Adicional = "";
				}
				if(entidad.IDInstitucion == null)
				{
					entidad.IDInstitucion = "";
				}
				//checar si es una devolucion
				if(entidad.TrackingKey != null)
				{
					Qry = "select a.id_devolucion,a.desc_devolucion";
					Qry = Qry + " from tra_recepcion a";
					Qry = Qry + " where a.cve_rastreo=:cve_rastreo";
					Comando = new OracleCommand(Qry);
					Comando.Connection = Conexion;
					Comando.CommandType = System.Data.CommandType.Text;
					Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey));
					Lector = Comando.ExecuteReader();
					if(Lector.Read())
					{
						entidad.IDDevolucion = Lector.GetOracleValue(0).ToString();
						entidad.MotivoDevolucion = Lector.GetOracleValue(1).ToString();
					}
				}
				if(entidad.MotivoDevolucion == null)
				{
					entidad.MotivoDevolucion = "";
				}
				if(entidad.TrackingKey != null)
				{
					// Stamping fh_envio on the matching receipt also keeps it out of
					// VerificaSPEIIN's selection.
					Qry = "update tra_recepcion set fh_envio=SYSDATE";
					Qry = Qry + " where cve_rastreo=:cve_rastreo";
					Comando = new OracleCommand(Qry);
					Comando.Connection = Conexion;
					Comando.CommandType = System.Data.CommandType.Text;
					Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey));
					Comando.ExecuteNonQuery();
				}
				if(entidad.TrackingKey != null)
				{
					// Setting id_status to 1 is what excludes the row from the next
					// VerificaSPEIOUT query; it applies to every tra_envio row with the same
					// tracking key.
					Qry = "update tra_envio set id_status=1";
					Qry = Qry + " where cve_rastreo=:cve_rastreo";
					Comando = new OracleCommand(Qry);
					Comando.Connection = Conexion;
					Comando.CommandType = System.Data.CommandType.Text;
					Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey));
					Comando.ExecuteNonQuery();
				}
				else
				{
					entidad.TrackingKey = "0";
				}
				Lector.Dispose();
				Comando.Dispose();
				Conexion.Close();
				Conexion.Dispose();
			}
			catch(Exception e)
			{
				Conexion.Close();
				// Errors are not rethrown here; the "0" key is how the caller learns nothing is to
				// be sent.
				entidad.TrackingKey = "0";
				//Guardo log 
				string archivo;
				archivo="err" +System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString()+".xml";
				System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
				sw.WriteLine("Error Metodo VerificaSPEIOUT:"+System.DateTime.Now.Date.ToShortDateString()+" "+System.DateTime.Now.TimeOfDay.ToString()+" "+e.ToString());
				sw.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
				sw.Close();
			}
			return entidad;		
		}
		/// <summary>
		/// Inserts a decimal point before the last two characters, so "150075" becomes "1500.75"
		/// and "05" becomes ".05", which Numero still parses as 0.05. Input shorter than two
		/// characters throws ArgumentOutOfRangeException, and null throws NullReferenceException.
		/// </summary>
		private string CalcularMonto(string campo)
		{			
			int longit=campo.Length;
			string decimales= campo.Substring(longit-2);
			campo = campo.Substring(0,longit-2);
			campo = campo + "." + decimales;
			return campo;
		}

		/// <summary>
		/// Sets the three date columns of the tra_recepcion row for entidad.TrackingKey to the same
		/// FechaRecepcion, reformatted by Formato for the TO_DATE mask. Unlike GuardarSPEI_IN it
		/// binds through Valor, so the key is not trimmed and line breaks are not stripped. Errors,
		/// including a FechaRecepcion shorter than 14 characters, are logged under this method's
		/// name and rethrown.
		/// </summary>
		public void GuardarFechasDevolucion(EntToken entidad)
		{
			string DBPrivemex = System.Configuration.ConfigurationSettings.AppSettings["DBPrivemex"].ToString();
			OracleConnection Conexion = new OracleConnection(DBPrivemex);
			string Qry;
			OracleCommand Comando;
			try
			{
				Conexion.Open();
				
				Qry = "update tra_recepcion set ";
				Qry = Qry + "fh_recepcion=TO_DATE(:fh_recepcion,'YYYY-MM-DD HH24:MI:SS'), ";
				Qry = Qry + "fh_envio_mps=TO_DATE(:fh_envio_mps,'YYYY-MM-DD HH24:MI:SS'), ";
				Qry = Qry + "fh_rec_msg_cte=TO_DATE(:fh_rec_msg_cte,'YYYY-MM-DD HH24:MI:SS') ";
				Qry = Qry + " where cve_rastreo=:cve_rastreo";
				Comando = new OracleCommand(Qry);
				Comando.Connection = Conexion;
				Comando.CommandType = System.Data.CommandType.Text;
				Comando.Parameters.AddWithValue("fh_recepcion", Valor(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("fh_envio_mps", Valor(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("fh_rec_msg_cte", Valor(Formato(entidad.FechaRecepcion)));
				Comando.Parameters.AddWithValue("cve_rastreo", Valor(entidad.TrackingKey));
                
				Comando.ExecuteNonQuery();
				Comando.Dispose();
				Conexion.Close();
				Conexion.Dispose();

			}
			catch (Exception e)
			{
				Conexion.Close();
				//Guardo log 
				string archivo;
				archivo="err" +System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString()+".xml";
				System.IO.StreamWriter sw = System.IO.File.AppendText(archivo);
				sw.WriteLine("GuardarFechasDevolucion:"+System.DateTime.Now.Date.ToShortDateString()+" "+System.DateTime.Now.TimeOfDay.ToString()+" "+e.ToString());
				sw.WriteLine("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
				sw.Close();
				throw;
			}
		}
	}
}
