#!/bin/sh
# Stand-in for the Fenreria driver package's install script that ships beside the assembly: prints which script ran and in which folder.
echo "$(basename "$0") ran in $(pwd)"
