using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ValneviaFHIRShared")]
