#!/usr/bin/env bash
# Starts the plug-in: builds, starts the Ixtano services stand-in with the sample data, puts the sample
# IxtanoConfig.xml (or the one given as the first argument) beside the plug-in, runs it in the iikoFront
# stand-in until Enter or the end of input, then stops the services stand-in.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build --nologo -v q -clp:"ErrorsOnly;NoSummary" Backend.slnx
data=stubs/IxtanoServices
plugin=src/IxtanoPlugin/bin/Debug/net48
cp "${1:-$data/IxtanoConfig.xml}" $plugin/IxtanoConfig.xml
mono $data/bin/Debug/net48/IxtanoServices.exe 5080 $data/products.json $data/organizations.json menu-token organization-token &
server=$!
trap 'kill $server' EXIT
sleep 1
mono stubs/Resto.Front.Api/bin/Debug/net48/Resto.Front.Api.exe $plugin/IxtanoPlugin.dll
