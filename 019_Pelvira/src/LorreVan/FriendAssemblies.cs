using System.Runtime.CompilerServices;

// The architecture plug-in's IFC viewer, import and export read a model's geometry and relations
// (Model.GeometryAccessor, RelationHelper, Location.TransformBy, the proxy objects' constructor,
// the structure writer of the BIM importer).
[assembly: InternalsVisibleTo("PelviraArchitecture")]
