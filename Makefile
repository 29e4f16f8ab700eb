# make test: builds the stand-ins, the program and the tests, and runs the tests under the 32-bit Mono.
# make run: starts the program (KEYS=file replays keys; see README).
M := $(CURDIR)/.mono32
MONO := MONO_CONFIG=$(M)/config $(M)/usr/bin/mono-sgen
CC := $(shell command -v arm-linux-gnueabihf-gcc || command -v i686-linux-gnu-gcc)
NUNIT := $(HOME)/.nuget/packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe

all: build/libhost.so build/Program.exe

build/libhost.so: $(wildcard stubs/*.c stubs/*.h)
	mkdir -p build && $(CC) -shared -fPIC -O1 -Wall -o $@ stubs/*.c -lm

build/Program.exe: $(wildcard src/*.csproj src/App.config src/*.cs)
	dotnet build src -nologo -v q -clp:NoSummary

build/Tests.dll: build/Program.exe $(wildcard tests/*.cs tests/*.csproj)
	dotnet build tests -nologo -v q -clp:NoSummary

test: build/libhost.so build/Tests.dll
	cd build && { $(MONO) $(NUNIT) Tests.dll --inprocess --noresult --labels=Before > test.log; r=$$?; cat test.log; \
	  sed -n 's/.*Test Count: [0-9]*, Passed: \([0-9]*\), Failed: \([0-9]*\).*/\1 passed, \2 failed/p' test.log; exit $$r; }

run: all
	cd data && $(MONO) ../build/Program.exe

.PHONY: all test run
