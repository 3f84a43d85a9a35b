-- Privemex transfer database: the tables and the sequence that Privemex.cs uses. Columns stand in
-- the order in which the code inserts and reads them by position.
CREATE SEQUENCE IF NOT EXISTS SQ01_Solicitud START WITH 1 INCREMENT BY 1;

CREATE TABLE IF NOT EXISTS tra_envio (
    id_solicitud        DECIMAL(12,0),
    fecha_captura       DATETIME,
    nom_ordenante       VARCHAR(60),
    cuenta_ordenante    VARCHAR(20),
    rfc_ordenante       VARCHAR(13),
    nom_beneficiario    VARCHAR(60),
    cuenta_beneficiario VARCHAR(20),
    concepto_pago       VARCHAR(40),
    monto               DECIMAL(18,2),
    iva                 DECIMAL(18,2),
    referencia_numerica DECIMAL(10,0),
    cuenta_wanda        VARCHAR(19),
    folio               VARCHAR(10),
    cod_resp            VARCHAR(4),
    desc_proceso        VARCHAR(40),
    cve_rastreo         VARCHAR(40),
    id_devolucion       VARCHAR(12),
    campo17             VARCHAR(40),
    adicional           VARCHAR(40),
    folio_privemex      VARCHAR(20),
    id_status           INT,
    id_institucion      DECIMAL(10,0),
    devolucion          INT
);

CREATE TABLE IF NOT EXISTS tra_recepcion (
    fecha_captura       DATETIME,
    nom_ordenante       VARCHAR(60),
    cuenta_ordenante    VARCHAR(20),
    rfc_ordenante       VARCHAR(13),
    nom_beneficiario    VARCHAR(60),
    cuenta_beneficiario VARCHAR(20),
    concepto_pago       VARCHAR(40),
    monto               DECIMAL(18,2),
    referencia_numerica DECIMAL(10,0),
    referencia          VARCHAR(12),
    cod_resp            VARCHAR(4),
    desc_proceso        VARCHAR(40),
    id_devolucion       VARCHAR(12),
    folio               VARCHAR(10),
    rfc_beneficiario    VARCHAR(13),
    cve_rastreo         VARCHAR(40),
    desc_devolucion     VARCHAR(40),
    folio_privemex      VARCHAR(20),
    iva                 DECIMAL(18,2),
    fh_envio            DATETIME,
    fh_recepcion        DATETIME,
    fh_envio_mps        DATETIME,
    fh_rec_msg_cte      DATETIME,
    campo23             VARCHAR(40),
    campo24             VARCHAR(40),
    id_institucion      DECIMAL(10,0)
);
