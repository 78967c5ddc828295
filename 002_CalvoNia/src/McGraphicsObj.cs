/*
 * A custom entity that holds a list of geometry pieces and persists it. New default objects take
 * their scale and measure scale from the current style and get an empty layer. Serialization
 * writes a version pair, a count and one "G" entry per piece. Deserialization reads these back
 * into a new or cleared list and fails on a missing count or piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace CalvoNia
{
	#region McGraphicsObj

	[CustomEntity("AE9EF0A6-65F8-477D-8F73-A9632426E61E", "McGraphicsObj", "McGraphicsObj")]
	public class McGraphicsObj : McCustomBase
	{
		public static Guid TypeID { get { return GetTypeID(typeof(McGraphicsObj)); } }

        /// <summary>
        /// Null until assigned through Graphics or filled by deserialization; serialization returns
        /// e_Fail while it is null.
        /// </summary>
        private List<EntityGeometry> m_listGraphics;

		#region Properties

        public List<EntityGeometry> Graphics
        {
            get { return m_listGraphics; }
            set { m_listGraphics = value; }
        }

		#endregion

		public McGraphicsObj()
		{
			onCreate(0);
		}

		public McGraphicsObj(CreateObjectFlags flags)
		{
			onCreate(flags);
		}

        private void onCreate(CreateObjectFlags flags)
        {
			// Style defaults are skipped only when FlagCreateNonDefault is set; the parameterless
			// constructor passes 0, so it always applies them.
			if ((flags & CreateObjectFlags.FlagCreateNonDefault) != CreateObjectFlags.FlagCreateNonDefault)
			{
                DbEntity.Scale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.MeasureScale;
                
                DbEntity.Layer = string.Empty;

            }
        }

		#region McCustomBase Members

		public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == m_listGraphics)
            {
                return hresult.e_Fail;
            }

            info.Add("Major", 1);
            info.Add("Minor", 1);

            info.Add("GCount", m_listGraphics.Count);

            for (int i = 0; i < m_listGraphics.Count; i++)
            {
                // Keys run G0 to G(n-1); with GCount = 3 the reader later asks for G0, G1 and G2.
                info.Add("G" + i.ToString(), m_listGraphics[i]);
            }

            return hresult.s_Ok;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            int major = 1 , minor = 1;

            info.GetValue("Major", out major);
            info.GetValue("Minor", out minor);

            // Only major version 1 is read; any other value returns e_Fail and leaves the list
            // untouched.
            if (1 == major)
            {
                if (null == m_listGraphics)
                {
                    m_listGraphics = new List<EntityGeometry>();
                }
                else
                {
                    m_listGraphics.Clear();
                }

                int count = 0;

                if (!info.GetValue("GCount", out count))
                {
                    return hresult.e_Fail;
                }

                for (int i = 0; i < count; i++)
                {
                    EntityGeometry geom = new EntityGeometry();

                    // On a failure partway through, the list keeps the pieces read so far.
                    if (false == info.GetObject("G" + i.ToString(), geom))
                    {
                        return hresult.e_Fail;
                    }

                    m_listGraphics.Add(geom);
                }

                return hresult.s_Ok;
            }

            return hresult.e_Fail;
        }

		#endregion
	}



	#endregion
}
