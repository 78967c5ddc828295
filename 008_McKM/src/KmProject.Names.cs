namespace McKM
{
    public partial class KmProject
    {
        // The names of the properties that a profile's project node keeps (its ends, offset and
        // rotation in an assembly, its levels, the group of the objects bound to it, whether it is
        // counted) and of its designation parameter.
        public const string PropertyName_spt = "spt";
        public const string PropertyName_ept = "ept";
        public const string PropertyName_Offset = "Offset";
        public const string PropertyName_Rotation = "Rotation";
        public const string PropertyName_BtmLevel = "BtmLevel";
        public const string PropertyName_TopLevel = "TopLevel";
        public const string PropertyName_BoundKmObjs = "BoundKmObjs";
        public const string PropertyName_IncludeInCalc = "IncludeInCalc";
        public const string PropertyName_Designation = "Designation";

        /// <summary>
        /// The system names of the schematic parameters of a profile (the parameters of its
        /// schematic drawing, for each section type): "prtSP_", the section's code, the
        /// parameter's code.
        /// </summary>
        public static class _SchematicProfile_Params
        {
            public const string SP_CSCC_FW_FlangeWidth = "prtSP_CSCC_FW";
            public const string SP_CSCC_O_Offset = "prtSP_CSCC_O";
            public const string SP_CSCC_WH_WallHeight = "prtSP_CSCC_WH";
            public const string SP_CSCLE_O = "prtSP_CSCLE_O";
            public const string SP_CSCLE_WE = "prtSP_CSCLE_WE";
            public const string SP_CSC_FW_FlangeWidth = "prtSP_CSC_FW";
            public const string SP_CSC_O_Offset = "prtSP_CSC_O";
            public const string SP_CSC_WH_WallHeight = "prtSP_CSC_WH";
            public const string SP_CSCrLE_O = "prtSP_CSCrLE_O";
            public const string SP_CSCrLE_WE = "prtSP_CSCrLE_WE";
            public const string SP_CSLD1_O = "prtSP_CSLD1_O";
            public const string SP_CSLD1_W1 = "prtSP_CSLD1_W1";
            public const string SP_CSLD1_W2 = "prtSP_CSLD1_W2";
            public const string SP_CSLD2_O = "prtSP_CSLD2_O";
            public const string SP_CSLD2_W1 = "prtSP_CSLD2_W1";
            public const string SP_CSLD2_W2 = "prtSP_CSLD2_W2";
            public const string SP_CSLE_O = "prtSP_CSLE_O";
            public const string SP_CSLE_WE = "prtSP_CSLE_WE";
            public const string SP_CT_D_Diameter = "prtSP_CT_D";
            public const string SP_C_FW_FlangeWidth = "prtSP_C_FW";
            public const string SP_C_WH_WallHeight = "prtSP_C_WH";
            public const string SP_DT_FW_FlangeWidth = "prtSP_DT_FW";
            public const string SP_DT_WH_WallHeight = "prtSP_DT_WH";
            public const string SP_L_W1 = "prtSP_L_W1";
            public const string SP_L_W2 = "prtSP_L_W2";
            public const string SP_L_WE_Width = "prtSP_L_WE";
            public const string SP_RT_H_Height = "prtSP_RT_H";
            public const string SP_RT_W_Width = "prtSP_RT_W";
            public const string SP_ST_S_Height = "prtSP_ST_S";
            public const string SP_T_FW_FlangeWidth = "prtSP_T_FW";
            public const string SP_T_WH_WallHeight = "prtSP_T_WH";
            public const string SP_Z_H_Height = "prtSP_Z_H";
            public const string SP_Z_W_Wall = "prtSP_Z_W";

            /// <summary>The places of a bent profile's height and wall names in their pair.</summary>
            public enum SPPos
            {
                eHeight = 0,
                eWidth = 1,
            }
        }
    }
}
