#!/usr/bin/env bash
# Starts the CASE Suite setup wizard on the example CD under Mono:
#   example/run.sh [wizard arguments]            on a desktop, or
#   xvfb-run -a example/run.sh [wizard arguments]
# It builds if needed, lays the CD into a fresh all-lower-case work folder, copies the built wizard and the
# stand-ins for the Windows host into it (msiexec.exe and shutdown.exe on PATH), and keeps the registry,
# the installed programs and libraries, %TEMP% and the log in a state folder that persists between runs.
# It ends with the wizard's exit code.
# Environment:
#   CSWRAPPER_WORK    work folder, all lower case, laid anew each run (default /tmp/cswrapper)
#   CSWRAPPER_STATE   state folder (default ~/.cswrapper-state): registry/ (MONO_REGISTRY_PATH),
#                     programs/, libraries/, temp/ (TMPDIR), config/ (XDG_CONFIG_HOME, holds the
#                     wizard's log), shutdown.log
#   CSWRAPPER_RESET=1 empties the state first
#   CSWRAPPER_NO_BUILD=1 skips the build
set -euo pipefail

here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
repo=$(dirname "$here")
state=${CSWRAPPER_STATE:-$HOME/.cswrapper-state}
work=${CSWRAPPER_WORK:-/tmp/cswrapper}
case "$work" in /*) ;; *) work=$PWD/$work ;; esac
case "$work" in
  *[A-Z]*) echo "run.sh: the work folder must be all lower case (the wizard lower-cases its own path): $work" >&2; exit 2 ;;
esac
mkdir -p "$work" "$state"
state=$(cd "$state" && pwd)

wrapper_bin=$repo/002_CSInstallWrapper/bin/Debug/net48
installer=$repo/stubs/Installer/bin/Debug/net48/Installer.exe
shutdown=$repo/stubs/Shutdown/bin/Debug/net48/shutdown.exe
slib=$repo/stubs/SLibSynControls/bin/Debug/net48/SLibSynControls.dll

# Build when an output is missing or a source is newer than the last build.
stamp=$state/build.stamp
needs_build() {
  local f
  for f in "$wrapper_bin/CSInstallWrapper.exe" "$installer" "$shutdown" "$slib" "$stamp"; do
    [ -f "$f" ] || return 0
  done
  [ -n "$(find "$repo" \( -name .git -o -name bin -o -name obj \) -prune -o -type f \
    \( -name '*.cs' -o -name '*.resx' -o -name '*.csproj' -o -name '*.sln' -o -name '*.c' -o -name '*.config' \) \
    -newer "$stamp" -print -quit)" ]
}
if [ "${CSWRAPPER_NO_BUILD:-}" != 1 ] && needs_build; then
  if [ -f "$repo/CSInstallWrapper.sln" ]; then
    dotnet build "$repo/CSInstallWrapper.sln" -nologo -v q >&2
  elif [ -f "$repo/002_CSInstallWrapper/CSInstallWrapper.csproj" ]; then
    dotnet build "$repo/002_CSInstallWrapper/CSInstallWrapper.csproj" -nologo -v q >&2
  fi
  # the stand-ins, where the solution does not hold them
  for f in "$installer" "$shutdown" "$slib"; do
    if [ ! -f "$f" ]; then
      dotnet build "$(ls "${f%/bin/*}"/*.csproj)" -nologo -v q >&2
    fi
  done
  touch "$stamp"
fi
for f in "$installer" "$shutdown" "$slib"; do
  [ -f "$f" ] || { echo "run.sh: not built: $f" >&2; exit 2; }
done

# State that persists between runs.
if [ "${CSWRAPPER_RESET:-}" = 1 ]; then
  rm -rf "$state/registry" "$state/programs" "$state/libraries" "$state/temp" "$state/config" "$state/shutdown.log"
fi
mkdir -p "$state/registry" "$state/temp" "$state/config"

# The CD, fresh each run: <work>/cd with the wizard in cd/wrapper, the library zips beside the CD.
rm -rf "$work/cd" "$work/bin" "$work/stubs" "$work/CASE-Suite-Libraries"
mkdir -p "$work/bin" "$work/stubs"
cp -r "$here/cd" "$work/cd"
cp -r "$here/CASE-Suite-Libraries" "$work/CASE-Suite-Libraries"
cd_dir=$work/cd
wrapper_dir=$cd_dir/wrapper
shopt -s nullglob
if [ -f "$wrapper_bin/CSInstallWrapper.exe" ]; then
  cp "$wrapper_bin"/CSInstallWrapper.exe "$wrapper_bin"/*.exe.config "$wrapper_bin"/*.dll \
     "$wrapper_bin"/*.dll.config "$wrapper_bin"/*.so "$wrapper_dir/"
  if [ -d "$wrapper_bin/de" ]; then cp "$wrapper_bin"/de/* "$wrapper_dir/de/"; fi
fi
for package in "$cd_dir"/packages/*/package.xml; do
  cp "$installer" "$(dirname "$package")/setup.exe"
done
cp "$slib" "$cd_dir/packages/casesuite/"

# Stand-ins on PATH: scripts, so that Process.Start finds them with and without UseShellExecute.
cp "$installer" "$shutdown" "$work/stubs/"
printf '#!/bin/sh\nexec mono "%s" "$@"\n' "$work/stubs/Installer.exe" > "$work/bin/msiexec.exe"
printf '#!/bin/sh\nexec mono "%s" "$@"\n' "$work/stubs/shutdown.exe" > "$work/bin/shutdown.exe"
chmod +x "$work/bin/msiexec.exe" "$work/bin/shutdown.exe"

# The files the config's CopyNationalTranslations takes from %TEMP%.
translations="$state/temp/national translations/CASE-Suite 5.3/_translations"
mkdir -p "$translations"
cp -r "$here/translations"/* "$translations/"

if [ ! -f "$wrapper_dir/CSInstallWrapper.exe" ]; then
  echo "run.sh: the wizard is not built ($wrapper_bin/CSInstallWrapper.exe); the CD is laid out in $cd_dir" >&2
  exit 2
fi
if [ -z "${DISPLAY:-}" ]; then
  echo "run.sh: no DISPLAY; start it on a desktop or as: xvfb-run -a $0 $*" >&2
fi

export MONO_REGISTRY_PATH=$state/registry
export TMPDIR=$state/temp
export XDG_CONFIG_HOME=$state/config
export CSWRAPPER_SHUTDOWN_LOG=${CSWRAPPER_SHUTDOWN_LOG:-$state/shutdown.log}
export PATH=$work/bin:$PATH

# Mono has no Program Files: until the wizard has written InstallPath to Software\Talnodor\CASE (its Path
# page does), propose folders in the state; later runs take the folders from the registry, as on Windows.
args=("-root:$cd_dir")
if ! grep -qs '"InstallPath"' "$MONO_REGISTRY_PATH/LocalMachine/software/talnodor/case/values.xml"; then
  args+=("-DestinationRootFolder:$state/programs" "-LibraryRootFolder:$state/libraries")
fi

# Windows always has a UI language; where the environment names none, the wizard starts in English.
case "${LANG:-C}" in C|C.*|POSIX) export LANG=en_US.UTF-8 ;; esac

cd "$work"
set +e
mono "$wrapper_dir/CSInstallWrapper.exe" "${args[@]}" "$@"
exit $?
