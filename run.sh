#!/usr/bin/env bash
# Builds the programs and their stand-ins, lays out a stand-in game folder and the module's store,
# and runs the tests or starts a program there.
#   ./run.sh test                 build, make and serve the store, run the tests
#   ./run.sh updater [command]    start ValdeDor.exe with a command (none, /build [dir], /update,
#                                 /track_updates, /install_keyfile) in build/game, the store running
#   ./run.sh launcher             start MbLauncher.exe in build/game
#   ./run.sh layout DIR           lay out a stand-in game folder in DIR (used by the tests)
#   ./run.sh store                make the store anew from a newer copy of the game (used by the tests)
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
module=Gartefen_Battle_Time
export MONO_IOMAP=all
preload=LD_PRELOAD=$top/build/libMoveFileEx.so

build() {
  dotnet build ValdeDor.slnx -nologo -v q
  gcc -shared -fPIC -O2 -o build/libMoveFileEx.so stubs/MoveFileEx/MoveFileEx.c
  # Windows names a process after its executable, and the updater counts its instances by that
  # name: a copy of mono named ValdeDor runs it so that it is found under that name here too.
  cp -u "$(readlink -f "$(command -v mono)")" build/ValdeDor
}

# The stand-in game from stubs/ with the built updater, launcher and loader in the module's Bin.
layout() {
  rm -rf "$1"
  cp -r stubs/game "$1"
  install_programs "$1"
}

# Puts the built binaries into the module's Bin of the game folder given.
install_programs() {
  mkdir -p "$1/Modules/$module/Bin"
  cp ValdeDor/bin/Debug/net48/{ValdeDor.exe,ComponentFactory.Krypton.Toolkit.dll,ProgressODoom.dll} \
     MbLauncher/bin/Debug/net48/MbLauncher.exe stubs/WSELoader/bin/Debug/net48/WSELoader.exe \
     "$1/Modules/$module/Bin/"
}

# The store, made by /build in a newer copy of the game: module.ini at version 2, a file the game
# lacks, and one of the updater's own files. The FTP root holds the state and Update/<the game's
# files>, the HTTP root battletime/<the summary>.
store() {
  layout build/newer
  sed -i 's/module_version = 1/module_version = 2/' "build/newer/Modules/$module/module.ini"
  echo "str_new_troop Sergeant" > "build/newer/Modules/$module/new_troops.txt"
  echo "server launcher, version 2" > "build/newer/Modules/$module/Bin/MbServerLauncher.exe"
  rm -rf store && mkdir -p store/ftp/Update store/http/battletime
  mono "build/newer/Modules/$module/Bin/ValdeDor.exe" /build "$top/store/ftp"
  cp -r build/newer/. store/ftp/Update/
  cp "store/ftp/$module-Summary.xml" store/http/battletime/
}

stop() {
  for pid in build/*.pid; do [ -f "$pid" ] && { kill "$(cat "$pid")" 2>/dev/null || true; }; rm -f "$pid"; done
}

serve() {
  grep -q "ftp.modstore.example" /etc/hosts || { echo "Point the store's hosts at 127.0.0.1 in /etc/hosts: see README.md." >&2; exit 1; }
  stop
  /usr/bin/python3 stubs/store/ftp_server.py "$top/store/ftp" >build/ftp.log 2>&1 & echo $! > build/ftp.pid
  (cd store/http && exec /usr/bin/python3 -m http.server --bind 127.0.0.1 80) >build/http.log 2>&1 & echo $! > build/http.pid
  for _ in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/2121 && exec 4<>/dev/tcp/127.0.0.1/80) 2>/dev/null && return 0
    sleep 0.2
  done
  echo "The store didn't start: see build/ftp.log and build/http.log." >&2; exit 1
}

mkdir -p build
case "${1:-}" in
  test) build; store; serve; trap stop EXIT; env "$preload" xvfb-run -a dotnet test ValdeDor.slnx --no-build -nologo ;;
  updater) build; [ -d build/game ] || layout build/game; install_programs build/game; store; serve; shift
    env "$preload" build/ValdeDor "build/game/Modules/$module/Bin/ValdeDor.exe" "$@" ;;
  launcher) build; [ -d build/game ] || layout build/game; install_programs build/game; mono "build/game/Modules/$module/Bin/MbLauncher.exe" ;;
  layout) layout "$2" ;;
  store) store ;;
  *) sed -n '2,10p' "$0"; exit 2 ;;
esac
