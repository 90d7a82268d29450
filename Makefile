# On Linux .NET loads [DllImport("vspdctl.dll")] as vspdctl.dll.so, found here through LD_LIBRARY_PATH.
export LD_LIBRARY_PATH := $(CURDIR)/stubs$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))
PORTS ?= COM5 COM6

.PHONY: test example

stubs/vspdctl.dll.so: stubs/vspdctl.c
	gcc -shared -fPIC -Wall -O2 -o $@ $<

test: stubs/vspdctl.dll.so
	dotnet test tests

example: stubs/vspdctl.dll.so
	dotnet run --project example -- $(PORTS)
