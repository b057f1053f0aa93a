# Builds GalneNor and every stand-in into out/ (README); `make test` also runs the tests.
OUT = $(CURDIR)/out

all:
	dotnet build 002_GalneNor/GalneNor.csproj -c Release -o $(OUT)
	gcc -shared -fPIC -O2 -o $(OUT)/hid.dll stubs/hub.c
	ln -sf hid.dll $(OUT)/setupapi.dll
	ln -sf hid.dll $(OUT)/kernel32.dll
	install -m 755 stubs/st_devcon $(OUT)/st_devcon_x64.exe

# Runs the tests with the net48 xunit console runner of the NuGet package the test project uses.
test: all
	dotnet build tests/Tests.csproj -c Release -o $(OUT)/tests
	mono $$(find $${NUGET_PACKAGES:-$$HOME/.nuget/packages}/xunit.runner.console/2.9.3 -path '*net48/xunit.console.exe') $(OUT)/tests/GalneNor.Tests.dll $(TESTFLAGS)

.PHONY: all test
