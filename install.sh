#!/usr/bin/env bash
# Installs what the build and the 32-bit run need on a fresh Debian machine (arm64 or amd64):
# the 32-bit C cross compiler for stubs/, the class libraries of Debian's Mono, and a 32-bit
# mono-sgen unpacked into .mono32/ with a Mono config that points into it.
set -euo pipefail
cd "$(dirname "$0")"
case "$(dpkg --print-architecture)" in
  arm64) a=armhf; cc=gcc-arm-linux-gnueabihf ;;
  amd64) a=i386; cc=gcc-i686-linux-gnu ;;
  *) echo "install: unsupported machine"; exit 1 ;;
esac
if [ ! -x .mono32/usr/bin/mono-sgen ] || ! command -v "${cc#gcc-}-gcc" >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  dpkg --add-architecture "$a"
  apt-get update -qq
  apt-get install -y -qq mono-runtime libmono-system-runtime4.0-cil "$cc" "libc6:$a" "zlib1g:$a" "libgssapi-krb5-2:$a" >/dev/null
  rm -rf .mono32 && mkdir -p .mono32/deb
  (cd .mono32/deb && apt-get download -qq "mono-runtime-sgen:$a" "mono-runtime-common:$a")
  for d in .mono32/deb/*.deb; do dpkg -x "$d" .mono32; done
fi
m=$(pwd)/.mono32
sed -e "s#target=\"[^\"]*libmono-native[^\"]*\"#target=\"$(ls $m/usr/lib/libmono-native.so* | head -1)\"#" \
    -e "s#target=\"[^\"]*libMonoPosixHelper[^\"]*\"#target=\"$(ls $m/usr/lib/libMonoPosixHelper.so* 2>/dev/null | head -1)\"#" \
    $m/etc/mono/config > $m/config
echo "install: 32-bit mono at $m/usr/bin/mono-sgen ($a)"
