-- Stand-in for Oracle's TO_DATE on MariaDB, for the two masks the program uses. Separators in the
-- value are optional; 'MM-DD HH24:MI:SS' has no year, so the current year is filled in.
CREATE OR REPLACE FUNCTION TO_DATE(valor VARCHAR(40), formato VARCHAR(40)) RETURNS DATETIME
BEGIN
    DECLARE digitos VARCHAR(40) DEFAULT REGEXP_REPLACE(valor, '[^0-9]', '');
    IF formato = 'MM-DD HH24:MI:SS' THEN
        SET digitos = CONCAT(YEAR(SYSDATE()), digitos);
    END IF;
    RETURN STR_TO_DATE(digitos, '%Y%m%d%H%i%s');
END
