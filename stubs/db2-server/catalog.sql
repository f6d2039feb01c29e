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

-- Tables and views, and their columns, as DB2 lists them
CREATE VIEW syscat.tables AS
    SELECT table_schema::varchar(128) AS tabschema, table_name::varchar(128) AS tabname,
           CASE table_type WHEN 'VIEW' THEN 'V' ELSE 'T' END::char(1) AS type
    FROM information_schema.tables
    WHERE table_schema NOT IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat', 'sysws', 'db2xml', 'sysproc', 'qsys2');

CREATE VIEW syscat.columns AS
    SELECT c.table_schema::varchar(128) AS tabschema, c.table_name::varchar(128) AS tabname,
           c.column_name::varchar(128) AS colname, (c.ordinal_position - 1)::smallint AS colno,
           CASE c.data_type WHEN 'character varying' THEN 'VARCHAR' WHEN 'numeric' THEN 'DECIMAL'
                WHEN 'timestamp without time zone' THEN 'TIMESTAMP' WHEN 'time without time zone' THEN 'TIME'
                ELSE upper(c.data_type) END::varchar(128) AS typename,
           coalesce(c.character_maximum_length, CASE c.data_type WHEN 'numeric' THEN c.numeric_precision END, 0)::integer AS length,
           coalesce(c.numeric_scale, 0)::smallint AS scale,
           CASE c.is_nullable WHEN 'YES' THEN 'Y' ELSE 'N' END::char(1) AS nulls,
           CASE c.is_identity WHEN 'YES' THEN 'Y' ELSE 'N' END::char(1) AS identity,
           k.ordinal_position::smallint AS keyseq,
           c.column_default::varchar(254) AS "default"
    FROM information_schema.columns c
    LEFT JOIN information_schema.table_constraints t
           ON t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.constraint_type = 'PRIMARY KEY'
    LEFT JOIN information_schema.key_column_usage k
           ON k.constraint_schema = t.constraint_schema AND k.constraint_name = t.constraint_name AND k.column_name = c.column_name
    WHERE c.table_schema NOT IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat', 'sysws', 'db2xml', 'sysproc', 'qsys2');

CREATE VIEW syscat.colidentattributes AS
    SELECT table_schema::varchar(128) AS tabschema, table_name::varchar(128) AS tabname,
           column_name::varchar(128) AS colname, identity_start::numeric(31) AS start,
           identity_increment::numeric(31) AS increment
    FROM information_schema.columns
    WHERE is_identity = 'YES';

CREATE VIEW syscat.views AS
    SELECT table_schema::varchar(128) AS viewschema, table_name::varchar(128) AS viewname,
           ('CREATE VIEW ' || table_schema || '.' || table_name || ' AS ' || view_definition)::text AS text
    FROM information_schema.views
    WHERE table_schema NOT IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat', 'sysws', 'db2xml', 'sysproc', 'qsys2');

-- External routines (CLR, C, Java, OLE DB): recorded at CREATE time, as DB2 does, never run here
CREATE TABLE sysibm.sysexternalroutines (
    routineschema varchar(128) NOT NULL,
    routinename varchar(128) NOT NULL,
    specificname varchar(128) NOT NULL,
    routinetype char(1) NOT NULL,
    language varchar(8) NOT NULL,
    externalname varchar(1024),
    parms text,
    text text,
    createdts timestamp NOT NULL DEFAULT current_timestamp,
    PRIMARY KEY (routineschema, specificname)
);

-- Versions of z/OS native SQL procedures: each with its DB2 text and, ready to run, the
-- replacement's form of it; the active one is the procedure that runs
CREATE TABLE sysibm.sysroutineversions (
    routineschema varchar(128) NOT NULL,
    routinename varchar(128) NOT NULL,
    version varchar(64) NOT NULL,
    specificname varchar(128),
    active char(1) NOT NULL DEFAULT 'N',
    createdts timestamp NOT NULL DEFAULT current_timestamp,
    createdby varchar(128) NOT NULL DEFAULT current_user,
    language varchar(8) NOT NULL DEFAULT 'SQL',
    parm_style varchar(10) NOT NULL DEFAULT 'SQL',
    fenced char(1) NOT NULL DEFAULT 'N',
    parm_count smallint NOT NULL DEFAULT 0,
    origin char(1) NOT NULL DEFAULT 'N',
    debug_mode varchar(10) NOT NULL DEFAULT 'DISALLOW',
    text text NOT NULL,
    pgtext text NOT NULL,
    PRIMARY KEY (routineschema, routinename, version)
);

