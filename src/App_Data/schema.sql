-- The department master's tables and procedure, for MariaDB. Loaded by `./site.sh start`.
CREATE TABLE IF NOT EXISTS tbDeptMaster (
    DeptId INT AUTO_INCREMENT PRIMARY KEY,
    DeptNm VARCHAR(100) NOT NULL,
    DeptDescription VARCHAR(500)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS tbAuditData (
    AuditId INT AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    AuditDate VARCHAR(20) NOT NULL,
    ActionCategory INT NOT NULL,
    RecordId INT NOT NULL,
    Operation VARCHAR(150),
    ActionComment INT NOT NULL,
    Status VARCHAR(20)
) DEFAULT CHARSET = utf8mb4;

DROP PROCEDURE IF EXISTS sp_tbDeptMaster;
DELIMITER //
-- flag 1 inserts, 2 lists all, 3 returns one, 4 deletes, 5 updates. ResultId: "1" saved or updated,
-- "2" the name exists already, "0" deleted, "3" no row deleted; OutParaID and OutParaTable give the
-- id and the operation for the audit. A parameter hides a column of its name: columns are qualified.
CREATE PROCEDURE sp_tbDeptMaster(IN flag INT, IN DeptId INT, IN DeptNm VARCHAR(100), IN DeptDescription VARCHAR(500),
    OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 1 THEN
        IF EXISTS (SELECT 1 FROM tbDeptMaster d WHERE d.DeptNm = DeptNm) THEN
            SET ResultId = '2';
        ELSE
            INSERT INTO tbDeptMaster (DeptNm, DeptDescription) VALUES (DeptNm, DeptDescription);
            SET ResultId = '1', OutParaID = LAST_INSERT_ID(), OutParaTable = 'tbDeptMaster Insert';
        END IF;
    ELSEIF flag = 2 THEN
        SELECT d.DeptId, d.DeptNm, d.DeptDescription FROM tbDeptMaster d;
    ELSEIF flag = 3 THEN
        SELECT d.DeptId, d.DeptNm, d.DeptDescription FROM tbDeptMaster d WHERE d.DeptId = DeptId;
    ELSEIF flag = 4 THEN
        DELETE d FROM tbDeptMaster d WHERE d.DeptId = DeptId;
        IF ROW_COUNT() > 0 THEN
            SET ResultId = '0', OutParaID = DeptId, OutParaTable = 'tbDeptMaster Delete';
        ELSE
            SET ResultId = '3';
        END IF;
    ELSEIF flag = 5 THEN
        UPDATE tbDeptMaster d SET d.DeptNm = DeptNm, d.DeptDescription = DeptDescription WHERE d.DeptId = DeptId;
        SET ResultId = '1', OutParaID = DeptId, OutParaTable = 'tbDeptMaster Update';
    END IF;
END //
DELIMITER ;
