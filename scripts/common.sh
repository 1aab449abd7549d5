# Shared by scripts/test.sh and scripts/start.sh: run from the repository's root.
set -euo pipefail
RUN_DIR="$PWD/.run"
mkdir -p "$RUN_DIR"

# PostgreSQL (Debian's cluster) with the management database of src/Web.config and its schema.
start_database() {
  pg_lsclusters -h | grep -q online || service postgresql start >/dev/null
  for _ in $(seq 30); do runuser -u postgres -- pg_isready -q && break; sleep 1; done
  runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'bratevik'" | grep -q 1 ||
    runuser -u postgres -- psql -qc "CREATE ROLE bratevik LOGIN PASSWORD 'bratevik'"
  runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'bratevik_management'" | grep -q 1 ||
    runuser -u postgres -- createdb -O bratevik bratevik_management
  PGPASSWORD=bratevik PGOPTIONS='--client-min-messages=warning' psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U bratevik bratevik_management -f src/DAL/Schema.sql
}

build() {
  dotnet build Bratevik.WebApi.sln -nologo -v quiet
}

# The Portfolio back-end stand-in (stubs/PortfolioService) on the ServiceBaseUrl of src/Web.config.
start_portfolio() {
  if ! curl -s -o /dev/null http://127.0.0.1:5081/; then
    mono stubs/PortfolioService/bin/Debug/net48/PortfolioService.exe src/Web.config > "$RUN_DIR/portfolio.log" 2>&1 &
    PIDS+=($!)
    for _ in $(seq 30); do curl -s -o /dev/null http://127.0.0.1:5081/ && return; sleep 1; done
    echo "the Portfolio stand-in did not start: see $RUN_DIR/portfolio.log" >&2; exit 1
  fi
}

PIDS=()
stop_all() { for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done; }
trap stop_all EXIT
