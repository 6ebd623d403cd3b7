// Stands in for the missing AssemblyInfo of the core (GenerateAssemblyInfo is false): the module
// SingleFeederDB reads the core's internal Properties.Resources.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SingleFeederDB")]
