#!/bin/sh
# Builds the native stand-ins (stubs/msc4asr, stubs/winmm) into stubs/bin.
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -DMODELDIR="\"$(pkg-config --variable=modeldir pocketsphinx)\"" \
    -o bin/libmsc4asr.so msc4asr/msc4asr.c $(pkg-config --cflags --libs pocketsphinx)
gcc -shared -fPIC -O2 -o bin/libwinmm.so winmm/winmm.c -lpthread
