#!/bin/sh
# Builds the PlxApi631 stand-in (see plxstub.c): sh build.sh [output, default ./libPlxApi631.so]
cd "$(dirname "$0")" && exec gcc -O2 -Wall -shared -fPIC -o "${1:-libPlxApi631.so}" plxstub.c x200.c al1g.c al4108.c al8xgt.c
