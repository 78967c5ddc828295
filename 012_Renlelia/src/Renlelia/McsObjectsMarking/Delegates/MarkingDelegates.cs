using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>The positions of an object's markers.</summary>
    public delegate List<AnnotationPos> GetMarkersPosInCurObj(McDbEntity objEntity, List<McAnnotation> markers);

    /// <summary>The positions of an object's markers, by the parameters of the placing pattern.</summary>
    public delegate List<AnnotationPos> GetMarkersPosInCurObj_Adv(McDbEntity objEntity, List<McAnnotation> markers, List<object> parameters);

    /// <summary>The positions of the markers of each object, all objects seen together.</summary>
    public delegate List<List<AnnotationPos>> GetMarkersPosInObjects(List<ObjWithAnnotations> objWithAnnotations, IMcsMarkingService service);

    /// <summary>The positions of the markers of each object, all objects seen together, by the parameters of the placing pattern.</summary>
    public delegate List<List<AnnotationPos>> GetMarkersPosInObjects_Adv(List<ObjWithAnnotations> objWithAnnotations, List<object> parameters, IMcsMarkingService service);

    /// <summary>Places an object's markers at their positions; true when one is placed.</summary>
    public delegate bool PlaceMarkers(List<AnnotationPos> markersPositions, McDbEntity objectEntity, List<McAnnotation> markers);

    /// <summary>Places an object's markers at their positions by the parameters of the placing pattern; true when one is placed.</summary>
    public delegate bool PlaceMarkers_Adv(List<AnnotationPos> markersPositions, McDbEntity objectEntity, List<McAnnotation> markers, List<object> parameters);
}
