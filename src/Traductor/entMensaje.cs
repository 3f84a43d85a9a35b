/*
 * Plain data holder for the fields of a 0200 message: nine private string fields, each exposed
 * through a public property whose getter and setter pass the value straight through. Callers fill
 * it by setting properties and read it back the same way; no assignment order is needed and no
 * field depends on another.
 */
namespace Traductor
{
    /// <summary>
    /// Holds fields of a 0200 message as plain strings; no validation or formatting is applied on
    /// set.
    /// </summary>
    public class entMensaje
    {
        #region Mensaje 0200 SINARA
        /// <summary>
        /// All values start null until assigned.
        /// </summary>
        private string tipo;
        private string monto;
        private string transDateTime;
        private string auditNumber;
        private string track2;
        private string refNumber;
        private string termID;
        private string token;
        private string idOrdenPago;
        #endregion

        public string Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        /// <summary>
        /// The amount is kept as text, so any numeric checking or formatting falls to callers.
        /// </summary>
        public string Monto
        {
            get { return monto; }
            set { monto = value; }
        }

        /// <summary>
        /// The class fixes no date or time layout for this value.
        /// </summary>
        public string TransDateTime
        {
            get { return transDateTime; }
            set { transDateTime = value; }
        }

        public string AuditNumber
        {
            get { return auditNumber; }
            set { auditNumber = value; }
        }

        public string Track2
        {
            get { return track2; }
            set { track2 = value; }
        }

        public string RefNumber
        {
            get { return refNumber; }
            set { refNumber = value; }
        }

        public string TermID
        {
            get { return termID; }
            set { termID = value; }
        }

        /// <summary>
        /// Stored exactly as given, with no masking or trimming.
        /// </summary>
        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        /// <summary>
        /// The property name differs only in letter case from its field idOrdenPago.
        /// </summary>
        public string IDOrdenPago
        {
            get { return idOrdenPago; }
            set { idOrdenPago = value; }
        }



    }
}
