/*
 * Holds the string values of one transfer as plain get/set properties over private fields, with no
 * checks, and every field starts as null. SPEIIn reads ten of these values while building the
 * message and token. It overwrites Monto, NomOrdenante, NomBeneficiario and ConceptoPago with
 * their normalized forms, so a caller that reuses the object afterwards sees the changed values.
 * Any value SPEIIn reads must be set before Genera0200 is called, or building the token throws.
 */
namespace Traductor
{
    public class EntToken
    {
        #region SPEI OUT
        private string idSolicitud;
        private string fechaCaptura;
        private string nomOrdenante;
        private string cuentaOrdenante;
        private string rfcOrdenante;
        private string nomBeneficiario;
        private string cuentaBeneficiario;
        private string conceptoPago;
        private string monto;
        private string referenciaNumerica;
        private string cuentaWanda;
        private string idOrdenPago;
        private string codResp;
        private string descProceso;
        private string folio;
        private string trackingKey;
        private string iva;
        private string folioPrivemex;
        #endregion

        #region SPEI IN
        private string idDevolucion;
        private string motivoDevolucion;
        private string fechaLiquidacion;
        private string fechaRecepcion;
        private string fechaDevolucion;
        private string idInstitucion;
        private string adicional;
        #endregion
        public string IDSolicitud
        {
            get { return idSolicitud; }
            set { idSolicitud = value; }
        }

        public string FechaCaptura
        {
            get { return fechaCaptura; }
            set { fechaCaptura = value; }
        }

        /// <summary>
        /// ArmaToken trims this value, pads or cuts it to 60, and stores it back.
        /// </summary>
        public string NomOrdenante
        {
            get { return nomOrdenante; }
            set { nomOrdenante = value; }
        }

        /// <summary>
        /// Used untrimmed and fitted to 18 characters in the token.
        /// </summary>
        public string CuentaOrdenante
        {
            get { return cuentaOrdenante; }
            set { cuentaOrdenante = value; }
        }

        public string RFCOrdenante
        {
            get { return rfcOrdenante; }
            set { rfcOrdenante = value; }
        }

        public string NomBeneficiario
        {
            get { return nomBeneficiario; }
            set { nomBeneficiario = value; }
        }

        public string CuentaBeneficiario
        {
            get { return cuentaBeneficiario; }
            set { cuentaBeneficiario = value; }
        }

        /// <summary>
        /// ArmaToken trims this value, fits it to 40 characters and stores it back.
        /// </summary>
        public string ConceptoPago
        {
            get { return conceptoPago; }
            set { conceptoPago = value; }
        }

        /// <summary>
        /// Decimal text with an optional dot; Genera0200 replaces it with cents digits, zero-padded
        /// to at least 12.
        /// </summary>
        public string Monto
        {
            get { return monto; }
            set { monto = value; }
        }

        /// <summary>
        /// Read twice: cut or zero-padded to 6 for the audit number, and to 10 inside the token.
        /// </summary>
        public string ReferenciaNumerica
        {
            get { return referenciaNumerica; }
            set { referenciaNumerica = value; }
        }

        public string CuentaWanda
        {
            get { return cuentaWanda; }
            set { cuentaWanda = value; }
        }

        public string IdOrdenPago
        {
            get { return idOrdenPago; }
            set { idOrdenPago = value; }
        }

        public string CodResp
        {
            get { return codResp; }
            set { codResp = value; }
        }

        public string DescProceso
        {
            get { return descProceso; }
            set { descProceso = value; }
        }

        /// <summary>
        /// Zero-padded or cut to 10 for token part 11.
        /// </summary>
        public string Folio
        {
            get { return folio; }
            set { folio = value; }
        }

        /// <summary>
        /// Its last 12 characters, after zero-padding, form the retrieval value; the token holds it
        /// padded or cut to 40.
        /// </summary>
        public string TrackingKey
        {
            get { return trackingKey; }
            set { trackingKey = value; }
        }

        public string IVA
        {
            get { return iva; }
            set { iva = value; }
        }

        public string FolioPrivemex
        {
            get { return folioPrivemex; }
            set { folioPrivemex = value; }
        }

        public string IDDevolucion
        {
            get { return idDevolucion; }
            set { idDevolucion = value; }
        }

        public string MotivoDevolucion
        {
            get { return motivoDevolucion; }
            set { motivoDevolucion = value; }
        }

        public string FechaLiquidacion
        {
            get { return fechaLiquidacion; }
            set { fechaLiquidacion = value; }
        }

        public string FechaRecepcion
        {
            get { return fechaRecepcion; }
            set { fechaRecepcion = value; }
        }

        public string FechaDevolucion
        {
            get { return fechaDevolucion; }
            set { fechaDevolucion = value; }
        }

        public string IDInstitucion
        {
            get { return idInstitucion; }
            set { idInstitucion = value; }
        }

        public string Adicional
        {
            get { return adicional; }
            set { adicional = value; }
        }
    }
}