-- Routines: PostgreSQL's own (ORIGIN Q, written in its SQL; a z/OS native procedure's text is
-- its active version's) and the external ones recorded above (ORIGIN E). A PostgreSQL routine's
-- specific name is information_schema's.
CREATE VIEW syscat.routines AS
    SELECT r.routine_schema::varchar(128) AS routineschema, r.routine_name::varchar(128) AS routinename,
           r.specific_name::varchar(128) AS specificname, CASE p.prokind WHEN 'p' THEN 'P' ELSE 'F' END::char(1) AS routinetype,
           'SQL'::varchar(8) AS language, 'Q'::char(1) AS origin,
           (SELECT count(*) FROM unnest(p.proargtypes) t WHERE t = 'refcursor'::regtype)::smallint AS result_sets,
           CASE p.prokind WHEN 'p' THEN coalesce(array_length(p.proallargtypes, 1), p.pronargs) ELSE p.pronargs END::smallint AS parm_count, pg_get_userbyid(p.proowner)::varchar(128) AS definer,
           ''::varchar(1024) AS implementation,
           coalesce((SELECT v.text FROM sysibm.sysroutineversions v WHERE v.routineschema = r.routine_schema AND v.routinename = r.routine_name AND v.active = 'Y'),
                    pg_get_functiondef(p.oid))::text AS text
    FROM information_schema.routines r
    JOIN pg_proc p ON r.specific_name = p.proname || '_' || p.oid
    WHERE r.routine_schema NOT IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat', 'sysws', 'db2xml')
    UNION ALL
    SELECT routineschema, routinename, specificname, routinetype, language, 'E', 0, 0, current_user::varchar(128), externalname, text
    FROM sysibm.sysexternalroutines;

-- Their parameters: ROWTYPE P (in), O (out), B (in and out); refcursor ones are result sets
CREATE VIEW syscat.routineparms AS
    SELECT p.specific_schema::varchar(128) AS routineschema, p.specific_name::varchar(128) AS specificname,
           coalesce(p.parameter_name, '')::varchar(128) AS parmname, p.ordinal_position::smallint AS ordinal,
           CASE p.parameter_mode WHEN 'IN' THEN 'P' WHEN 'OUT' THEN 'O' ELSE 'B' END::char(1) AS rowtype,
           CASE p.udt_name WHEN 'refcursor' THEN 'REFCURSOR' WHEN 'varchar' THEN 'VARCHAR' WHEN 'bpchar' THEN 'CHARACTER'
                WHEN 'int4' THEN 'INTEGER' WHEN 'int2' THEN 'SMALLINT' WHEN 'int8' THEN 'BIGINT' WHEN 'numeric' THEN 'DECIMAL'
                ELSE upper(p.data_type) END::varchar(128) AS typename
    FROM information_schema.parameters p
    WHERE p.specific_schema NOT IN ('pg_catalog', 'information_schema', 'sysibm', 'syscat', 'sysws', 'db2xml');

-- The SOAP call that web-service functions make. The web services they call can't be reached
-- from the replacement: a call says so.
CREATE SCHEMA db2xml;
CREATE FUNCTION db2xml.soaphttpnv(endpoint varchar, action varchar, body varchar) RETURNS varchar LANGUAGE plpgsql AS $$
BEGIN
    RAISE EXCEPTION 'The web service at % cannot be reached from the DB2 replacement', endpoint;
END $$;

