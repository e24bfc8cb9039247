#!/usr/bin/env bash
# 启动平台: 在 out/run/ 里扮演一台装有宿主替身 (Revit 2019, 在 out/Revit 2019/) 的 Windows 机器,
# 宿主已运行过一次 (有它的漫游目录 /Users/<用户>/AppData/Roaming/Autodesk/Revit/Autodesk Revit 2019),
# 然后打开启动平台 out/DorveVik.exe。参数 --no-host: 不登记宿主。
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all MONO_REGISTRY_PATH="$PWD/out/run/registry" WINDIR=/Windows PATH="$PWD/out:$PATH"
mkdir -p /Windows/Fonts out/run/ProgramData/Autodesk/Revit/Addins/2019
{
  echo '[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders]'
  echo "\"Common AppData\"=\"$PWD/out/run/ProgramData\""
  echo '[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion]'
  echo '"SystemRoot"="/Windows"'
  if [ "${1:-}" != "--no-host" ]; then
    echo '[HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\Revit\Autodesk Revit 2019\REVIT-05:0804]'
    echo '"ProductName"="Autodesk Revit 2019"'
    echo "\"InstallationLocation\"=\"$PWD/out/Revit 2019/\""
    mkdir -p "/Users/${USER:-$(id -un)}/AppData/Roaming/Autodesk/Revit/Autodesk Revit 2019"
  fi
} > out/run/machine.reg
regedit /s out/run/machine.reg
exec mono out/DorveVik.exe
