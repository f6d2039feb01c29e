-- The DB2 catalog that the extension reads, kept by the DB2 replacement: views over
-- PostgreSQL's own catalog where DB2 derives the data, plain tables where DB2 keeps it.
CREATE SCHEMA sysibm;
CREATE SCHEMA syscat;
CREATE SCHEMA sysws;

-- One-row table for expressions
CREATE TABLE sysibm.sysdummy1 (ibmreqd char(1));
INSERT INTO sysibm.sysdummy1 VALUES ('Y');

-- Data web services: one row a service, its operations and locations in SVCINFO
CREATE TABLE sysws.dtwsprj95 (
    id varchar(128) NOT NULL,
    svcname varchar(128) NOT NULL,
    isdeployed char(1) NOT NULL DEFAULT 'N',
    svcinfo bytea,
    PRIMARY KEY (id, svcname)
);