-- The XML schema repository, kept as DB2 keeps it: each XSR object (OBJECTTYPE S for a schema;
-- STATUS C complete, I incomplete, T temporary, R replace), its documents (components) and which
-- document is the primary one (HTYPE P)
CREATE TABLE sysibm.sysxsrobjects (
    xsrobjectid bigint GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
    xsrobjectschema varchar(128) NOT NULL,
    xsrobjectname varchar(128) NOT NULL,
    targetnamespace varchar(1001),
    schemalocation varchar(1001),
    objectinfo xml,
    objecttype char(1) NOT NULL DEFAULT 'S',
    owner varchar(128) NOT NULL DEFAULT current_user,
    create_time timestamp NOT NULL DEFAULT current_timestamp,
    status char(1) NOT NULL DEFAULT 'I',
    decomposition char(1) NOT NULL DEFAULT 'N',
    remarks varchar(254),
    UNIQUE (xsrobjectschema, xsrobjectname)
);
CREATE TABLE sysibm.sysxsrobjectcomponents (
    xsrcomponentid bigint GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
    targetnamespace varchar(1001),
    schemalocation varchar(1001),
    component bytea NOT NULL,
    create_time timestamp NOT NULL DEFAULT current_timestamp,
    status char(1) NOT NULL DEFAULT 'C'
);
CREATE TABLE sysibm.sysxsrobjecthierarchies (
    xsrobjectid bigint NOT NULL REFERENCES sysibm.sysxsrobjects ON DELETE CASCADE,
    xsrcomponentid bigint NOT NULL REFERENCES sysibm.sysxsrobjectcomponents ON DELETE CASCADE,
    htype char(1) NOT NULL,
    targetnamespace varchar(1001),
    schemalocation varchar(1001),
    PRIMARY KEY (xsrobjectid, xsrcomponentid)
);
CREATE VIEW syscat.xsrobjects AS
    SELECT xsrobjectid AS objectid, xsrobjectschema AS objectschema, xsrobjectname AS objectname, targetnamespace, schemalocation,
           objectinfo, objecttype, owner, create_time, status, decomposition, remarks
    FROM sysibm.sysxsrobjects;
-- The same repository under the names z/OS (SYSIBM) and iSeries (QSYS2) read it by
CREATE SCHEMA qsys2;
CREATE VIEW sysibm.xsrobjects AS SELECT * FROM sysibm.sysxsrobjects;
CREATE VIEW sysibm.xsrobjectcomponents AS SELECT * FROM sysibm.sysxsrobjectcomponents;
CREATE VIEW sysibm.xsrobjecthierarchies AS SELECT * FROM sysibm.sysxsrobjecthierarchies;
CREATE VIEW qsys2.xsrobjects AS SELECT * FROM sysibm.sysxsrobjects;
CREATE VIEW qsys2.xsrobjectcomponents AS SELECT * FROM sysibm.sysxsrobjectcomponents;
CREATE VIEW qsys2.xsrobjecthierarchies AS SELECT * FROM sysibm.sysxsrobjecthierarchies;

-- Registering an XML schema as DB2's SYSPROC procedures do it: register the primary document,
-- add the others, complete the object
CREATE SCHEMA sysproc;
CREATE PROCEDURE sysproc.xsr_register(rschema varchar, name varchar, schemalocation varchar, content bytea, docproperty bytea)
LANGUAGE plpgsql AS $$
DECLARE
    object bigint;
    document bigint;
BEGIN
    INSERT INTO sysibm.sysxsrobjects (xsrobjectschema, xsrobjectname, schemalocation, status) VALUES (rschema, name, schemalocation, 'I') RETURNING xsrobjectid INTO object;
    INSERT INTO sysibm.sysxsrobjectcomponents (schemalocation, component) VALUES (schemalocation, content) RETURNING xsrcomponentid INTO document;
    INSERT INTO sysibm.sysxsrobjecthierarchies (xsrobjectid, xsrcomponentid, htype, schemalocation) VALUES (object, document, 'P', schemalocation);
END $$;
CREATE PROCEDURE sysproc.xsr_addschemadoc(rschema varchar, name varchar, schemalocation varchar, content bytea, docproperty bytea)
LANGUAGE plpgsql AS $$
DECLARE
    document bigint;
BEGIN
    INSERT INTO sysibm.sysxsrobjectcomponents (schemalocation, component) VALUES (schemalocation, content) RETURNING xsrcomponentid INTO document;
    INSERT INTO sysibm.sysxsrobjecthierarchies (xsrobjectid, xsrcomponentid, htype, schemalocation)
    SELECT xsrobjectid, document, 'D', xsr_addschemadoc.schemalocation FROM sysibm.sysxsrobjects WHERE xsrobjectschema = rschema AND xsrobjectname = name;
