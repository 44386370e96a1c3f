#!/usr/bin/env bash
# Builds the service and runs it here under mono-service with the stand-ins of stubs/: the
# firmware is the file that BRIVERIA_DEVICE names, and the registry is a scratch copy of
# stubs/registry (the key as the product's setup leaves it) in the folder MONO_REGISTRY_PATH names.
set -euo pipefail
cd "$(dirname "$0")"
: "${BRIVERIA_DEVICE:?name the device file, e.g. BRIVERIA_DEVICE=/tmp/briveria-device}"
export BRIVERIA_DEVICE MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-/tmp/briveria-registry}"
export MONO_TRACE_LISTENER=Console.Out MONO_IOMAP=all
dotnet build PelraRo/src -nologo -v q
mkdir -p "$MONO_REGISTRY_PATH" && cp -rn stubs/registry/. "$MONO_REGISTRY_PATH"
echo "Registry: $MONO_REGISTRY_PATH  Device: $BRIVERIA_DEVICE"
exec mono-service --no-daemon -l:"$MONO_REGISTRY_PATH/PelraRo.lock" PelraRo/src/bin/Debug/net48/PelraRo.exe
