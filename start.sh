#!/bin/bash
# Starts the card-payment service the way it runs in use, with the stand-ins from stubs/:
# a private dbus-daemon, the service broker, the fiscal printer and the payment terminal, then
# DaltaFen.ObveFen.Cli.exe under a virtual X display. Stops what it started when the program ends.
# Run after the build (see README). RUN_DIR (default ./run) holds the config, logs, data and receipts.
set -eu
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN_DIR="${RUN_DIR:-$ROOT/run}"
PORT=62501   # the terminal port in 018/MoneyCollectorControllerSettings.xml
CLI="$ROOT/DaltaFen.ObveFen.Cli/bin/Debug"
mkdir -p "$RUN_DIR/config/ObveFen" "$RUN_DIR/logs" "$RUN_DIR/data/ObveFen"
cd "$RUN_DIR"
PIDS=()
cleanup() { kill "${PIDS[@]}" 2>/dev/null || true; kill "$DBUS_PID" 2>/dev/null || true; }
trap cleanup EXIT INT TERM

eval "$(dbus-daemon --session --fork --print-address=1 --print-pid=1 | { read -r a; read -r p; echo "export DBUS_SESSION_BUS_ADDRESS='$a'; DBUS_PID=$p"; })"
echo "bus: $DBUS_SESSION_BUS_ADDRESS"

wait_line() { for _ in $(seq 100); do grep -q "$2" "$1" 2>/dev/null && return 0; sleep 0.2; done; echo "timed out: $1" >&2; return 1; }
mono "$ROOT/stubs/ServiceBroker/bin/Debug/ServiceBroker.exe" > logs/broker.out 2>&1 & PIDS+=($!)
wait_line logs/broker.out "ready"
mono "$ROOT/stubs/FiscalPrinter/bin/Debug/FiscalPrinter.exe" receipts.txt > logs/printer.out 2>&1 & PIDS+=($!)
mono "$ROOT/stubs/Terminal/bin/Debug/Terminal.exe" "$PORT" logs/terminal.log > logs/terminal.out 2>&1 & PIDS+=($!)
wait_line logs/printer.out "ready"
wait_line logs/terminal.out "ready"

# the Product.* names hold dots, which /bin/sh (xvfb-run) drops, so env sets them inside it
xvfb-run -a env "Product.ConfigsPath=$RUN_DIR/config" "Product.LogsPath=$RUN_DIR/logs" "Product.DataPath=$RUN_DIR/data" \
    mono "$CLI/DaltaFen.ObveFen.Cli.exe"
