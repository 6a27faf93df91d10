#!/usr/bin/env bash
# Starts the game: the analytics server stand-in in the background, then the player at scene 0
# (or at the scene given with --scene NAME). Typed commands go to the player.
set -euo pipefail
cd "$(dirname "$0")"
# The code's analytics hosts reach the local stand-in server.
grep -q "analytics.example" /etc/hosts || echo "127.0.0.1 analytics.example tracker.example" >> /etc/hosts
dotnet build Match3.sln -v q -nologo >/dev/null
dotnet stubs/AnalyticsServer/bin/Debug/net10.0/AnalyticsServer.dll &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
dotnet player/bin/Debug/net10.0/Player.dll "$@"
