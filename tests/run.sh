#!/usr/bin/env bash
# Builds MapSimC and runs it as a user would; ends with "N passed, N failed".
cd "$(dirname "$0")/.." && dotnet build src -nologo -v q || exit 1
pass=0 fail=0
T='starttime = 0; stoptime = 1; dt = 0.25;'
D="z = 2 * x; x = integ(-x, 1); $T"
run() { out=$(printf '%s' "$1" | dotnet src/bin/Debug/net10.0/MapSimC.dll "${@:2}" 2>&1); code=$?; }
# check NAME TEXT [EXIT]: the output holds TEXT and the program exited with EXIT (0 by default)
check() {
	if [[ $out == *"$2"* && $code == ${3:-0} ]]; then pass=$((pass + 1)); else fail=$((fail + 1)); printf 'FAILED %s:\n%s\n' "$1" "$out"; fi
}

run ''; check usage 'Usage: MapSimC [options]' 1
run '' /out:foo -; check 'unknown option' 'Unrecognized option: /out:foo' 1
run '' a b c; check 'third file' 'Too much input arguments.' 1
run '' /rand:strong; check 'no input' 'No specified input.' 1

run "$D" /out:graph -
check graph $'z = (2 * x)\nx = integ(-x, 1)\nstarttime = 0\nstoptime = 1\ndt = 0.25\n------------------------------\n\n1. x\n2. starttime\n3. stoptime\n4. dt\n5. z'
run "a = b; b = a; $T" /out:graph -; check 'cycle in graph' $'3. dt\n?. a (waits for 1)\n?. b (waits for 1)'
run "a = b; b = a; $T" /out:source -; check 'cycle in source' 'Variable a cannot be resolved' 1
run "a = b; b = a; $T" -; check 'cycle in csv' 'Variable a cannot be resolved' 1

printf 'x = 1;\ny = (2 + 3;' > /tmp/mapsim-model.txt
run '' /out:graph /tmp/mapsim-model.txt; check 'error in a file' "/tmp/mapsim-model.txt(2, 11): ')' expected" 1
run $'x = 1;\ny = 2 +;' /out:graph -; check 'unexpected symbol' "Input(2, 8): Unexpected symbol ';'" 1
run 'x = f(2 3);' -; check 'comma' "Input(1, 9): ',' expected" 1
run 'x = 1 +' -; check 'end of text' 'Input(1, 8): Unexpected end of text' 1
run "x = z; $T" -; check 'undefined' 'Input(1, 5): Variable z is not defined' 1
run "x = 1; x = 2; $T" -; check 'defined twice' 'Input(1, 8): Variable x is already defined' 1
run "x = foo(1) + random(2); $T" -; check 'unknown function' 'Input(1, 5): Unknown function foo' 1
run 'starttime = 0; stoptime = 1;' -; check 'no dt' 'Input(1, 29): Variable dt is not defined' 1
run 'starttime = 0; stoptime = 1; dt = 0;' -; check 'dt of 0' 'The time step dt must be positive' 1

run "$D" /method:euler -; check euler $'\n1,0.31640625,0,1,0.25,0.6328125'
run "$D" /method:rk2 -; check rk2 $'\n1,0.3725290298461914,0,1,0.25,0.7450580596923828'
run "$D" -; check rk4 $'\n1,0.3678941994067486,0,1,0.25,0.7357883988134972'
run "x = integ(-y, 1); y = integ(x, 0); $T" /method:euler -; check 'coupled rates' $'\n0.5,0.9375,0.5,'
run "a = 2 - 3 * 1 / 3; b = -2 * 3; c = MAX(sqrt(4), pow(2, 3)); $T" -; check 'precedence and functions' $'\n0,1,-6,8,'
run "r = random(); $T" /rand:strong -
out=$(awk -F, 'NR > 1 && $2 >= 0 && $2 < 1 { seen[$2] } END { print length(seen) }' <<< "$out"); check 'strong randomness' 5
run "$D" - /tmp/mapsim.csv; out=$(cat /tmp/mapsim.csv); check 'output file' $'\xef\xbb\xbftime,x,starttime,stoptime,dt,z\n0,1,0,1,0.25,2'

run "x = integ(-y, 1); y = integ(x, 0); s = sin(x) + random(); $T" /out:source -; out=$(tr -s ' \n' ' ' <<< "$out")
check 'euler step in source' 'double[] rates = new double[] { (0D - y), x}; x = (x + (dt * rates[0])); y = (y + (dt * rates[1])); s = (System.Math.Sin(x) + random.NextDouble());'

echo "$pass passed, $fail failed"
[ $fail = 0 ]
