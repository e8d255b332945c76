#!/usr/bin/env bash
# Starts the game here: builds it, starts the score-server stand-in on loopback and runs the example
# with the game's score requests sent to that stand-in through http_proxy. The player's commands come
# from the file named as the argument, or from standard input.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
port=${SCORE_PORT:-18765}
dotnet build "$root/example/Example.csproj" -nologo -v q >/dev/null
dotnet build "$root/stubs/ScoreServer/ScoreServer.csproj" -nologo -v q >/dev/null
dotnet "$root/stubs/ScoreServer/bin/Debug/net10.0/ScoreServer.dll" "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet "$root/example/bin/Debug/net10.0/Example.dll" "$@"
