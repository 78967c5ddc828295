using System.Runtime.CompilerServices;

// The tests of the plug-in check its node storage, transactions, version upgrader and IFC import,
// which are internal.
[assembly: InternalsVisibleTo("Architecture.Tests")]
