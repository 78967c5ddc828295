/*
 * Holds a fixed table of rules that decides which placement joints link a pair of wrapped objects.
 * Rules are grouped by the type and role of the first object, the owner. Inside a group, each rule
 * tests the type and role of the second object; when it matches, it runs a handler that appends
 * joints to a shared list. The static AddJoints walks the groups in table order, and each group
 * walks its rules in table order, so the order sets precedence wherever a group is exclusive. The
 * table is built once, in the type initializer, after the type fields it refers to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Renlelia.PlacingService.Wrappers;
using Renlelia.PlacingService.Joints;

namespace Renlelia.PlacingService
{
    internal static class JointRules
    {
        /// <summary>
        /// A group of rules that applies when the first object's avatar is of OwnerType and its
        /// role fits Role. The Add method and IEnumerable let the table below fill groups with
        /// collection initializer syntax.
        /// </summary>
        public sealed class _RulesGroup : IEnumerable<_Rule>
        {
            public Type OwnerType { get; private set; }
            public EntityRole Role { get; private set; }
            /// <summary>
            /// When true, the group stops after its first matching rule. The static AddJoints also
            /// stops scanning groups once such a group has run a handler.
            /// </summary>
            public bool Exclusive { get; private set; }
            private List<_Rule> rules = new List<_Rule>();

            /// <summary>
            /// Constructors that omit exclusive or role leave them at their type defaults: false
            /// and default(EntityRole).
            /// </summary>
            public _RulesGroup(Type markType)
            {
                OwnerType = markType;
            }
            public _RulesGroup(Type markType, bool exclusive)
            {
                OwnerType = markType;
                Exclusive = exclusive;
            }
            public _RulesGroup(Type markType, EntityRole role)
            {
                OwnerType = markType;
                Role = role;
            }
            public _RulesGroup(Type markType, bool exclusive, EntityRole role)
            {
                OwnerType = markType;
                Exclusive = exclusive;
                Role = role;
            }

            public void Add(_Rule rule)
            {
                rules.Add(rule);
            }

            public IEnumerator<_Rule> GetEnumerator()
            {
                return rules.GetEnumerator();
            }
            System.Collections.IEnumerator IEnumerable.GetEnumerator()
            {
                return rules.GetEnumerator();
            }

            /// <summary>
            /// Runs every rule whose role and type fit the second object; a second object with
            /// NoRole passes the role test for any rule. It returns true when at least one handler
            /// ran, even if that handler added no joint. Callers rely on this to skip trying the
            /// pair the other way round.
            /// </summary>
            internal bool AddJoints(PObject firts, PObject second, List<IJoint> joints)
            {
                bool result = false;
                for (int i = 0; i < rules.Count; i++)
                {
                    if ((second.Role != EntityRole.NoRole) && (second.Role != rules[i].Role)) continue;
                    if (second.Avatar.IsKindOf(rules[i].EntityType))
                    {
                        rules[i].Handler(firts, second, joints);
                        result = true;
                        // With an exclusive group the first matching rule wins, so later rules are
                        // shadowed for that object.
                        if (Exclusive) return true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// One entity type, an optional role and the handler that appends joints for an (owner,
        /// entity) pair.
        /// </summary>
        public sealed class _Rule
        {
            public Type EntityType { get; private set; }
            public EntityRole Role { get; private set; }
            public bool Exclusive { get; private set; }
            public Action<PObject, PObject, List<IJoint>> Handler { get; private set; }

            public _Rule(Type entityType, Action<PObject, PObject, List<IJoint>> handler)
            {
                EntityType = entityType;
                Handler = handler;
            }
            public _Rule(Type entityType, EntityRole role, Action<PObject, PObject, List<IJoint>> handler)
            {
                EntityType = entityType;
                Handler = handler;
                Role = role;
            }
            public _Rule(Type entityType, bool exclusive, Action<PObject, PObject, List<IJoint>> handler)
            {
                EntityType = entityType;
                Handler = handler;
                Exclusive = exclusive;
            }
            public _Rule(Type entityType, EntityRole role, bool exclusive, Action<PObject, PObject, List<IJoint>> handler)
            {
                EntityType = entityType;
                Handler = handler;
                Exclusive = exclusive;
                Role = role;
            }
        }

        /// <summary>
        /// Applies the same role test as the group method, but to the first object against the
        /// group's Role, then tests its type against OwnerType. Several non-exclusive groups can
        /// all add joints for one pair; the result is the OR of them.
        /// </summary>
        internal static bool AddJoints(PObject first, PObject second, List<IJoint> joints)
        {
            bool result = false;
            for (int i = 0; i < rules.Length; i++)
            {
                if ((first.Role != EntityRole.NoRole) && (first.Role != rules[i].Role)) continue;
                if (first.Avatar.IsKindOf(rules[i].OwnerType))
                {
                    bool added = rules[i].AddJoints(first, second, joints);
                    result |= added;
                    // Stops only when an exclusive group actually ran a handler. An exclusive
                    // group whose rules all failed to match lets scanning go on.
                    if (added && rules[i].Exclusive) break;
                }
            }
            return result;
        }

        /// <summary>
        /// These are resolved by name when the type initializer runs. C# runs static field
        /// initializers in textual order, so the rules table below sees them already set.
        /// </summary>
        internal static readonly Type CalvoNia_DynPropObjectType = NiL.JS.NamespaceProvider.GetType("CalvoNia.McDynPropObject2");
        internal static readonly Type CalvoNia_TraceObjType = NiL.JS.NamespaceProvider.GetType("CalvoNia.McTraceObj2");
        internal static readonly Type CalvoNia_ConnectorObjType = NiL.JS.NamespaceProvider.GetType("CalvoNia.McConnectorObj2");
        internal static readonly Type CalvoNia_EquipmentObjType = NiL.JS.NamespaceProvider.GetType("CalvoNia.McEquipmentObj2");
        

        /// <summary>
        /// Both groups are exclusive and serve owners in the Marker role. Linear note marks attach
        /// to path entities, and annotations attach to hosts.
        /// </summary>
        private static readonly _RulesGroup[] rules = new _RulesGroup[]
        {
            new _RulesGroup(typeof (McNoteLinearMark), true, EntityRole.Marker)
            {
                new _Rule(
                    typeof(IPathEntity),EntityRole.Host,
                    (mark, entity, joints) =>
                    {
                        // An unfixed mark gets a place joint that moves it onto the linear host;
                        // fixed and unfixed marks both get the joint itself. The casts throw
                        // InvalidCastException if a wrapper is not of that class.
                        if (!mark.Fixed) joints.Add(new LinearMarkOnLinearObjectPlace((LinearMarkWrapper)mark, (LinearObjectWrapper)entity));
                        joints.Add(new LinearMarkOnLinearObjectJoint(mark, entity));
                    })
            },
            new _RulesGroup(typeof (McAnnotation), true, EntityRole.Marker)
            {
                new _Rule(
                    CalvoNia_DynPropObjectType,EntityRole.Host, true,
                    (mark, entity, joints) =>
                    {
                        // Fixed marks and annotation hosts get no joint, but the rule still counts
                        // as matched. So the exclusive group does not fall through to the later
                        // rules.
                        if (mark.Fixed || entity.Avatar.IsKindOf(typeof (McAnnotation))) return;
                        // The last argument is the count of AnnotationPlace joints already on this
                        // host: for example, 0 for the first annotation placed on it and 2 for the
                        // third.
                        joints.Add(new NotePositionOnCalvoNiaPlase((AnnotationWrapper)mark, entity, 
                            joints.Count(x=>x is AnnotationPlace && (x as AnnotationPlace).Host==entity)));
                    }),
                new _Rule(
                    typeof(IAreaObject),EntityRole.Host,
                    (mark, entity, joints) =>
                    {
                        // The order of these rules matters: the CalvoNia and area rules must
                        // come before the general McDbEntity rule. The group is exclusive, so the
                        // first match wins.
                        if (mark.Fixed || entity.Avatar.IsKindOf(typeof (McAnnotation))) return;
                        // This is reached only by IAreaObject hosts that did not match the
                        // CalvoNia rule, and it passes no index.
                        joints.Add(new AreaAnnotationPlace((AnnotationWrapper)mark, entity));
                    }),
                new _Rule(
                    typeof(McDbEntity),EntityRole.Host,
                    (mark, entity, joints) =>
                    {
                        // This is reached only by hosts that match neither earlier rule.
                        if (mark.Fixed || entity.Avatar.IsKindOf(typeof (McAnnotation))) return;
                        // This count includes only AnnotationPlace joints already on this entity.
                        joints.Add(new AnnotationPlace((AnnotationWrapper) mark, entity, joints.Count(x=>x is AnnotationPlace && (x as AnnotationPlace).Host==entity)));
                    })
            }
        };
    }
}
