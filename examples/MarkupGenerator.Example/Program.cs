using MarkupGenerator.Core;
using Serilog;

// Usage: dotnet run --project examples/MarkupGenerator.Example -- <srcDir> <contentDir> [--parallel]
var logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

new MdGenerator(logger).Generate(args[0], args[1], args.Contains("--parallel"));
