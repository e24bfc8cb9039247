#!/usr/bin/env bash
# 构建全部并运行测试 (README 与 .ci/run 调用); 最后一行: N passed, N failed
set -uo pipefail
cd "$(dirname "$0")/.."
# TG_NO_BUILD=1: 只跑测试 (已构建时)
[ -n "${TG_NO_BUILD:-}" ] || dotnet build Tg.slnx -nologo -v q -clp:ErrorsOnly || exit 1
# 运行目录 (注册表、公共数据目录): 默认 out/run, TG_RUN_DIR 可另指
export TG_RUN_DIR="${TG_RUN_DIR:-$PWD/out/run}"
rm -rf "$TG_RUN_DIR" && mkdir -p "$TG_RUN_DIR"
export MONO_IOMAP=all MONO_REGISTRY_PATH="$TG_RUN_DIR/registry" WINDIR=/Windows
# 挂住的测试 (等不来的对话框) 不拖住别人: 开发时单独的运行目录限 5 分钟
limit=1800; [ "$TG_RUN_DIR" = "$PWD/out/run" ] || limit=300
timeout "$limit" xvfb-run -a mono out/tests/runner/xunit.console.exe out/tests/Tg.Tests.dll -noshadow -xml "$TG_RUN_DIR/results.xml" "$@"
rc=$?
python3 - "$TG_RUN_DIR/results.xml" <<'PY' || exit 1
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
PY
exit $rc
