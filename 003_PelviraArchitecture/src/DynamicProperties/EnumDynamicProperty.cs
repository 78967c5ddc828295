/*
 * Presents a TEnumPropertyType value as a string property with an exclusive list of choices, while
 * subclasses store the value through GetValueBase and SetValueBase. Reads and writes go through
 * the TypeDescriptor converter for that type. GetValue turns the stored value into text. SetValue
 * accepts only input the converter deems valid, asks the owner to start a modification, and then
 * converts the value and hands it on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.DatabaseServices;
using Pelvira;

namespace Pelvira.Architecture.DynamicProperties
{
	internal abstract class EnumDynamicProperty<TOwnerType, TEnumPropertyType>
		: TypedDynamicProperty<TOwnerType>
		where TOwnerType : McEntity
	{ 

		protected EnumDynamicProperty(TOwnerType owner, string name, string displayName, string description = null, string category = null)
			: base(owner, name, displayName, description, category)
		{
		}

		protected abstract TEnumPropertyType GetValueBase();
		protected abstract bool SetValueBase(TEnumPropertyType value);

		#region DynamicProperty overrdes

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return typeof(string);
			}
		}

		public override object GetValue()
		{
			return TypeDescriptor.GetConverter(typeof(TEnumPropertyType)).ConvertToString(GetValueBase());
		}

		public override Boolean SetValue(object value)
		{
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(TEnumPropertyType));

			if (tc.IsValid(value))
			{
				// This check comes only after validation, so invalid input never starts a
				// modification on the owner.
				if (!Owner.TryModify())
				{
					return false;
				}

				return SetValueBase((TEnumPropertyType)tc.ConvertFrom(value));
			}
			else
			{
				return false;
			}

		}
		public override ICollection GetStandardValues()
		{
			return TypeDescriptor.GetConverter(typeof(TEnumPropertyType)).GetStandardValues();
		}


		public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
		{
			return McDynamicProperty.StandardValueTypeEnum.Exclusive;
		}
		#endregion
	}
}
