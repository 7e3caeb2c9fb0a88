-- Stand-in for Plesk's psa database: the tables that the plug-in and the psaobsolete stand-in read.
CREATE DATABASE IF NOT EXISTS psa;
CREATE USER IF NOT EXISTS 'admin'@'localhost' IDENTIFIED BY 'admin';
GRANT ALL PRIVILEGES ON *.* TO 'admin'@'localhost';
CREATE TABLE IF NOT EXISTS psa.misc (param VARCHAR(255) NOT NULL PRIMARY KEY, val TEXT);
CREATE TABLE IF NOT EXISTS psa.Components (name VARCHAR(255) NOT NULL PRIMARY KEY, version VARCHAR(255));
