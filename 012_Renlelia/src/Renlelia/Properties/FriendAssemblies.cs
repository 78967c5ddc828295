using System.Runtime.CompilerServices;

// The architecture plug-in uses renlelia's room forms and their pieces, some of them internal:
// the equipment list (ListOfEquipment), the finishing of rooms (GarnitureInfo) and the object
// information of the room forms (ObjectInfo, compiled here by path).
[assembly: InternalsVisibleTo("PelviraArchitecture")]
