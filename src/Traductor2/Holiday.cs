/*
 * Decides whether the current moment qualifies for processing. ValidaDia rejects weekends,
 * ValidaDiaFestivo rejects dates listed in a holiday file, and ValidaHora accepts only a fixed
 * local-time window. The three checks are independent, and each one reads the local clock itself.
 */
namespace Traductor2 {
    using System;
    using System.IO;

    public class Holiday {
        /// <summary>
        /// Returns true Monday through Friday, based on the local date.
        /// </summary>
        public bool ValidaDia() {
            if (DateTime.Today.DayOfWeek == System.DayOfWeek.Sunday) {
                return false;
            } else if (DateTime.Today.DayOfWeek == System.DayOfWeek.Saturday) {
                return false;
            } else {
                return true;
            }
        }

        public bool ValidaDiaFestivo() {
            // This is a relative path, so it resolves against the process working directory. A
            // missing file counts as no holidays, and the method returns true.
            string archivo = "holiday.txt";
            string dia = CalcularFecha();
            if (File.Exists(archivo)) {
                StreamReader input = File.OpenText(archivo);
                string line = input.ReadLine();
                while (line != null) {
                    // Each line must equal "DD/MM" exactly, with no trimming or case folding. For
                    // example, March 7 matches only the line "07/03".
                    if (dia == line) {
                        input.Close();
                        return false;
                    }
                    line = input.ReadLine();
                }
                input.Close();
            }            
            return true;
        }

        public bool ValidaHora() {
            TimeSpan inicio = new TimeSpan(6, 0, 0);
            TimeSpan fin = new TimeSpan(17, 1, 0);
            TimeSpan horaActual = new TimeSpan();
            horaActual = DateTime.Now.TimeOfDay;
            // Both bounds are inclusive. For example, 17:01:00 passes but 17:01:00.5 does not,
            // because TimeOfDay keeps fractions of a second.
            if (horaActual >= inicio && horaActual <= fin) {
                return true;
            } else {
                return false;
            }
        }

        private String CalcularFecha() {
            String mes = DateTime.Now.Month.ToString();
            if (mes.Length == 1) {
                mes = "0" + mes;
            }
            String dia = DateTime.Now.Day.ToString();
            if (dia.Length == 1) {
                dia = "0" + dia;
            }
            String temp = dia + "/" + mes;
            return temp;
        }
    }
}