END $$;
CREATE PROCEDURE sysproc.xsr_complete(rschema varchar, name varchar, schemaproperties bytea, isusedfordecomposition integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE sysibm.sysxsrobjects SET status = 'C', decomposition = CASE isusedfordecomposition WHEN 1 THEN 'Y' ELSE 'N' END
    WHERE xsrobjectschema = rschema AND xsrobjectname = name;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'XML schema %.% is not registered', rschema, name;
    END IF;
END $$;
-- Decomposing an XML document into tables by an annotated XML schema is DB2's own engine, not
-- rebuilt here: the procedure has DB2's parameters and says so when called
CREATE PROCEDURE sysproc.xdbdecompxml(rschema varchar, xmlschemaname varchar, xmldoc bytea, documentid varchar, validation integer)
LANGUAGE plpgsql AS $$
BEGIN
    RAISE EXCEPTION 'XML decomposition (%.%) is not available on the DB2 replacement', rschema, xmlschemaname;
END $$;
-- z/OS and iSeries remove an XML schema through SYSPROC.XSR_REMOVE
CREATE PROCEDURE sysproc.xsr_remove(rschema varchar, name varchar)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM sysibm.sysxsrobjectcomponents WHERE xsrcomponentid IN (SELECT h.xsrcomponentid FROM sysibm.sysxsrobjecthierarchies h
        JOIN sysibm.sysxsrobjects o ON o.xsrobjectid = h.xsrobjectid WHERE o.xsrobjectschema = rschema AND o.xsrobjectname = name);
    DELETE FROM sysibm.sysxsrobjects WHERE xsrobjectschema = rschema AND xsrobjectname = name;
    IF NOT FOUND THEN
        RAISE EXCEPTION 'XML schema %.% is not registered', rschema, name;
    END IF;
END $$;

-- z/OS packages: those bound as copies of a native procedure's version (package variations)
CREATE TABLE sysibm.syspackage (
    collid varchar(128) NOT NULL,
    name varchar(128) NOT NULL,
    version varchar(64) NOT NULL,
    owner varchar(128) NOT NULL,
    creator varchar(128) NOT NULL DEFAULT current_user,
    bindtime timestamp NOT NULL DEFAULT current_timestamp,
    PRIMARY KEY (collid, name, version)
);

-- The DSN commands z/OS takes through SYSPROC.ADMIN_COMMAND_DSN, as far as the files send them:
-- BIND PACKAGE(collection) COPY(schema.procedure) [COPYVER(version)] [OWNER(owner)] binds a copy
-- of the package of a native procedure's version (the active one without COPYVER)
CREATE PROCEDURE sysproc.admin_command_dsn(command varchar, OUT message varchar)
LANGUAGE plpgsql AS $$
DECLARE
    collection text[] := regexp_match(command, '^\s*BIND\s+PACKAGE\s*\(\s*([^)\s]+)\s*\)', 'i');
    copy text[] := regexp_match(command, '\sCOPY\s*\(\s*([^.)\s]+)\.([^)\s]+)\s*\)', 'i');
    copyver text[] := regexp_match(command, '\sCOPYVER\s*\(\s*([^)\s]+)\s*\)', 'i');
    owner text[] := regexp_match(command, '\sOWNER\s*\(\s*([^)\s]+)\s*\)', 'i');
    found_version varchar;
BEGIN
    IF collection IS NULL OR copy IS NULL THEN
        RAISE EXCEPTION 'DSN command not supported: %', command;
    END IF;
    SELECT v.version INTO found_version FROM sysibm.sysroutineversions v
    WHERE v.routineschema = copy[1] AND (v.specificname = copy[2] OR v.routinename = copy[2])
      AND (v.version = copyver[1] OR copyver IS NULL AND v.active = 'Y');
    IF found_version IS NULL THEN
        RAISE EXCEPTION 'BIND for package %.% version % unsuccessful: no such package', copy[1], copy[2], coalesce(copyver[1], '(active)');
    END IF;
    INSERT INTO sysibm.syspackage (collid, name, version, owner) VALUES (collection[1], copy[2], found_version, coalesce(owner[1], current_user));
    message := 'BIND for package ' || collection[1] || '.' || copy[2] || ' version ' || found_version || ' successful';
END $$;
