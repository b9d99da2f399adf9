-- 웹하드 접속기 데이터베이스 (MariaDB)

CREATE TABLE IF NOT EXISTS customer (
    code VARCHAR(20) NOT NULL PRIMARY KEY,
    compname VARCHAR(100) NOT NULL DEFAULT '',
    compalias VARCHAR(100) NOT NULL DEFAULT '',
    part VARCHAR(50) NOT NULL DEFAULT '',
    ocode VARCHAR(20) NOT NULL DEFAULT '',
    curn_baln_buy DECIMAL(15,0) NOT NULL DEFAULT 0,
    curn_baln_sale DECIMAL(15,0) NOT NULL DEFAULT 0,
    limitbaln DECIMAL(15,0) NOT NULL DEFAULT 0,
    salestop INT NOT NULL DEFAULT 0,
    multypriceno INT NOT NULL DEFAULT 0,
    sale_dc DECIMAL(5,2) NOT NULL DEFAULT 0,
    charge VARCHAR(50) NOT NULL DEFAULT '',
    customer_grade_ali VARCHAR(50) NOT NULL DEFAULT '',
    loginid VARCHAR(50) NOT NULL DEFAULT '',
    loginpwd VARCHAR(100) NOT NULL DEFAULT ''
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS mivarel_webhard (
    code INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ocode VARCHAR(20) NOT NULL DEFAULT '',
    ccode VARCHAR(20) NOT NULL DEFAULT '',
    proctype INT NOT NULL DEFAULT 0,
    custrequest TEXT NULL,
    progresstype INT NOT NULL DEFAULT 0,
    filename VARCHAR(255) NOT NULL DEFAULT '',
    filetype VARCHAR(20) NOT NULL DEFAULT '',
    filesize DOUBLE NOT NULL DEFAULT 0,
    filedelyn INT NOT NULL DEFAULT 0,
    garbageyn INT NOT NULL DEFAULT 0,
    dealtime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_ccode (ccode)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS mivarel_webhard_upload (
    ccode VARCHAR(20) NOT NULL PRIMARY KEY,
    upload_cnt INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS mivarel_webhard_orderstype (
    code INT NOT NULL PRIMARY KEY,
    ordername VARCHAR(50) NOT NULL DEFAULT '',
    hidden INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS mivarel_webhard_order (
    code INT NOT NULL,
    order_code INT NOT NULL,
    worker VARCHAR(20) NOT NULL DEFAULT '',
    KEY ix_code (code)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS local_user (
    code VARCHAR(20) NOT NULL PRIMARY KEY,
    name VARCHAR(50) NOT NULL DEFAULT ''
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS mivarel_webhard_pic (
    code INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    pic VARCHAR(255) NOT NULL DEFAULT '',
    hidden INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS board_notice (
    idx INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    title VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET = utf8mb4;

-- MjLib.DB.ConfigManager 설정값
CREATE TABLE IF NOT EXISTS config (
    id VARCHAR(200) NOT NULL,
    `key` VARCHAR(100) NOT NULL,
    value TEXT NULL,
    PRIMARY KEY (id, `key`)
) DEFAULT CHARSET = utf8mb4;

-- 거래원장 (CustomerLedgerWindow)
CREATE TABLE IF NOT EXISTS customer_ledger (
    code INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ccode VARCHAR(20) NOT NULL DEFAULT '',
    ldate DATE NOT NULL,
    summary VARCHAR(255) NOT NULL DEFAULT '',
    sale_amt DECIMAL(15,0) NOT NULL DEFAULT 0,
    recv_amt DECIMAL(15,0) NOT NULL DEFAULT 0,
    KEY ix_ccode (ccode)
) DEFAULT CHARSET = utf8mb4;

-- 최초 접속용: 아이디 ADMIN, 암호 없음
INSERT IGNORE INTO customer (code, compname, loginid, loginpwd) VALUES ('00001', '관리자', 'ADMIN', '');
