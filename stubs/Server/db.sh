#!/bin/bash
# Stands in for the real server's Oracle database: starts MariaDB (table names case-insensitive, as in Oracle),
# (re)creates the databases welrino, ixderex and wmsys, the user welrino/welrino for the server stand-in, and loads
# schema.sql. Run as root; it resets the data.
set -e
cd "$(dirname "$0")"
cnf=/etc/mysql/mariadb.conf.d/99-welrino.cnf
[ -f $cnf ] || printf '[mysqld]\nlower_case_table_names = 1\n' > $cnf
if [ "$(mariadb -N -e 'select @@lower_case_table_names' 2>/dev/null)" = 0 ]; then
  service mariadb stop >/dev/null 2>&1 || mysqladmin shutdown
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
  mysqladmin ping >/dev/null
fi
mariadb <<'SQL'
drop database if exists welrino; drop database if exists ixderex; drop database if exists wmsys;
create database welrino character set utf8mb4; create database ixderex character set utf8mb4; create database wmsys character set utf8mb4;
create user if not exists 'welrino'@'localhost' identified by 'welrino';
create user if not exists 'welrino'@'127.0.0.1' identified by 'welrino';
grant all on welrino.* to 'welrino'@'localhost', 'welrino'@'127.0.0.1';
grant all on ixderex.* to 'welrino'@'localhost', 'welrino'@'127.0.0.1';
grant all on wmsys.* to 'welrino'@'localhost', 'welrino'@'127.0.0.1';
SQL
mariadb --default-character-set=utf8mb4 welrino < schema.sql
echo "MariaDB ready: database welrino, user welrino/welrino"
