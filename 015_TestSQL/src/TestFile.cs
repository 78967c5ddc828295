/*
 * Holds the settings of one test as plain text: a name, a list of group names and many string
 * properties, most of them in pairs where a second property ending in "Or" sits beside a base one.
 * The class only stores values; it does not read files, check values or link a property to its
 * "Or" partner. Only Group gets a value on construction, so every string property is null until
 * something assigns it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TestTool;

namespace TestSQL
{
    // class for store Test from TestFile
    class TestFile
    {
        public string TestName { get; set; }
        /// <summary>
        /// The constructor starts this as an empty list, so callers can add to it at once. The
        /// public setter can still replace it with another list or with null.
        /// </summary>
        public List<string> Group { get; set; }
        /// <summary>
        /// Like every string property here, this has no default and reads as null until set.
        /// </summary>
        public string Base { get; set; }
        public string Union { get; set; }
        public string Folder { get; set; }
        public string File { get; set; }
        public string NameObj { get; set; }
        /// <summary>
        /// Each "Or" property is an independent string. Setting NameObj leaves NameObjOr as it was,
        /// and the reverse is also true.
        /// </summary>
        public string NameObjOr { get; set; }
        public string CommentObj { get; set; }
        public string CommentObjOr { get; set; }
        public string ClassObj { get; set; }
        public string ClassObjOr { get; set; }
        public string SpecObj { get; set; }
        public string SpecObjOr { get; set; }
        public string Output { get; set; }
        public string View { get; set; }
        public string ViewOr { get; set; }
        public string View3d { get; set; }
        public string Embed { get; set; }
        /// <summary>
        /// Flag-like values such as this one are kept as raw text, with no conversion to bool.
        /// </summary>
        public string Only3D { get; set; }
        public string Lang { get; set; }
        public string Resource { get; set; }
        public string FormResource { get; set; }
        public string Script { get; set; }
        public string ScriptOr { get; set; }
        public string ResourceOr { get; set; }
        public string FormResourceOr { get; set; }
        /// <summary>
        /// Sql has no "Or" partner, unlike most of the properties around it.
        /// </summary>
        public string Sql { get; set; }
        /// <summary>
        /// From here to UNKOBJOr, every property comes as a base and "Or" pair.
        /// </summary>
        public string MODELS3D { get; set; }
        public string MODELS3DOr { get; set; }
        public string ALL { get; set; }
        public string ALLOr { get; set; }
        public string ALL_ARCH { get; set; }
        public string ALL_ARCHOr { get; set; }
        public string ALL_FOREIGN { get; set; }
        public string ALL_FOREIGNOr { get; set; }
        public string ALL_MECH { get; set; }
        public string ALL_MECHOr { get; set; }
        public string INV { get; set; }
        public string INVOr { get; set; }
        public string NANO { get; set; }
        public string NANOOr { get; set; }
        public string Standarts { get; set; }
        public string StandartsOr { get; set; }
        public string ANSI { get; set; }
        public string ANSIOr { get; set; }
        public string CONSTS { get; set; }
        public string CONSTSOr { get; set; }
        public string CSN { get; set; }
        public string CSNOr { get; set; }
        public string CUSTOM { get; set; }
        public string CUSTOMOr { get; set; }
        public string DATA { get; set; }
        public string DATAOr { get; set; }
        public string DIN { get; set; }
        public string DINOr { get; set; }
        public string GB { get; set; }
        public string GBOr { get; set; }
        public string GC2D { get; set; }
        public string GC2DOr { get; set; }
        public string GOST { get; set; }
        public string GOSTOr { get; set; }
        public string IAM { get; set; }
        public string IAMOr { get; set; }
        public string IPT { get; set; }
        public string IPTOr { get; set; }
        public string IS { get; set; }
        public string ISOr { get; set; }
        public string ISO { get; set; }
        public string ISOOr { get; set; }
        public string ISO_ARCH { get; set; }
        public string ISO_ARCHOr { get; set; }
        public string JUS { get; set; }
        public string JUSOr { get; set; }
        public string M3D { get; set; }
        public string M3DOr { get; set; }
        public string MC2D { get; set; }
        public string MC2DOr { get; set; }
        public string MC3D { get; set; }
        public string MC3DOr { get; set; }
        public string MCFORM { get; set; }
        public string MCFORMOr { get; set; }
        public string NF { get; set; }
        public string NFOr { get; set; }
        public string PIPE { get; set; }
        public string PIPEOr { get; set; }
        public string PN { get; set; }
        public string PNOr { get; set; }
        public string SPDS { get; set; }
        public string SPDSOr { get; set; }
        public string UNKOBJ { get; set; }
        public string UNKOBJOr { get; set; }
        /// <summary>
        /// The constructor sets only Group, so code that reads any other property must handle null.
        /// </summary>
        public TestFile()
        {
            Group = new List<string>();
        }
    }
}
