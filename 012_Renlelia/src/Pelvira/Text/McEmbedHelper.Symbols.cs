/*
 * Builds and refreshes the embedded references that tie a leader's text to a record of a
 * specification. MakeSpecificationPosRef reads a record's position and zone through
 * GetPositionRecordInfo and packs them, with the leader and specification ids, into an McEmbed of
 * type spcref. UpdateLinkedPositionData later writes new data into an already parsed RTF node: it
 * replaces the text after the mcspec, mcrecord, mcpos and mczone tags and the shown value after an
 * mcval tag. Both decide from the same application parameter whether to show the zone, and both
 * add it only when it is not empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Text;
using System.Data;
using Renlelia;

using Pelvira;
using Pelvira.Symbols.Specification;

using Pelvira.Text.RTF;

using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Symbols.Specification;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;

namespace Pelvira.Text
{
    /// <summary>
    /// Helper methods and functions for RTF.Node create and modify.
    /// </summary>
    /// <summary>
    /// The members of McEmbedHelper that stand on the specification symbols (moved from
    /// McEmbedHelper.cs; the geometry reference is in McEmbedHelper.Geometry.cs).
    /// </summary>
    public static partial class McEmbedHelper
    {
        /// <summary>
        /// Make position reference for specidfic record of section. Used in {@link Multicad.Symbols.Specification.McSpecification#MakeRecordPosRef McSpecification.MakeRecordPosRef()}
        /// </summary>
        public static McEmbed MakeSpecificationPosRef(McSpecification spec, int recId, McObjectId leaderId)
        {
            // When the record is not found, this empty McEmbed, with no type and no fields set
            // here, is what the caller gets back.
            McEmbed posRef = new McEmbed();
            string position = "";
            string zone = "";
            SpecRecord rec = spec.GetRecordRef(recId);
            if (rec != null)
            {
                GetPositionRecordInfo(rec, out position, out zone);
                posRef = new McEmbed();
                posRef.Type = "spcref";
                posRef.Fields["obj"] = Util.ObjectToString(leaderId);
                posRef.Fields["spec"] = Util.ObjectToString(spec.GetSpecObjectID());
                // Any leading or trailing braces are stripped from the specification id string, so
                // only the bare id is stored; the leader id in obj keeps its form.
                posRef.Fields["spec"] = posRef.Fields["spec"].Trim(new char[] { '}', '{' });
                posRef.Fields["record"] = recId.ToString(McContext.GetCulture());
                posRef.Fields["pos"] = position;
                // The shown value is a fixed prefix followed by the position, so position 12 gives
                // the prefix and then 12; the zone may be appended below.
                posRef.Value = "поз. " + posRef.Fields["pos"];
                bool show_zone = false;
                // Application parameter 7110 decides whether the zone is shown; any value that is
                // not a bool leaves it off.
                object obj = McParamManager.GetParam(7110);
                if (obj is bool && obj !=null)
                {
                    show_zone = (bool)obj;
                }
                // An empty zone is never shown, even with the parameter on, and then no zone field
                // is stored either.
                if (show_zone && zone != "")
                {
                    posRef.Fields["zone"] = zone;
                    posRef.Value += " (зона " + posRef.Fields["zone"] + ")";
                }
            }
            return posRef;
        }

        //Update leader's linked specification position data.
        public static void UpdateLinkedPositionData(Node node, string specId, string recordId, string position, string zone)
        {
            // Only direct child nodes of node are examined; plain fragments at this level are
            // skipped and deeper nodes are not searched.
            for (int i = 0; i < node.Fragments.Count; i++)
            {
                if (node.Fragments[i] is Node)
                {
                    IList<Fragment> nodeFr = (node.Fragments[i] as Node).Fragments;

                    // A child counts as a field when its second fragment is a tag; its first two
                    // fragments are kept and everything after them is replaced by a space and the
                    // new text.
                    if ((nodeFr.Count > 1) && (nodeFr[1] is Tag))
                    {
                        switch ((nodeFr[1] as Tag).Name)
                        {
                            case "mcspec":
                                // nodeFr is read again after each RemoveFragment, so this loop
                                // relies on it being the child's live fragment list; inserting at
                                // nodeFr.Count then appends, first the space and then the value
                                // after it.
                                while (nodeFr.Count > 2)
                                    (node.Fragments[i] as Node).RemoveFragment(nodeFr.Count - 1);
                                Plain mcspecWSpc = new Plain(" ");
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcspecWSpc);
                                Plain mcspecplain = new Plain();
                                mcspecplain.Text = specId;
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcspecplain);
                                break;
                            case "mcrecord":
                                while (nodeFr.Count > 2)
                                    (node.Fragments[i] as Node).RemoveFragment(nodeFr.Count - 1);
                                Plain mcrecordWSpc = new Plain(" ");
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcrecordWSpc);
                                Plain mcrecordplain = new Plain(recordId);
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcrecordplain);
                                break;
                            case "mcpos":
                                while (nodeFr.Count > 2)
                                    (node.Fragments[i] as Node).RemoveFragment(nodeFr.Count - 1);
                                Plain mcposWSpc = new Plain(" ");
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcposWSpc);
                                Plain mcposplain = new Plain(position);
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcposplain);
                                break;
                            case "mczone":
                                while (nodeFr.Count > 2)
                                    (node.Fragments[i] as Node).RemoveFragment(nodeFr.Count - 1);
                                Plain mczoneWSpc = new Plain(" ");
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mczoneWSpc);
                                Plain mczoneplain = new Plain(zone);
                                (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mczoneplain);
                                break;
                        }
                    }
                    // The same child is checked again, this time for a leading mcval tag, so one
                    // child can go through both branches.
                    if ((nodeFr.Count > 1) && ((nodeFr[0] is Tag) && ((nodeFr[0] as Tag).Name == "mcval")))
                    {
                        bool show_zone = false;
                        object obj = McParamManager.GetParam(7110);
                        if (obj is bool && obj !=null)
                        {
                            show_zone = (bool)obj;
                        }
                        // The shown value is rebuilt from the new position and, when the parameter
                        // allows it and the zone is not empty, the zone.
                        string posValue = "поз. " + position;
                        if (show_zone == true && zone != "")
                            posValue += "  (зона " + zone + ")";

                        // Fragments are removed from the end until the last one is the mcval tag;
                        // since the first fragment is that tag, the loop stops with at least it
                        // left, so [mcval, " ", old value] becomes [mcval].
                        while (nodeFr.Count > 0)
                        {
                            if (nodeFr[nodeFr.Count - 1] is Tag && (nodeFr[nodeFr.Count - 1] as Tag).Name == "mcval")
                                break;
                            (node.Fragments[i] as Node).RemoveFragment(nodeFr.Count - 1);
                        }

                        Plain valueWSpc = new Plain(" ");
                        (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, valueWSpc);
                        Plain mcvalueplain = new Plain(posValue);
                        (node.Fragments[i] as Node).InsertFragment(nodeFr.Count, mcvalueplain);
                        // Returning here means only the first child with an mcval tag is updated,
                        // and children after it are not visited at all.
                        return;
                    }
                }
            }
        }

        public static void GetPositionRecordInfo(SpecRecord rec, out string position, out string zone)
        {
            // Field content 3 is taken as the position and 2 as the zone; a null content becomes
            // an empty string, which the callers read as absent.
            object specPosition = rec.GetFieldCont(3);
            if (specPosition != null)
                position = Util.ObjectToString(specPosition);
            else
                position = "";
            object specZone = rec.GetFieldCont(2);
            if (specZone != null)
                zone = Util.ObjectToString(specZone);
            else
                zone = "";
        }
    }
}
