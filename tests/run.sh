#!/usr/bin/env bash
# Builds both projects, then runs the Civil 3D stand-in on the subassembly, each case in a fresh folder.
set -u
cd "$(dirname "$0")/.."
dotnet build -v q src >/dev/null && dotnet build -v q stubs/Civil3D >/dev/null || { echo "build failed"; exit 1; }
name=d845beab2fc745dcaf7eae6e3460150d
filled="RStO12_Tafel_1_Zeile_2_2_V2020, $name.xaml, 13.0.613.0"
passed=0 failed=0

fresh() {
  dir=$(mktemp -d)
  cp -r stubs/Civil3D/bin/Debug/net48 "$dir/host"
  mkdir "$dir/sub" && cp src/bin/Debug/net48/$name.dll "$dir/sub"
  template=$dir/host/ProxyDllTemplate.tpl
}
host() { mono "$dir/host/Civil3D.exe" "$dir/sub/$name.dll" "$@" >"$dir/out" 2>"$dir/err"; }
says() { grep -qxF "$1" "$dir/out"; }

first_use_compiles_the_proxy() {
  fresh && host Draw && says "Draw: $filled" && [ -f "$dir/sub/${name}_Proxy.dll" ]
}
other_methods_reach_the_proxy() {
  fresh && host GetLogicalNames GetInputParameters GetOutputParameters &&
    says "GetLogicalNames: $filled" && says "GetInputParameters: $filled" && says "GetOutputParameters: $filled"
}
only_a_newer_template_rebuilds_the_proxy() {
  fresh && host Draw || return 1
  sed -i 's/method + ": /method + " (changed): /' "$template"
  touch -d '1 hour ago' "$template" && host Draw && says "Draw: $filled" || return 1
  touch -d '1 hour' "$template" && host Draw && says "Draw (changed): $filled" || return 1
  rm "$template" && host Draw && says "Draw (changed): $filled"
}
compile_error_reaches_the_host() {
  fresh && echo 'not C#' >"$template"
  host Draw; [ $? = 1 ] && grep -qF "Failed to compile assembly from source!" "$dir/err"
}
proxy_without_the_class_fails_on_first_call() {
  fresh && cp "$dir/host/Civil3D.exe" "$dir/sub/${name}_Proxy.dll"
  host Draw; [ $? = 1 ] && grep -qF "Object reference not set" "$dir/err"
}

for test in first_use_compiles_the_proxy other_methods_reach_the_proxy only_a_newer_template_rebuilds_the_proxy \
    compile_error_reaches_the_host proxy_without_the_class_fails_on_first_call; do
  if $test; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $test"; cat "$dir/out" "$dir/err"; fi
  rm -rf "$dir"
done
echo "$passed passed, $failed failed"
[ $failed = 0 ]
