/*
 * Exposes the left and right end anchors of a bar instance as editable dynamic properties, all
 * filed under the one anchors category. The constructor binds each property to getter and setter
 * lambdas on one anchor, so reading or editing a property goes straight to that anchor's string or
 * angle value. GetDynamicProperties hands the eight properties out, and HidePropertiesForClamp
 * changes six of them.
 */
using System.Collections.Generic;
using Pelvira;

namespace McKM
{
	public class RfAnkersProperties
	{
		/// <summary>
		/// Anchors are read once from the owner; the lambdas read these fields on each get or set,
		/// so they see the anchors' current values.
		/// </summary>
		public readonly RfBarInstance.Anker m_leftAnker, m_rightAnker;
		public readonly RfStringProperty m_leftOverhangProperty, m_rightOverhangProperty;
		public readonly RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle> m_leftBendAnglesProperty, m_rightBendAnglesProperty;
		public readonly RfStringProperty m_leftLengthProperty, m_rightLengthProperty, m_leftRadiusProperty, m_rightRadiusProperty;

		public RfAnkersProperties(RfBarInstance owner)
		{
			// With a null owner every readonly field stays null, so callers must pass a real bar
			// instance before using the other methods.
			if (owner == null)
			{
				KmUtil.DbgErrMsg("owner is null");
				return;
			}
			m_leftAnker = owner.LeftAnker;
			m_rightAnker = owner.RightAnker;

			string category = Resources.Strings.Anchors;
			// Values pass as strings in both directions; any parsing is left to the anchor's
			// SetStr methods.
			m_leftOverhangProperty = new RfStringProperty("rfAnkLeftOver", Resources.Strings.Rf_LeftOverhang, category, () => m_leftAnker.StrOverhang, (str) => m_leftAnker.SetStrOverhang(str));
			m_rightOverhangProperty = new RfStringProperty("rfAnkRightOver", Resources.Strings.Rf_RightOverhang, category, () => m_rightAnker.StrOverhang, (str) => m_rightAnker.SetStrOverhang(str));

			// Built once and shared by both angle properties, so the left and right drop-downs
			// list the same choices in the same order.
			var anglesList = GetLocalizedAngles();

			m_leftBendAnglesProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle>("rfAnkLeftBA",
				Resources.Strings.Rf_LeftAnchor, category, anglesList, () => m_leftAnker.AnkerAngle, (angle) => m_leftAnker.SetAnkerAngle(angle));
			m_rightBendAnglesProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle>("rfAnkRightBA",
				Resources.Strings.Rf_RightAnchor, category, anglesList, () => m_rightAnker.AnkerAngle, (angle) => m_rightAnker.SetAnkerAngle(angle));

			m_leftLengthProperty = new RfStringProperty("rfAnkLeftLng", Resources.Strings.Rf_LeftAnchorLength, category, () => m_leftAnker.StrLength, (str) => m_leftAnker.SetStrLength(str));
			m_rightLengthProperty = new RfStringProperty("rfAnkRightLng", Resources.Strings.Rf_RightAnchorLength, category, () => m_rightAnker.StrLength, (str) => m_rightAnker.SetStrLength(str));
			m_leftRadiusProperty = new RfStringProperty("rfAnkLeftRad", Resources.Strings.Rf_LeftAnchorRadius, category, () => m_leftAnker.StrRadius, (str) => m_leftAnker.SetStrRadius(str));
			m_rightRadiusProperty = new RfStringProperty("rfAnkRightRad", Resources.Strings.Rf_RightAnchorRadius, category, () => m_rightAnker.StrRadius, (str) => m_rightAnker.SetStrRadius(str));
		}

		/// <summary>
		/// Maps each standard bend angle to its display label; an ordered dictionary keeps
		/// insertion order, which gives the list order None, 45, 90, 135, 180, then -45 to -180.
		/// </summary>
		private static OrderedDictionary<RfBarInstance.StandardAnkerAngle, string> GetLocalizedAngles()
		{
			var res = new OrderedDictionary<RfBarInstance.StandardAnkerAngle, string>();
			res[RfBarInstance.StandardAnkerAngle.None] = Resources.Strings.Rf_ExclusiveNone;
			res[RfBarInstance.StandardAnkerAngle.r45] = "45" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.r90] = "90" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.r135] = "135" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.r180] = "180" + Resources.Strings.Rf_DegSign;
			// Negative angles get labels such as "-90" plus the localized degree sign.
			res[RfBarInstance.StandardAnkerAngle.rM45] = "-45" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.rM90] = "-90" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.rM135] = "-135" + Resources.Strings.Rf_DegSign;
			res[RfBarInstance.StandardAnkerAngle.rM180] = "-180" + Resources.Strings.Rf_DegSign;
			return res;
		}

		/// <summary>
		/// Strips the edtDefaultForClamp attribute from the overhang, bend-angle and radius
		/// properties on both sides; the two length properties are left untouched.
		/// </summary>
		public void HidePropertiesForClamp()
		{
			m_leftOverhangProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
			m_rightOverhangProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
			m_leftBendAnglesProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
			m_rightBendAnglesProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
			m_leftRadiusProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
			m_rightRadiusProperty.RemoveExtendedAttribute(ExAttributesProperties.edtDefaultForClamp);
		}

		/// <summary>
		/// A new list is built on each call, but it always holds the same eight property instances,
		/// in left/right pairs: overhang, angle, length, radius.
		/// </summary>
		internal List<McDynamicProperty> GetDynamicProperties()
		{
			return new List<McDynamicProperty>()
			{
				m_leftOverhangProperty,
				m_rightOverhangProperty,
				m_leftBendAnglesProperty,
				m_rightBendAnglesProperty,
				m_leftLengthProperty,
				m_rightLengthProperty,
				m_leftRadiusProperty,
				m_rightRadiusProperty,
			};
		}

	}
}
