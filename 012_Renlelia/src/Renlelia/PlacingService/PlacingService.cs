/*
 * Places marker entities around host entities by building a list of joints from JointRules and
 * relaxing them over repeated passes. MarkObjects and MarkObject load existing markers or create
 * them from database template elements through a Connection. They then pair the markers with their
 * host through the rules, add DoNotCollide joints between markers and sort the joints by Weight.
 * Finally they run solve and call update on the wrapped objects to write positions back. All three
 * placing paths share solve.
 */
using Renlelia.McsObjectsMarking;
using Renlelia.PlacingService.Joints;
using Renlelia.PlacingService.Wrappers;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using sw = System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Renlelia.PlacingService
{
    [Pelvira.Runtime.ContainsCommandsAttribute]
    public static class PlacingService
    {
        /// <summary>
        /// Nominal pass count for solve. It also scales the progress factor, while the real cap is
        /// the larger of this and the joint count.
        /// </summary>
        private const int iterationLimit = 1000;

        /// <summary>
        /// Tells the service the classes of a plug-in whose objects host markers (002's ports,
        /// equipment and traces): the placing rules find those classes by name among the loaded
        /// assemblies when they are made, so they are made now, with the classes loaded.
        /// </summary>
        public static void InitializeExternalTypesForRules(Type[] types)
        {
            // Forces JointRules' type initializer to run now. RunClassConstructor does nothing
            // once it has already run, so the CalvoNia type fields are resolved only on that first
            // run.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JointRules).TypeHandle);
        }

        /// <summary>
        /// Joins every unordered pair of the given objects once. A pair is tried with i as owner
        /// first, and with j as owner only when no rule matched.
        /// </summary>
        private static void placeThem(McObjectId[] objects)
        {
            var wrapped = convertObjects(objects);
            var joints = new List<IJoint>();
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = i + 1; j < objects.Length; j++)
                {
                    if (JointRules.AddJoints(wrapped[i],wrapped[j],joints)) continue;
                    JointRules.AddJoints(wrapped[j], wrapped[i], joints);
                }
            }

            solve(joints, iterationLimit);
        }

        private static PObject[] convertObjects(McObjectId[] objects)
        {
            return objects.Select(x => PObject.wrap(x.GetObject())).ToArray();
        }

        /// <summary>
        /// Returns null when the dialog closes with anything but OK.
        /// </summary>
        private static IEnumerable<Element> getMarkers()
        {
            var form = new SetOfMarkersDialog();
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) return form.SelectedMarkers;
            return null;
        }

        private static McObjectId[] getObjects()
        {
            return ObjectFilter.Create().GetObjects().ToArray();
        }
        /// <summary>
        /// Produces one loadedMarkers entry per template id, in order, reusing markers whose ids
        /// are already given. The connection is opened only on first need. For example, templates
        /// {a, b, c} with markers [id1] pad to [id1, Null, Null]; a reuses id1, b and c are
        /// created, the method returns 2 and markers becomes [id1, idB, idC].
        /// </summary>
        private static int loadMarkers(ref Connection connection, IEnumerable<long> templateIds, IList<PObject> loadedMarkers, IList<McObjectId> markers)
        {
            int result = 0;
            int count = templateIds.Count();
            // Pads markers with McObjectId.Null so every template has a slot to read or fill.
            if (markers.Count < count)
            {
                while (markers.Count < count)
                    markers.Add(McObjectId.Null);
            }
            foreach (var templateId in templateIds)
            {
                // The placeholder is added first so that loadedMarkers.Count - 1 is this
                // template's index in markers.
                loadedMarkers.Add(null);
                McEntity entity = null;
                bool existing = false;
                if (markers.Count >= loadedMarkers.Count)
                {
                    // A non-null id means the marker exists. It is wrapped as is and not counted,
                    // and may wrap null if the object cannot be read as McEntity.
                    if (!markers[loadedMarkers.Count - 1].IsNull)
                    {
                        var markObj = markers[loadedMarkers.Count - 1].GetObject();
                        entity = (markObj == null) ? null : markObj.Cast<McEntity>();
                        existing = true;
                    }
                }

                if (!existing)
                {
                    if (connection == null)
                    {
                        connection = new Connection();
                        if (connection == null)
                        {
                            McContext.DebugOutputMessage("Unable to connect to database");
                            return 0;
                        }
                    }
                    var markElement = connection.GetElement(templateId);
                    // On failure the slot stays null in loadedMarkers and unchanged in markers.
                    if (markElement == null) continue;

                    entity = McsDbElementProvider.ElementToEntity(markElement);
                    if (entity == null) continue;

                    // Writes the new entity's id back so the caller's list records the created
                    // marker.
                    markers[loadedMarkers.Count - 1] = entity.ID;

                    result++;
                }
                loadedMarkers[loadedMarkers.Count - 1] = PObject.wrap(entity);
            }
            return result;
        }

        /// <summary>
        /// Each pass asks every invalid joint to solve with a strength of 0.5 + 0.5 * sqrt(i /
        /// iterationLimit). With the limit of 1000 that gives 0.5 at i = 0, 0.75 at i = 250 and
        /// nearly 1 at i = 999. If the joint count exceeds the limit, later passes go above 1.
        /// Passes stop once a whole pass finds every remaining joint valid.
        /// </summary>
        private static void solve(List<IJoint> joints, int iterationLimit)
        {
            bool unsolved = joints.Count > 0;
            for (int i = 0; i < Math.Max(iterationLimit, joints.Count) 
                & unsolved; i++)
            {
                unsolved = false;
                double progress = Math.Sqrt(i / (double)iterationLimit);
                for (int j = 0; j < joints.Count; j++)
                {
                    // Joints nulled on an earlier pass stay skipped.
                    if (joints[j] == null) continue;
                    if (!joints[j].IsValid)
                    {
                        // An invalid joint keeps the loop going even when it has no solution, so
                        // such a joint alone makes solve run every pass.
                        if (joints[j].IsHasSolution)
                            joints[j].Solve(0.5 + 0.5 * progress);
                        unsolved = true;
                    }
                    // This is checked for valid joints too; once IsEnd, the joint is dropped for
                    // all later passes.
                    if (joints[j].IsEnd)
                        joints[j] = null;
                }
            }
        }

        /// <summary>
        /// Each request pairs a host id with (template id, existing marker id) pairs, and the
        /// result maps each host id to its template ids and marker ids. A duplicate host id, or a
        /// duplicate template id within one host, makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static IDictionary<McObjectId, IDictionary<long, McObjectId>> MarkObjects(
            ICollection<KeyValuePair<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>> markRequest)
        {
            if (markRequest == null) throw new ArgumentNullException();
            var result = new Dictionary<McObjectId, IDictionary<long, McObjectId>>();
            var connection = new Connection();
            if (connection == null)
            {
                McContext.DebugOutputMessage("Unable to connect to database");
                return result;
            }
            
            var donorEnts = new List<McDbEntity>();
            var joints = new List<IJoint>();
            var wrapped = new List<PObject>();

            foreach (var request in markRequest)
            {
                var resultKvp = new Dictionary<long, McObjectId>();
                result.Add(request.Key, resultKvp);
                var reqDonor = request.Key.GetObject();
                // A host that cannot be read as McDbEntity keeps an empty entry in the result and
                // gets no markers.
                var donorEnt = reqDonor == null ? null : reqDonor.Cast<McDbEntity>();
                donorEnts.Add(donorEnt);
                if (donorEnt == null) continue;

                var m_donor = PObject.wrap(donorEnt);
                foreach (var markKvp in request.Value)
                {
                    var markObj = markKvp.Value.GetObject();
                    var m_old = (markObj==null)?null:markObj.Cast<McEntity>();

                    // A marker that already exists is marked Fixed. The annotation rules then add
                    // no joint for it, and the linear mark rule adds no place joint.
                    bool fixedMark = m_old != null;

                    if (m_old == null)
                    {
                        var markElement = connection.GetElement(markKvp.Key);
                        if (markElement == null) continue;

                        m_old = McsDbElementProvider.ElementToEntity(markElement);
                        if (m_old == null) continue;
                    }
                    resultKvp.Add(markKvp.Key, m_old.ID);
                 
                    var m_new = PObject.wrap(m_old);
                    m_new.Fixed = fixedMark;
                    wrapped.Add(m_new);
                  
                    // Same pairing as placeThem: the host is tried as owner first, the marker only
                    // if no rule matched.
                    if (JointRules.AddJoints(m_donor, m_new, joints)) continue;
                    JointRules.AddJoints(m_new, m_donor, joints);
                }
            }

            // Markers from all hosts are compared, not just those on one host. Since the roles are
            // equal, the test passes only when both are Marker or both are NoRole; the clearance
            // uses the larger Scale of the two.
            for (int i = 0; i < wrapped.Count; i++)
            {
                for (int j = i + 1; j < wrapped.Count; j++)
                {
                    if (wrapped[i].Role != wrapped[j].Role) continue;
                    if (wrapped[i].Role == EntityRole.Marker || wrapped[j].Role == EntityRole.NoRole)
                    {
                        joints.Add(new DoNotCollide(
                            Math.Max(wrapped[i].Avatar.Scale,wrapped[j].Avatar.Scale), 
                            wrapped[i], wrapped[j]));
                    }
                }
            }
            // Sorts by ascending Weight. List.Sort is unstable, so joints of equal weight may
            // change relative order.
            joints.Sort((x, y) => x.Weight - y.Weight);
            solve(joints, iterationLimit);
            // Only markers are updated, since the hosts were never added to wrapped.
            for (int i = 0; i < wrapped.Count; i++)
            {
                wrapped[i].update();
            }
            return result;
        }
        /// <summary>
        /// Places the markers for one host and fills markers with their ids. Returns how many
        /// markers were newly created from templates.
        /// </summary>
        public static int MarkObject(McObjectId @object, 
            IEnumerable<long> templateIds, 
            IList<McObjectId> markers)
        {
            int result = 0;
            var connection = default(Connection);

            // This runs before the argument checks, so a host that cannot be read yields null and
            // reaches the "Invalid argument" path.
            var donorObj = @object.GetObject();
            var donorEnt = donorObj == null ? null : donorObj.Cast<McDbEntity>();
            if (donorEnt == null || templateIds == null || markers == null)
            {
                McContext.DebugOutputMessage("Invalid argument");
                return 0;
            }

            var markersList = new List<PObject>();

            result = loadMarkers(ref connection, templateIds, markersList, markers);

            // When no marker was newly created it returns 0 without placing anything, even if
            // existing markers were found.
            if (result == 0) return 0;
            if (markersList.Count == 0) return 0;
            var joints = new List<IJoint>();

            // Templates that failed leave null placeholders; once these are removed, indices here
            // no longer line up with templateIds.
            markersList.RemoveAll(x => x == null);
           
            // Every pair of markers gets a DoNotCollide joint using the host's DScale, whatever
            // their roles.
            for (int i = 0; i < markersList.Count; i++)
            {
                for (int j = i + 1; j < markersList.Count; j++)
                {
                    joints.Add(new DoNotCollide(donorEnt.DScale, 
                        markersList[i], 
                        markersList[j]));
                }
            }
            // The host goes last, so the loop below pairs every marker with it; marker-to-marker
            // pairs also go through the rules.
            markersList.Add(PObject.wrap(donorEnt));

            for (int i = 0; i < markersList.Count; i++)
            {
                for (int j = i+1; j < markersList.Count; j++)
                {
                    var m_old = markersList[i];
                    var m_new = markersList[j];
                    if (JointRules.AddJoints(m_old, m_new, joints)) continue;
                    JointRules.AddJoints(m_new, m_old, joints);
                }
            }

            joints.Sort((x, y) => x.Weight - y.Weight);

            solve(joints, iterationLimit);

            // The host is updated as well, being in this list.
            for (int i = 0; i < markersList.Count; i++)
            {
                markersList[i].update();
            }
            return result;
        }
    }
}
