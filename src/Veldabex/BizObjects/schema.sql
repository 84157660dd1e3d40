-- The reporter's tables, for PostgreSQL, the stand-in for the product's SQL Server.
CREATE TABLE dbversion (version varchar(20) NOT NULL);
INSERT INTO dbversion (version) VALUES ('1.0');
CREATE TABLE mandator (id uuid PRIMARY KEY DEFAULT gen_random_uuid(), name varchar(100) NOT NULL UNIQUE);
CREATE TABLE appuser (id uuid PRIMARY KEY DEFAULT gen_random_uuid(), mandator_id uuid NOT NULL REFERENCES mandator, logon varchar(100) NOT NULL);
-- sql: the report's statements, one result set each; format_id: BOReports.ResultFormat.
CREATE TABLE report (id uuid PRIMARY KEY DEFAULT gen_random_uuid(), mandator_id uuid NOT NULL REFERENCES mandator, codekey varchar(100) NOT NULL,
    sql text NOT NULL, format_id integer NOT NULL DEFAULT 0, exportMultipleTablesToSheets integer NOT NULL DEFAULT 0);
-- name: as the report's SQL uses it, e.g. '@from'; value: the default value.
CREATE TABLE report_parameter (report_id uuid NOT NULL REFERENCES report, name varchar(100) NOT NULL, value text);
CREATE TABLE parameter_set (id uuid PRIMARY KEY DEFAULT gen_random_uuid(), report_id uuid NOT NULL REFERENCES report,
    mandator_id uuid NOT NULL REFERENCES mandator, name varchar(100) NOT NULL);
CREATE TABLE parameter_set_value (parameter_set_id uuid NOT NULL REFERENCES parameter_set, name varchar(100) NOT NULL, value text);
