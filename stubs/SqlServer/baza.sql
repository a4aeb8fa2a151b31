-- Seed of the SQL Server stand-in (stubs/SqlServer): the head-office data and the "stored
-- procedures" that EksportPOSNet calls. A procedure is one or more rows of PROCEDURY: a call runs,
-- in rowid order, the TRESC (SQLite SQL) of every row of that NAZWA whose WARUNEK is empty or
-- true; PARAMETRY lists the parameter names in order, for positional EXEC. Keep GUIDs uppercase.
CREATE TABLE PROCEDURY (NAZWA TEXT NOT NULL, WARUNEK TEXT, PARAMETRY TEXT, TRESC TEXT NOT NULL);
