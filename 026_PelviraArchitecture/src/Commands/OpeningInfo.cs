/*
 * Turns a drawing object into a flat record describing one window or door, or returns null for
 * anything else. Create resolves the object id to an entity, accepts it only if its class id is
 * the window or door type, then copies named properties from its database entity into string
 * fields. Validate then trims the grouping fields and fills blanks with a placeholder. Any
 * exception during reading also gives null.
 */
using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using System.Windows.Forms;
using Pelvira.Architecture;
using System.Security.Authentication.ExtendedProtection;
using Pelvira.Architecture.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Pelvira.Architecture.Commands
{
    sealed class OpeningInfo
    {
        public Guid OpeningGuid;

        public string OpeningPosition;

        public string OpeningMark;

        public string OpeningName;

        public string OpeningType;

        public string FloorName;

        public string FrontName;

        public string OpeningDescription;

        public string OpeningMass;

        public bool OpeningIsWindow;

        public static OpeningInfo Create(McObjectId objectId)
        {
            if (objectId.IsNull)
                return null;

            var entity = objectId.GetObjectOfType<McEntity>();
            if (entity == null)
                return null;

            bool isWindow = false;

            // The assignment inside the condition stores whether the entity is a window. A door
            // passes with isWindow false, and any other class returns null.
            if (!(isWindow = entity.ClassID == McPTWindow.TypeID) && entity.ClassID != McPTDoor.TypeID)
                return null;

            try
            {
                var dbEntity = entity.DbEntity;
                if (dbEntity == null)
                    return null;

                // Every property except mass is read by direct index. Mass goes through GetValueEx
                // with an empty-string default, so a missing mass yields an empty field rather
                // than an exception.
                var res = new OpeningInfo()
                {
                    OpeningGuid = dbEntity.ID.ToGuid(),
                    OpeningPosition = Util.ObjectToString(dbEntity.ObjectProperties["sPosition"]),
                    OpeningMark = Util.ObjectToString(dbEntity.ObjectProperties["sStandart"]),
                    OpeningName = Util.ObjectToString(dbEntity.ObjectProperties["sDesignation"]),
                    OpeningType = Util.ObjectToString(dbEntity.ObjectProperties["sFillType"]),
                    FrontName = Util.ObjectToString(dbEntity.ObjectProperties["Facade"]),
                    FloorName = Util.ObjectToString(dbEntity.ObjectProperties["Floor"]),
                    OpeningDescription = Util.ObjectToString(dbEntity.ObjectProperties["sNote"]),
                    OpeningMass = Util.ObjectToString(dbEntity.ObjectProperties.GetValueEx("massa", string.Empty)),
                    OpeningIsWindow = isWindow
                };

                // This runs after every field is assigned, because it rewrites the fields that
                // were just read.
                res.Validate();

                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only front, floor and position are normalized. For example, a floor of "  " trims to
        /// empty and becomes NotDefined. Name, mark, type, description and mass are kept as read.
        /// </summary>
        private void Validate()
        {
            FrontName = FrontName.Trim();

            FloorName = FloorName.Trim();

            OpeningPosition = OpeningPosition.Trim();

            if (string.IsNullOrEmpty(FrontName))
                FrontName = OpeningsSpecificationResources.NotDefined;

            if (string.IsNullOrEmpty(FloorName))
                FloorName = OpeningsSpecificationResources.NotDefined;

            if (string.IsNullOrEmpty(OpeningPosition))
                OpeningPosition = OpeningsSpecificationResources.NotDefined;
        }
    }
}
