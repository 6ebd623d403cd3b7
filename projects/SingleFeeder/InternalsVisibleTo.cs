// The tests reach the internal classes of the parts (017: CommandIO, TcpListenerWrapper, the C++ code generator);
// the database module reads the core's internal Properties.Resources (014 CategoryCommands, OtherSharedCommands);
// the main program exports a stored book through the internal IDMLMainInterface and XLIFFMainInterface.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SingleFeeder.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SingleFeederDB")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SingleFeeder")]
