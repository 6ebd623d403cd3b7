// The tests reach the internal classes of the parts (017: CommandIO, TcpListenerWrapper, the C++ code generator).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SingleFeeder.Tests")]
