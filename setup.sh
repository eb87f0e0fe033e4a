#!/usr/bin/env bash
# Installs and starts what the program needs: Mono, MariaDB, Mosquitto, Xvfb; loads the schema. Safe to run twice.
set -e
cd "$(dirname "$0")"
need=""
for p in mono-devel mariadb-server mosquitto mosquitto-clients xvfb; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start
pgrep -x mosquitto >/dev/null || mosquitto -d
mysql < src/test_log.sql
