using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DrataRa.Tests")]
