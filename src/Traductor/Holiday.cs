using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data.OracleClient;
using System.IO;


namespace Traductor
{
	public class Holiday
	{
		
		/*
		 * Valida que el dia real que está en el sistema no sea sabado o domingo
		 * 
		 */
		public bool ValidaDia(){

			if (DateTime.Today.DayOfWeek == DayOfWeek.Sunday ){
				return  false;
			}else if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday){
			return  false;
			}
			return true;

		}

		/*
		 * Valida que el dia no esté en el fichero holiday.txt
		 * 
		 */
		public bool ValidaDiaFestivo(){
			String path = "holiday.txt";
			String fecha=CalcularFecha();

		if(System.IO.File.Exists(path))	
			{
				//se obtiene la lectura del fichero
				StreamReader objReader = System.IO.File.OpenText(path);
				//se lee la primera linea del fichero
				String sLine=objReader.ReadLine();
				//se lee todo el fichero
				while( sLine != null)
				{	//si el valor se encuentra en el detalle de holiday marcamos el retorno como false
					if(fecha==sLine)
					{
						objReader.Close();
						return  false;
					}
					sLine=objReader.ReadLine();
				}
				// se cierra el fichero.
				objReader.Close();
			}
			//retorna true si la fecha actual no está dentro de los dias festivos 
			return true;
		}
		/*
		 * Valida que la hora del sistema se encuentre dentro de los parametros establecidos
		 * Usuario de privemex 6 am a 5 pm
		 */
		public bool ValidaHora(){

			// Horario de operación de usuario privemex
		TimeSpan fHoraInicio=new TimeSpan(6,0,0); //06:00:00
		TimeSpan fHoraFinal=new TimeSpan(17,1,0); //17:01:00
		TimeSpan tiempo=new TimeSpan(0,0,0); //00:00:00
		//Retorna el tiempo en el instante dado en formato horas minutos segundos
		tiempo =System.DateTime.Now.TimeOfDay;
		
		// Si el tiempo en el instante dado es mayor o igual a 6:00:00 y en el mismo intante 
		//es menor o igual a las 17:01:00 retornamos true de lo contrario false
		//esto indica que el horario se encuentra dentro de los parametros establecidos
		if ((tiempo>=fHoraInicio)&&(tiempo<=fHoraFinal))
					return true;
		else return false;
		
		}
		/*
		 * Retorna la fecha actual en el formato 'dia'/'mes' ej. 
		 * si hoy es 12 de ene la función regresará 12/01
		 */
		private String CalcularFecha(){
			
			String mes = DateTime.Now.Month.ToString(); 
		     if(mes.Length==1) mes="0"+mes;
			
			String dia=DateTime.Now.Day.ToString();
			if(dia.Length==1) dia="0"+dia;
			String tmp=dia+"/"+mes;

			return tmp;
		}
	}
}
