#!/bin/bash
# Creates the BCMax drive databases of stubs/SignIn/users.json on the local PostgreSQL server
# (role bcmax, databases bcmax_main and bcmax_north) with the schema and example contents.
set -e
cd "$(dirname "$0")"
run() { if [ "$(id -u)" = 0 ]; then su postgres -c "$*"; else sudo -u postgres sh -c "$*"; fi; }
run "psql -qc \"DROP DATABASE IF EXISTS bcmax_main\" -c \"DROP DATABASE IF EXISTS bcmax_north\" -c \"DROP ROLE IF EXISTS bcmax\" -c \"CREATE ROLE bcmax LOGIN PASSWORD 'bcmax'\""
for drive in main north; do
  run "createdb -O bcmax bcmax_$drive"
  PGPASSWORD=bcmax psql -q -h 127.0.0.1 -U bcmax -d bcmax_$drive -v drive="${drive^} drive" -f schema.sql -f example.sql
done
