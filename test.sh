#!/usr/bin/env bash
# Builds the solution, starts MariaDB on 127.0.0.1 (own data folder) unless it runs, and Xvfb
# unless a display is set, runs the xunit tests under Mono and prints "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
ROOT="$(pwd)"

dotnet build SingleFeeder.sln -nologo -v q -clp:ErrorsOnly || { echo "build failed"; exit 1; }

# The test database: its own data folder and port, reached by the tests through SF_DB_* .
export SF_DB_SERVER=127.0.0.1 SF_DB_PORT="${SF_DB_PORT:-3307}" SF_DB_USER=sftest SF_DB_PASSWORD=sftest
DBDIR="${SF_DB_DIR:-/tmp/singlefeeder-mariadb}"
if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$SF_DB_PORT" -u "$SF_DB_USER" -p"$SF_DB_PASSWORD" ping >/dev/null 2>&1; then
  if [ ! -d "$DBDIR/data/mysql" ]; then
    mkdir -p "$DBDIR/data"
    mariadb-install-db --no-defaults --datadir="$DBDIR/data" --user=root --auth-root-authentication-method=socket >/dev/null || exit 1
  fi
  mariadbd --no-defaults --datadir="$DBDIR/data" --socket="$DBDIR/mysqld.sock" --pid-file="$DBDIR/mysqld.pid" \
    --bind-address=127.0.0.1 --port="$SF_DB_PORT" --user=root --skip-log-bin >"$DBDIR/mysqld.log" 2>&1 &
  for i in $(seq 1 60); do
    mariadb-admin --no-defaults -S "$DBDIR/mysqld.sock" -u root ping >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb --no-defaults -S "$DBDIR/mysqld.sock" -u root -e "
    CREATE USER IF NOT EXISTS '$SF_DB_USER'@'127.0.0.1' IDENTIFIED BY '$SF_DB_PASSWORD';
    CREATE USER IF NOT EXISTS '$SF_DB_USER'@'localhost' IDENTIFIED BY '$SF_DB_PASSWORD';
    GRANT ALL PRIVILEGES ON *.* TO '$SF_DB_USER'@'127.0.0.1' WITH GRANT OPTION;
    GRANT ALL PRIVILEGES ON *.* TO '$SF_DB_USER'@'localhost' WITH GRANT OPTION;" || { echo "MariaDB did not start"; exit 1; }
fi

export MONO_IOMAP=all
# Windows Forms under Mono needs an X display (the Word add-in's start calls it): a virtual one,
# numbered after the database port, unless a display is set.
if [ -z "${DISPLAY:-}" ] && command -v Xvfb >/dev/null 2>&1; then
  Xvfb ":$SF_DB_PORT" -nolisten tcp >/dev/null 2>&1 &
  XVFB_PID=$!
  trap 'kill "$XVFB_PID" 2>/dev/null' EXIT
  export DISPLAY=":$SF_DB_PORT"
  sleep 1
fi
RUNNER="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
OUT="$(mktemp)"
# A run that hangs is stopped after 20 minutes and run once more.
for try in 1 2; do
  timeout 1200 mono "$RUNNER" "$ROOT/tests/SingleFeeder.Tests/bin/Debug/SingleFeeder.Tests.dll" -noshadow -parallel none 2>&1 | tee "$OUT"
  [ "${PIPESTATUS[0]}" -eq 124 ] || break
  echo "test run hung; running it again"
done
TOTALS="$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$OUT" | tail -1)"
rm -f "$OUT"
[ -n "$TOTALS" ] || { echo "0 passed, 1 failed"; exit 1; }
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$TOTALS")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$TOTALS")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$TOTALS")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$TOTALS")
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
