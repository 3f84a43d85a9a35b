/*
 * Exercises Traductor2.ISO8583 on a 0200 whose token carries 40-character names. It parses the
 * message, splits the token into EntToken fields, and builds both the 0210 reply and the echo
 * reply.
 */
using System;
using Xunit;

namespace Traductor.Tests
{
    /// <summary>
    /// Las clases propias de Traductor2, con el token de nombres de 40.
    /// </summary>
    public class Traductor2Tests
    {
        [Fact]
        public void Iso8583DeTraductor2LeeUn0200YArmaSu0210()
        {
            Traductor2.ISO8583 iso = new Traductor2.ISO8583();
            // Names in this token are 40 wide, so the ordering name comes back padded to 40 rather
            // than to the 60 of the SPEIIn message.
            string token = Ayuda.Token(nombres: 40);
            string mensaje = Ayuda.Mensaje("0200", token, autorizacion: "AB12CD", fechaLocal: "0305");

            entMensaje entidad = iso.getIsoCit8583(mensaje, new entMensaje());
            EntToken datos = iso.getToken(entidad.Token, new EntToken());
            string respuesta = iso.Genera0210(mensaje, entidad);

            Assert.Equal("0200", iso.ValidaLogon(mensaje));
            Assert.Equal(token, entidad.Token);
            // Month and day come from the fechaLocal 0305 given to the builder.
            Assert.Equal("0305093015", entidad.TransDateTime);
            Assert.Equal("PEDRO GOMEZ".PadRight(40), datos.NomOrdenante);
            Assert.Equal("036180102000000001", datos.CuentaBeneficiario);
            Assert.Equal("12345", datos.ReferenciaNumerica);
            Assert.Equal("0000000000000123456", datos.CuentaWanda);
            Assert.Equal("RASTREO0001".PadRight(40), datos.TrackingKey);
            Assert.StartsWith("ISO0260000500210B238C4012E81801A000000001000018C090000000000150075" + "0305093015", respuesta);
            // Reference 12345 is zero-padded to 12 digits, and response code 00 follows after the
            // next field.
            Assert.Contains("000000012345" + "862393" + "00" + "88880099", respuesta);
            Assert.Contains(token, respuesta);
        }

        [Fact]
        public void Iso8583DeTraductor2ContestaElEcho()
        {
            Assert.Equal("ISO00600005408108220000002000000040000000000000003051000001234560" + "0301",
                new Traductor2.ISO8583().ValidaEcho(Ayuda.Eco));
        }
    }
}
