-- IPMAN database, SQLite (the pages and the helper service reach it through stubs/OleDb).
-- The start command creates db/ipman.db from this file when it is missing.
PRAGMA journal_mode=WAL;

-- The one administrator; password is the uppercase MD5 hex of the password (first one: admin).
CREATE TABLE admin (username VARCHAR(50), password VARCHAR(50));
INSERT INTO admin (username, password) VALUES ('admin', '21232F297A57A5A743894A0E4A801FC3');

CREATE TABLE [group] (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(50), description VARCHAR(255));

-- Root networks have pid 0; a split network's children point at it.
CREATE TABLE subnet (id INTEGER PRIMARY KEY AUTOINCREMENT, pid INT NOT NULL DEFAULT 0,
	startip BIGINT, endip BIGINT, issubnet BIT, mask INT, description VARCHAR(255));

CREATE TABLE ipinfo (ip BIGINT PRIMARY KEY, state TINYINT NOT NULL DEFAULT 0,
	dns VARCHAR(255) DEFAULT '', mac VARCHAR(50) DEFAULT '', description VARCHAR(255) DEFAULT '',
	user VARCHAR(50) DEFAULT '', location VARCHAR(255) DEFAULT '', phone VARCHAR(50) DEFAULT '',
	email VARCHAR(255) DEFAULT '', ConnectingDevice VARCHAR(255) DEFAULT '', DeviceType VARCHAR(255) DEFAULT '',
	cpu VARCHAR(50) DEFAULT '', mem VARCHAR(50) DEFAULT '', harddisk VARCHAR(50) DEFAULT '', cd VARCHAR(50) DEFAULT '',
	monitor VARCHAR(50) DEFAULT '', NetworkInterface VARCHAR(255) DEFAULT '', os VARCHAR(255) DEFAULT '');

CREATE TABLE IpMonitor (id INTEGER PRIMARY KEY AUTOINCREMENT, ip BIGINT, description VARCHAR(255),
	state TINYINT NOT NULL DEFAULT 0, pingcount INT NOT NULL DEFAULT 0, responsecount INT NOT NULL DEFAULT 0,
	lastresponse DATETIME);

CREATE TABLE LogData (id INTEGER PRIMARY KEY AUTOINCREMENT,
	recvtime DATETIME DEFAULT (datetime('now','localtime')), source VARCHAR(50),
	facility INT, level INT, message TEXT);
