#!/usr/bin/env bash
# Recreates the database `maxblox` from db/0*.sql (as root over the unix socket) and its user maxblox/maxblox.
set -e
cd "$(dirname "$0")"
mariadb <<'SQL'
SET GLOBAL sql_mode = 'MSSQL,STRICT_ALL_TABLES';
DROP DATABASE IF EXISTS maxblox;
CREATE DATABASE maxblox CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE OR REPLACE USER 'maxblox'@'127.0.0.1' IDENTIFIED BY 'maxblox';
CREATE OR REPLACE USER 'maxblox'@'localhost' IDENTIFIED BY 'maxblox';
GRANT ALL PRIVILEGES ON maxblox.* TO 'maxblox'@'127.0.0.1', 'maxblox'@'localhost';
SQL
for f in 0*.sql; do
    mariadb maxblox < "$f"
done
