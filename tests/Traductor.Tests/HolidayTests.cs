/*
 * Checks that both Holiday classes accept the test clock's day and hour. It then appends today's
 * date as dd/MM to holiday.txt and expects both ValidaDiaFestivo calls to reject it. The finally
 * block restores the file, so later tests see the original list.
 */
using System;
using System.IO;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// Las reglas de calendario de las dos clases Holiday, con el reloj en un jueves a las 10:00.
    /// </summary>
    public class HolidayTests
    {
        [Fact]
        public void DiaHabilEnHorarioSalvoQueHolidayTxtTengaLaFecha()
        {
            Holiday holiday = new Holiday();
            Traductor2.Holiday anterior = new Traductor2.Holiday();
            Assert.True(holiday.ValidaDia() && holiday.ValidaHora() && holiday.ValidaDiaFestivo());
            Assert.True(anterior.ValidaDia() && anterior.ValidaHora() && anterior.ValidaDiaFestivo());

            string original = File.ReadAllText("holiday.txt");
            File.WriteAllText("holiday.txt", original + DateTime.Now.ToString("dd/MM") + "\n");
            try
            {
                Assert.False(holiday.ValidaDiaFestivo());
                Assert.False(anterior.ValidaDiaFestivo());
            }
            finally
            {
                File.WriteAllText("holiday.txt", original);
            }
        }
    }
}
