/*
 * Describes marker placement patterns. Each pattern holds a position-computing delegate, an
 * optional placing delegate, an auto replace flag and a display name, and the small subclasses
 * wire these to the static methods of McsGetMarkerPositionMethods and McsSetMarkerPositionMethods.
 * A caller gets the delegates back as object through GetGetPosMethod and GetPlaceMethod and has to
 * test their type before invoking them. Display names come from localized resources. The round
 * patterns pair their positions with the room placing method and turn auto replace off, while the
 * contour and line patterns leave the placing delegate unset.
 */
using System;
using System.Collections.Generic;

using Renlelia.Properties;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    ///  Класс определяющий шаблон расстановки маркеров, и определенный метод получения координат  
    /// </summary>
    public class McsMarkerPlacingPattern : IMcsMarkerPlacingPattern
    {
        /// <summary>
        /// Accepts any objects. A getter or setter that is not one of the recognised delegate types
        /// is still stored, but is later read back as null. The two parameter lists stay null.
        /// </summary>
        public McsMarkerPlacingPattern(Object getPos, Object setPos, bool autoReplaceIfPossible, string name)
        {
            _getPos = getPos;
            _setPos = setPos;
            _autoReplaceIfPossible = autoReplaceIfPossible;
            _name = name;
        }
    }

    /// <summary>
    /// Класс определяющий шаблон расстановки маркеров, и определенный метод получения координат  
    /// </summary>
    public class IMcsMarkerPlacingPattern
    {
        protected Object _getPos;
        protected Object _setPos;
        protected bool _autoReplaceIfPossible;
        protected string _name;
        /// <summary>
        /// Both parameter lists are null until a caller assigns them; nothing in these classes
        /// fills them.
        /// </summary>
        protected List<Object> _placingParameters;
        protected List<Object> _getPosParameters;

        public List<Object> PlacingParameters
        {
            get
            {
                return _placingParameters;
            }
            set
            {
                _placingParameters = value;
            }
        }

        public List<Object> GetPosParameters
        {
            get
            {
                return _getPosParameters;
            }
            set
            {
                _getPosParameters = value;
            }
        }


        public bool AutoReplaceIfPossible
        {
            get
            {
                return _autoReplaceIfPossible;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Returns the stored getter only when it is one of four delegate types, checked in order.
        /// Otherwise it returns null, including when no getter was ever set.
        /// </summary>
        public Object GetGetPosMethod()
        {
            
            if (_getPos is GetMarkersPosInCurObj)
                return _getPos as GetMarkersPosInCurObj;
            if (_getPos is GetMarkersPosInCurObj_Adv)
                return _getPos as GetMarkersPosInCurObj_Adv;
            if (_getPos is GetMarkersPosInObjects)
                return _getPos as GetMarkersPosInObjects;
            if (_getPos is GetMarkersPosInObjects_Adv)
                return _getPos as GetMarkersPosInObjects_Adv;
            return null;
        }

        /// <summary>
        /// Works the same way for the placer, with two accepted types. The contour, line and simple
        /// line patterns never set _setPos, so they yield null here.
        /// </summary>
        public Object GetPlaceMethod()
        {
            if (_setPos is PlaceMarkers)
                return _setPos as PlaceMarkers;
            if (_setPos is PlaceMarkers_Adv)
                return _setPos as PlaceMarkers_Adv;
            return null;
        }
    }

    /// <summary>
    ///  Расстановка маркеров по контуру
    /// </summary>
	class McsContourPlacer : IMcsMarkerPlacingPattern
    {
        public McsContourPlacer()
        {
            _getPos = new GetMarkersPosInCurObj(McsGetMarkerPositionMethods.GetContourMarkersAlignment);
            _autoReplaceIfPossible = true;
            _name = Resources.ContourMarkersPlacing;
        }
    }

     /// <summary>
    ///  Расстановка маркеров по линии
    /// </summary>
	class McsLinePlacer : IMcsMarkerPlacingPattern
    {
        public McsLinePlacer()
        {
            _getPos = new GetMarkersPosInCurObj(McsGetMarkerPositionMethods.GetLineMarkersAlignment);
            _autoReplaceIfPossible = true;
            _name = Resources.LineMarkersPlacing;
        }
    }

     /// <summary>
    ///  Расстановка маркеров по кругу
    /// </summary>
	class McsRoundPlacer : IMcsMarkerPlacingPattern
    {
        public McsRoundPlacer()
        {
            _getPos = new GetMarkersPosInCurObj(McsGetMarkerPositionMethods.GetRoundMarkersAlignment);
            // The round patterns place through RoomMarkersPlacing, which can reposition markers
            // further when the target is a room.
            _setPos = new PlaceMarkers_Adv(McsSetMarkerPositionMethods.RoomMarkersPlacing);
            _autoReplaceIfPossible = false;
            _name = Resources.RoundMarkersPlacing;
        }
    }

     /// <summary>
    ///  Упрощённая расстановка маркеров по линии
    /// </summary>
	class McsSimpleLinePlacer : IMcsMarkerPlacingPattern
    {
        public McsSimpleLinePlacer()
        {
            _getPos = new GetMarkersPosInCurObj(McsGetMarkerPositionMethods.GetSimpleLineMarkersAlignment);
            _autoReplaceIfPossible = true;
            _name = Resources.SimpleLineMarkersPlacing;
        }
    }

     /// <summary>
    ///  Упрощённая расстановка маркеров по кругу
    /// </summary>
    class McsSimpleRoundPlacer : IMcsMarkerPlacingPattern
    {
        public McsSimpleRoundPlacer()
        {
            _getPos = new GetMarkersPosInCurObj(McsGetMarkerPositionMethods.GetSimpleRoundMarkersAlignment);
            _setPos = new PlaceMarkers_Adv(McsSetMarkerPositionMethods.RoomMarkersPlacing);
            _autoReplaceIfPossible = false;
            _name = Resources.SimpleRoundMarkersPlacing;
        }
    }
}
