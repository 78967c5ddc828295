/*
 * Builds and refreshes a six-column specification table of steel-structure elements for a KM
 * group. ShowUpdatedTable records the group as owner and either creates a table for the active
 * sheet or refills the tables the owner already holds. Each fill first gathers row descriptions
 * from the owner's subgroups: profiles through AddDescription and plates through
 * AddPlateDescription. It then loads a table template from the database and writes rows in one of
 * three layouts chosen by the table type. The collected description collections are instance
 * fields, so the collect step must run before any of the Show methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Symbols.Tables;
using Pelvira.Text;
using McKM.Resources;

namespace McKM
{
	public class KmElementsSpecificationTable : KmCmnFunctionsOfTable
	{
		/// <summary>
		/// Standard-part UIDs that plates are matched against through StdPartUID; the last three
		/// select the strip branch in isLenta and GetPlateSize, and the first gets the "ПВ " prefix
		/// in GetPlateSize.
		/// </summary>
		public const long PlateUID_TU_36_26_11_5_89 = 5460401543682660961L;
		public const long PlateUID_GOST_8568_77 = 5191166134606157656L;
		public const long PlateUID_GOST_103_76 = 4963315818805668955L;
		public const long PlateUID_GOST_103_2006 = 6174565627799346041L;
		public const long PlateUID_GOST_82_70 = 5472037076677164842L;

		public enum KmElementsSpecificationTableType
		{
			kDefaultSpecificationTable = 1,					// стандартная спецификация элементов металлоконструкций
			kDefaultSpecificationTableWithObjectType = 2,	// стандартная спецификация элементов металлоконструкций с отображение типа объекта
			kSpecificationTableWithLengthInDescription = 3,	// особые спецификация элементов металлоконструкций - колонка описание заменяется на длину профиля
			kSpecificationTableWithCompositeProfiles = 4,	// особые спецификация элементов металлоконструкций - профили объединяются в один
			kSpecificationTableGroupedByNode = 5,			// спецификация элементов, сгруппированных по узлам
		}

		/// <summary>
		/// Chooses how GetDesignation, GetName and GetDescription render a row; this class assigns
		/// only the meta-object and plate values, while the pile values change the rendering when
		/// present.
		/// </summary>
		public enum KmViewType
		{
			kViewAsKmMetaObject = 1,
			kViewAsKmPlate = 2,
			kViewAsKmPile = 3,
			kViewAsKmMetalPile = 4,
			kViewAsKmFence = 5,
		}

		/// <summary>
		/// Number of decimals kept when mass values are rounded up for the mass column and for
		/// group header rows.
		/// </summary>
		private int mnCountValuesAfterPointForMass = 1;
		/// <summary>
		/// Selects both the collection mode in InitDescriptionsForElementsSpecification and the row
		/// layout in FillElementsSpecificationTable; it starts as the grouped-by-node layout.
		/// </summary>
		private KmElementsSpecificationTableType mnTableType = KmElementsSpecificationTableType.kSpecificationTableGroupedByNode;
		private KmGroup mTableOwner = null;
		protected bool m_bDecimalSeparatorIsPoint;
		private string msCurrentStandardMaterial;
		protected string m_sCurrentDecimalSeparator = "";

		public KmElementsSpecificationTable()
		{
			m_sCurrentDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
			m_bDecimalSeparatorIsPoint = ( m_sCurrentDecimalSeparator.CompareTo( "." ) == 0 );
		}

		/// <summary>
		/// Rounds up, never to nearest: for 12.34 with 1 decimal the value becomes 123.4, its
		/// ceiling is 124, and the result is 12.4. A negative decimal count keeps the factor 10, so
		/// it behaves like 1 decimal.
		/// </summary>
		private static double GetRoundValue( double dValue, int decimals )
		{
			double TEN = 10.0;

			if( decimals >= 0 )
				TEN = Math.Pow( 10, decimals );
			return (Math.Ceiling( dValue * TEN ) / TEN);
		}

		/// <summary>
		/// Returns an empty list when no owner has been set yet, so callers can loop over the
		/// result without a null check.
		/// </summary>
		private List<McTable> GetTablesFromCurrentObject()
		{
			if( mTableOwner == null )
				return new List<McTable>();

			return mTableOwner.GetElementsSpecification( true, false );
		}

        ///<summary>Возвращает значение поля "Составные части" для спецификации</summary>
        public static string GetComponentParts(KmObject.KmCompositeSectionType type)
		{
            if (type == KmObject.KmCompositeSectionType.kUndef)
				return "";
            if (type == KmObject.KmCompositeSectionType.k1DoubleTee)
				return "Двутавр";
            if (type == KmObject.KmCompositeSectionType.k1Tee)
				return "Тавр";
            if (type == KmObject.KmCompositeSectionType.k1Channel)
				return "Швеллер";
            if (type == KmObject.KmCompositeSectionType.k1BentProfile)
				return "Гнутый профиль";
            if (type == KmObject.KmCompositeSectionType.k1AngleDiff || type == KmObject.KmCompositeSectionType.k1AngleEqual)
				return "Уголок";
            if (type == KmObject.KmCompositeSectionType.k1Rectangular ||
                type == KmObject.KmCompositeSectionType.k1Square ||
                type == KmObject.KmCompositeSectionType.k1Circular)
				return "Труба";
            if (type == KmObject.KmCompositeSectionType.k2SolidClosedChannels ||
                type == KmObject.KmCompositeSectionType.k2OpenedChannels)
				return "2 Швеллера";
            if (type == KmObject.KmCompositeSectionType.k2SolidClosedAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedEqualAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles ||
                type == KmObject.KmCompositeSectionType.k2CrossEqualAngles)
				return "2 Уголка";

			return "";
		}

        /// <summary>
        /// Covers exactly the single- and double-angle section types that GetComponentParts labels
        /// "Уголок" or "2 Уголка".
        /// </summary>
        public bool IsAngle(KmObject.KmCompositeSectionType type)
		{
            if (type == KmObject.KmCompositeSectionType.k1AngleDiff || type == KmObject.KmCompositeSectionType.k1AngleEqual)
				return true;

            if (type == KmObject.KmCompositeSectionType.k2SolidClosedAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedEqualAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles ||
                type == KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles ||
                type == KmObject.KmCompositeSectionType.k2CrossEqualAngles)
				return true;

			return false;
		}

		// корректировка для разностенных уголков спецификации и атрибутов
		protected void CorrectAngleSizes( KmMetaObject mo, KmElemSpecDescription desc )
		{
			try
			{
                switch (mo.SectionType)
				{
                    case KmObject.KmCompositeSectionType.k1AngleDiff:
                    case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                    case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
					break;
				default:
					return;
				}

				string sValue = desc.m_sSizes;
				string[] terms = sValue.Split('/');
				if( terms.Length != 2 )
					return;

				if(!m_bDecimalSeparatorIsPoint)
				{
					terms[0] = terms[0].Replace(".",",");
					terms[1] = terms[1].Replace(".",",");
				}

				double d1 = Convert.ToDouble( terms[0] );
				double d2 = Convert.ToDouble( terms[1] );

				d1 *= 10;
				d2 *= 10;

				double sValue1 = 1.0;

				// recovery t value for gost 5270_80
				bool isRecoverytOk = false;
				McParametricObject prof = mo.GetContainedStdItem();
                ExValue t = prof.Public.GetOrDefault("s");
				if( t.IsUndefined )
					return;

				sValue1 = t.AsNumber;
				isRecoverytOk = true;

				if( !isRecoverytOk )
					return;

				desc.m_sSizes = d1.ToString() + "x" + d2.ToString() + "x" + sValue1.ToString();
			}
			catch
			{
			}
		}

		private void AddTableToCurrentObject()
		{
			if( mTableOwner == null )
				return;

			mTableOwner.AddElementsSpecification( m_Table );
		}

		/// <summary>
		/// Entry point for showing the table of the given group. A table belongs to the current
		/// sheet when its database entity's DocumentID equals the active sheet's ID. If none
		/// matches, a new table is created and placed. Otherwise every table the owner holds is
		/// refilled, not only the matching one, and the view is then moved to show the matching
		/// table. Any exception is reported as "Crash" and does not propagate.
		/// </summary>
		public void ShowUpdatedTable( KmGroup activegroup )
		{
			try
			{
				if (activegroup == null)
					return;

				// сохраняем текущий объект как владельца спецификации
				mTableOwner = activegroup;
				// получаем все таблицы, чтобы попробовать обновить существующую
				List<McTable> tables = GetTablesFromCurrentObject();

				McTable table = null;

				McDocument doc = McDocumentsManager.GetActiveDoc();
				if( doc == null )
					return;

				McDocument sheet = doc.GetActiveSheet();
				if( sheet == null )
					return;

				// находим таблицу в текущем листе
				foreach( var curTable in tables )
				{
					if( curTable != null && curTable.DbEntity != null && curTable.DbEntity.DocumentID == sheet.ID )
					{
						table = curTable;
						break;
					}
				}

				// таблицы нет на листе (не те документы или удалили) - создаем
				if( table == null )
				{
					CreateTable();
				}
				else
				{
					// обновляем существующую таблицу
					UpdateTables();

					// делаем таблицу активной
					if( doc.ActiveView != null && table.DbEntity != null )
						doc.ActiveView.MakeObjectVisible( table.DbEntity.ID, 1.0 );
				}
			}
			catch
			{
				KmUtil.DbgErrMsg( "Crash" );
			}
		}

		/// <summary>
		/// A new McTable replaces m_Table and is filled first; it is placed in the document only if
		/// the fill succeeded, and it is registered with the owner only if placement returned s_Ok.
		/// </summary>
		public void CreateTable()
		{
			try
			{
				GetTablesFromCurrentObject();

				m_Table = new McTable();

				bool ResultTable = FillElementsSpecificationTable();

				if( ResultTable )
				{
					hresult ResultPlace = PlaceTableToDocument();
					if( ResultPlace == hresult.s_Ok )
						AddTableToCurrentObject();
				}
			}
			catch
			{
				KmUtil.DbgErrMsg( "Crash" );
			}
		}

		/// <summary>
		/// Casting to int truncates toward zero, so a length of 1234.9 is shown as "L=1234"
		/// followed by the millimetre suffix.
		/// </summary>
		protected string GetLength( double dLength )
		{
			int LenInt = (int)(dLength);
			return "L=" + LenInt + Strings.Tbl_mm;
		}

		/// <summary>
		/// Fills the last column. The default table types show the material and the other types
		/// show the length text, but pile rows always show the material and metal-pile rows show
		/// nothing, whatever the table type.
		/// </summary>
		protected string GetDescription( KmElemSpecDescription elem )
		{
			string target = "";

			if( mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTable || mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTableWithObjectType )
				target = elem.m_sMaterial;
			else if( mnTableType == KmElementsSpecificationTableType.kSpecificationTableWithLengthInDescription ||
					 mnTableType == KmElementsSpecificationTableType.kSpecificationTableWithCompositeProfiles ||
					 mnTableType == KmElementsSpecificationTableType.kSpecificationTableGroupedByNode )
				target = elem.m_sLength;

			if( elem.m_ViewType == KmViewType.kViewAsKmPile )
				return elem.m_sMaterial;
			else if( elem.m_ViewType == KmViewType.kViewAsKmMetalPile )
				return "";

			return target;
		}

		/// <summary>
		/// Produces rich text with leftStr followed by a two-level division of upStr over downStr;
		/// GetName uses it for the combined profile and material label.
		/// </summary>
		protected string GetDivision( string leftStr, string upStr, string downStr )
		{
			var leftText = new RichText( leftStr );
			return leftText.AddDivision( upStr, downStr, true );
		}

		/// <summary>
		/// The standard column is filled for the default table types and for pile rows; in the
		/// other layouts it is empty, because GetName puts the standard inside the divided name
		/// text.
		/// </summary>
		protected string GetDesignation( KmElemSpecDescription elem )
		{
			if( mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTable || mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTableWithObjectType )
				return elem.m_sGOST;
			else if( elem.m_ViewType == KmViewType.kViewAsKmMetalPile || elem.m_ViewType == KmViewType.kViewAsKmPile )
				return elem.m_sGOST;
			else
				return "";
		}

		/// <summary>
		/// Default types give sizes plus length, for example "I20 L=6000 mm", and prefix the object
		/// type when the table type asks for it. Otherwise pile rows give sizes, metal-pile rows
		/// give their own description, and every other row gives the object type beside sizes plus
		/// standard over material plus material standard.
		/// </summary>
		protected string GetName( KmElemSpecDescription elem )
		{
			if( mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTable || mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTableWithObjectType )
			{
				string sName = elem.m_sSizes;
				if( elem.m_sLength.Length != 0 )
				{
					sName += " ";
					sName += elem.m_sLength;
				}

				if( mnTableType == KmElementsSpecificationTableType.kDefaultSpecificationTableWithObjectType && elem.m_sObjectType.Length != 0 )
					return (elem.m_sObjectType + " " + sName);
				else
					return sName;
			}
			else if( elem.m_ViewType == KmViewType.kViewAsKmPile )
			{
				return elem.m_sSizes;
			}
			else if( elem.m_ViewType == KmViewType.kViewAsKmMetalPile )
			{
				return elem.m_sMetalPileDescription;
			}
			else
			{
				string s1 = elem.m_sSizes + " " + elem.m_sGOST;
				string s2 = elem.m_sMaterial + " " + elem.m_sGostMaterial;
				return GetDivision( elem.m_sObjectType + " ", s1, s2 );
			}
		}

		/// <summary>
		/// Writes one description into row nLineIndex in the order position, standard, name, count,
		/// mass and description, columns 0 to 5. The composite layout leaves column 0 untouched.
		/// The mass is rounded up with GetRoundValue and written as "0" if its text comes out
		/// empty.
		/// </summary>
		protected void AddInfoToTable( int nLineIndex, KmElemSpecDescription elem )
		{
			if( mnTableType != KmElementsSpecificationTableType.kSpecificationTableWithCompositeProfiles )
				m_Table[nLineIndex, 0].Value = elem.m_sPosition;

			m_Table[nLineIndex, 1].Value = GetDesignation( elem );
			m_Table[nLineIndex, 2].Value = GetName( elem );
			m_Table[nLineIndex, 3].Value = elem.m_sCount;

			Cell MassCell = m_Table[nLineIndex, 4];
			double r = GetRoundValue( elem.m_dMass, mnCountValuesAfterPointForMass );	// округляем значение массы
			MassCell.Value = r.ToString();												// вносим результат в ячейку

			if( Util.IsEmpty( MassCell.Value ) )
				MassCell.Value = "0";

			m_Table[nLineIndex, 5].Value = GetDescription( elem );
		}

		// добавление данных о метаобкте из группы в спецификацию
		protected void AddDescription( KmGroup group, KmMetaObject mo, List<KmElemSpecDescription> aDescriptions )
		{
			int nCount = mo.GetCount( true );

			if( nCount == 0 )
				return;

			McParametricObject profile = mo.GetContainedStdItem();
			if( profile == null )
				return;

			// Objects measured by running meters put their total length in the count column and
			// use the length label instead of a millimetre length.
			bool bLengthTypeByMeters = (mo.TypeLength == Strings.ByRunningMeters);

			KmElemSpecDescription desc = new KmElemSpecDescription();
			desc.m_ViewType = KmViewType.kViewAsKmMetaObject;

			bool bShowPositionNum = group.ShowPositionNum;
			if( bShowPositionNum )
				desc.m_sPosition = mo.AsmPosition.ToString();
			else
				desc.m_sPosition = mo.PartPosition;

			desc.m_sGOST = KmSpecTable.GetStringProperty( profile, "strStandard" ); 
			if( !bLengthTypeByMeters )
				desc.m_sLength = GetLength( mo.GetLength() );
			else
				desc.m_sLength = "L, " + Strings.Rf_MP;

			desc.m_sMaterial = mo.PartMaterial;
			desc.m_sGostMaterial = msCurrentStandardMaterial;
			if( desc.m_sGostMaterial == null )
				desc.m_sGostMaterial = "";

			desc.m_sSizes = KmSpecTable.GetStringProperty( profile, "Designation" );
			CorrectAngleSizes( mo, desc );

			// The object type is filled for every table type except the plain default one, so it
			// also takes part in matching existing rows.
			if( mnTableType != KmElementsSpecificationTableType.kDefaultSpecificationTable )
				desc.m_sObjectType = GetComponentParts( mo.SectionType );
			else
				desc.m_sObjectType = "";

			int index = 0;
			index = aDescriptions.IndexOf( desc );
			if( index == -1 )
			{
				index = aDescriptions.Count;
				aDescriptions.Add( desc );
			}

			// A second matching object adds its count to the row's count, while the mass column
			// keeps the mass of one piece.
			KmElemSpecDescription localdesc = aDescriptions[index];
			// The count is kept as text, so the existing value is parsed back before adding; an
			// empty count means the row is new and starts from 0.
			double dRowCount = localdesc.m_sCount.Length == 0 ? 0.0 : Convert.ToDouble( localdesc.m_sCount );
			if( !bLengthTypeByMeters )
			{
				localdesc.m_sCount = (dRowCount + nCount).ToString();
			}
			else
			{
				// For running-meter objects the accumulated length is rounded to two decimals at
				// each addition, for example 3.456 plus 1.2 gives 4.66.
				double dTotalLengthRounded = Math.Round( dRowCount + mo.TotalLength, 2 );
				localdesc.m_sCount = dTotalLengthRounded.ToString();
			}

			double dMetalMass = 0.0;
			if( !bLengthTypeByMeters )
			{
				// Per-piece mass is the object's total mass divided by its count, for example 30
				// for 3 pieces gives 10; the zero check cannot trigger here because a zero count
				// returned earlier.
				dMetalMass = mo.CalculateMass();

				if( nCount != 0 )
					dMetalMass = dMetalMass / nCount;

				localdesc.m_dMass = dMetalMass;
			}
			else
			{
				// Running-meter objects take the mass of the first instance, computed with the
				// argument true; with no instances the row keeps its existing mass.
				var instances = mo.GetInstances( false );
				if( instances.Count != 0 )
					localdesc.m_dMass = instances[0].CalculateMass( true );
			}
		}

		/// <summary>
		/// A plate counts as strip when its standard-part UID matches one of three of the constants
		/// above.
		/// </summary>
		public static bool isLenta( KmMetaPlate plate )
		{
			if( plate.StdPartUID == PlateUID_GOST_103_76 ||
				plate.StdPartUID == PlateUID_GOST_103_2006 ||
				plate.StdPartUID == PlateUID_GOST_82_70 )
				return true;

			return false;
		}

		public static string GetPlateType( KmMetaPlate plate )
		{
			if( isLenta( plate ) )
				return "Полоса";

			return "Лист";
		}

		/// <summary>
		/// Strip designations lose leading hyphens and, when they split into three parts on "x",
		/// keep only the first and third, so "-4x40x500" becomes "4x500"; other strip forms are
		/// returned as stored.
		/// </summary>
		public static string GetPlateSize( KmMetaPlate plate, int iRoundDecimals )
		{
			McProperties props = plate.PrjNode.ObjectProperties;
			string PlateDesignation = (string)props.GetValueEx( "plateDesignation", "" );

			if( isLenta( plate ) )
			{
				string str = PlateDesignation;
				str = str.TrimStart('-');

				string[] terms = str.Split( 'x' );
				if( terms.Count() == 3 )
					return terms[0] + "x" + terms[2];

				return PlateDesignation;
			}

			// A designation shorter than four characters does not match the prefix, and an empty
			// designation yields an empty first character below.
			if( PlateDesignation.StartsWith( "Лист", StringComparison.Ordinal ) )
			{
				// Drops the four-character "Лист" prefix and surrounding spaces, so "Лист 10x1000"
				// becomes "10x1000".
				PlateDesignation = PlateDesignation.Substring( 4, PlateDesignation.Count() - 4 );
				PlateDesignation = PlateDesignation.Trim();
				return PlateDesignation;
			}
			else
			{
				string find = PlateDesignation.Length > 0 ? PlateDesignation.Substring( 0, 1 ) : "";
				bool fl = find.Equals( "-" );

				// For the first UID constant a leading hyphen is removed and "ПВ " is prefixed;
				// every other sheet gets "Б-ПН" with a hyphen added only when the designation does
				// not already start with one.
				if( plate.StdPartUID == PlateUID_TU_36_26_11_5_89 )
				{
					if( fl )
						PlateDesignation = PlateDesignation.Substring( 1, PlateDesignation.Count() - 1 );
					PlateDesignation = "ПВ " + PlateDesignation;
					return PlateDesignation;
				}
				else
				{
					if( fl )
						return "Б-ПН" + PlateDesignation;
					return "Б-ПН-" + PlateDesignation;
				}
			}
		}

		// добавление данных о металлической пластине из группы в спецификацию
		protected void AddPlateDescription( KmGroup group, KmMetaPlate plate, List<KmElemSpecDescription> aDescriptions )
		{
			int nCount = plate.GetCount( true );
			if( nCount == 0 )
				return;

			McProperties props = plate.PrjNode.ObjectProperties;

			KmElemSpecDescription desc = new KmElemSpecDescription();
			desc.m_ViewType = KmViewType.kViewAsKmPlate;

			bool bShowPositionNum = group.ShowPositionNum;
			if( bShowPositionNum )
				desc.m_sPosition = plate.AsmPosition.ToString();
			else
				desc.m_sPosition = plate.PartPosition;

			desc.m_sGOST = (string)props.GetValueEx( "plateStdStandard", "" ); 
			desc.m_sMaterial = (string)props.GetValueEx( "plateMaterial", "" ); 
			desc.m_sGostMaterial = msCurrentStandardMaterial;

			desc.m_sObjectType = GetPlateType( plate );
			desc.m_sSizes = GetPlateSize( plate, 0 );

			if( isLenta( plate ) )
			{
				// The unboxing cast assumes the property holds a double. If the property is
				// absent, the 0.0 default is used.
				double length = (double)props.GetValueEx( "plateLength", 0.0 );
				desc.m_sLength = GetLength( length );
			}

			int index = aDescriptions.Count;
			aDescriptions.Add(desc);

			KmElemSpecDescription localdesc = aDescriptions[index];
			localdesc.m_sCount = nCount.ToString();

			double dMetalMass = (double)props.GetValueEx( "plateMass", 0.0 );
			localdesc.m_dMass += dMetalMass;
		}

		/// <summary>
		/// One table row in collected form. Equality and ordering use only the seven text fields
		/// compared in CompareTo; count, mass, view type and metal-pile description are excluded,
		/// so rows that differ only in these are treated as the same row.
		/// </summary>
		protected class KmElemSpecDescription : IComparable, IComparable<KmElemSpecDescription>, IEquatable<KmElemSpecDescription>
		{
			public string m_sPosition = "";				// позиция
			public string m_sGOST = "";					// госты профиля
			public string m_sCount = "";				// количество
			public double m_dMass = 0.0;				// масса группы
			public string m_sLength = "";				// длина
			public string m_sMaterial = "";				// материал
			public string m_sGostMaterial = "";			// госты материала
			public string m_sSizes = "";				// размеры
			public string m_sObjectType = "";			// тип объекта
			public KmViewType	m_ViewType = KmViewType.kViewAsKmMetaObject;	// тип отображения элемента
			public string m_sMetalPileDescription = "";	// описание ячейки если элемент отображается как металлическая свая

			/// <summary>
			/// Orders rows by position, profile standard, material, material standard, sizes,
			/// object type and length, taking the first field that differs. String.CompareTo is
			/// culture-sensitive, so the order follows the current culture.
			/// </summary>
			public int CompareTo( KmElemSpecDescription obj )
			{
				// по позиции
				int positioncomparerresult = m_sPosition.CompareTo( obj.m_sPosition );
				if( positioncomparerresult != 0 )
					return positioncomparerresult;

				// по госту профиля
				int goscomparerresult = m_sGOST.CompareTo( obj.m_sGOST ); 
				if( goscomparerresult != 0 )
					return goscomparerresult;

				// по материалу детали
				int materialcomparerresult = m_sMaterial.CompareTo( obj.m_sMaterial ); 
				if( materialcomparerresult != 0 )
					return materialcomparerresult;

				// по госту материала
				int gostmaterialcomparerresult = m_sGostMaterial.CompareTo( obj.m_sGostMaterial ); 
				if( gostmaterialcomparerresult != 0 )
					return gostmaterialcomparerresult;

				// по размерам детали
				int sizeparerresult = m_sSizes.CompareTo( obj.m_sSizes );
				if( sizeparerresult != 0 )
					return sizeparerresult;

				// по типу объекта
				int objecttypecomparerresult = m_sObjectType.CompareTo( obj.m_sObjectType );
				if( objecttypecomparerresult != 0 )
					return objecttypecomparerresult;

				// по длине
				int lencomparerresult = m_sLength.CompareTo( obj.m_sLength );
				if( lencomparerresult != 0 )
					return lencomparerresult;

				return 0;
			}

			/// <summary>
			/// A null or a value of another type sorts before this one, because 1 is returned.
			/// </summary>
			public int CompareTo( object obj )
			{
				if( obj == null )
					return 1;

				KmElemSpecDescription objDesc = obj as KmElemSpecDescription;
				if( objDesc != null )
					return CompareTo( objDesc );
				else
					return 1;
			}

			public override bool Equals( object obj )
			{
				if( obj == null )
					return false;

				KmElemSpecDescription objAsDesc = obj as KmElemSpecDescription;
				if( objAsDesc == null )
					return false;
				else
					return Equals( objAsDesc );
			}

			/// <summary>
			/// Defined through CompareTo, so List.IndexOf in AddDescription finds a row exactly
			/// when all seven compared fields match.
			/// </summary>
			public bool Equals( KmElemSpecDescription elem )
			{
				if( elem == null )
					return false;

				return (CompareTo( elem ) == 0);
			}

			/// <summary>
			/// XORs the hashes of the same seven fields that equality uses, so equal rows get equal
			/// hashes; null fields are skipped.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = 0;
				if( m_sPosition != null )
					hash ^= m_sPosition.GetHashCode();

				if( m_sGOST != null )
					hash ^= m_sGOST.GetHashCode();

				if( m_sMaterial != null )
					hash ^= m_sMaterial.GetHashCode();

				if( m_sGostMaterial != null )
					hash ^= m_sGostMaterial.GetHashCode();

				if( m_sSizes != null )
					hash ^= m_sSizes.GetHashCode();

				if( m_sObjectType != null )
					hash ^= m_sObjectType.GetHashCode();

				if( m_sLength != null )
					hash ^= m_sLength.GetHashCode();

				return hash;
			}
		}

		/// <summary>
		/// One composite element: its member profiles and the sum of their masses, which is filled
		/// in after collection.
		/// </summary>
		protected class KmCompositeElemDescription
		{
			public double m_dMass = 0.0;				//масса
			public int mnCount = 0;
			public List<KmElemSpecDescription> maProfiles = new List<KmElemSpecDescription>();
		}

		/// <summary>
		/// One node of the grouped layout: the subgroup's name, count and mass for the header row,
		/// and the rows of its profiles and plates.
		/// </summary>
		protected class ProfilesGroupedByNode
		{
			public int mnCount;
			public double mdMass;
			public string msNodeName;
			public List<KmElemSpecDescription> maDescriptions = new List<KmElemSpecDescription>();
		}

		/// <summary>
		/// Each collection feeds one layout: the plain list for the default and length types, the
		/// dictionary keyed by object type and part position for composites, and the node list for
		/// the grouped layout.
		/// </summary>
		private List<KmElemSpecDescription> maDescriptions = new List<KmElemSpecDescription>(); // массив с данными раздела
		private Dictionary<string, KmCompositeElemDescription> maCompositeElemDescriptions = new Dictionary<string, KmCompositeElemDescription>();
		private List<ProfilesGroupedByNode> m_aGroupedByNode = new List<ProfilesGroupedByNode>();

		// отобразить сгруппированные по узлам металлоконструкции
		protected void ShowGroupedByNode()
		{
			// New rows are appended after the rows already loaded with the template, so the first
			// data row is the current row count.
			int nRowOffset = m_Table.Rows.Count;

			// количество строк
			int nCountEntities = 0;
			foreach( var nodeHeadersAndElemRow in m_aGroupedByNode )
			{
				nCountEntities += 1;										// вписываем сводку по узлу (имя и т.д.)
				nCountEntities += nodeHeadersAndElemRow.maDescriptions.Count();	// вписываем сами элементы
			}

			// Reserves one header row per node plus one row per description, for example two nodes
			// with 3 and 1 descriptions add 6 rows.
			m_Table.Rows.AddRange( m_Table.Rows.Last().RowIndex + 1, nCountEntities );

			// Номер п.п. должен основываться на линии не в 0 столбце,
			// а в первом. Поэтому меняю цвет воторнического графита
			// или линию его толщину
			SetBorderLineweight4Cells(nRowOffset);

			for( int i = nRowOffset; i < m_Table.Rows.Count; i++ )
			{
				m_Table.Rows[i].Height = 8.0;
				m_Table[i, 2].HorizontalTextAlign = Pelvira.Geometry.HorizTextAlign.Left;	// выровнять влево для правильной установки № п.п.
			}

			int nCurrentLine = nRowOffset;

			foreach( var nodeHeadersAndElemRow in m_aGroupedByNode )
			{
				// сначала вписываем сводку по узлу (имя и т.д. без позиции)
				m_Table[nCurrentLine, 2].SetUnderlineText( nodeHeadersAndElemRow.msNodeName );
				m_Table[nCurrentLine, 3].Value = nodeHeadersAndElemRow.mnCount.ToString();

				double r = GetRoundValue( nodeHeadersAndElemRow.mdMass, mnCountValuesAfterPointForMass );	// округляем значение массы
				m_Table[nCurrentLine, 4].Value = r.ToString();
				nCurrentLine++;

				// теперь вписываем сами элементы
				int index = 1;
				foreach( var desc in nodeHeadersAndElemRow.maDescriptions )
				{
					m_Table[nCurrentLine, 2].Value = index.ToString();
					AddInfoToTable( nCurrentLine, desc );
					nCurrentLine++;
				}
			}
		}

		// отобразить составные элементы
		protected void ShowGroupedElements()
		{
			// Rows start after the template rows; each composite element takes one header row plus
			// one row per member profile.
			int nRowOffset = m_Table.Rows.Count;

			// количество строк
			int nCountEntities = 0;
			foreach( var elem in maCompositeElemDescriptions.Values )
			{
				nCountEntities += 1;													// вписываем заголовок полки (как и для 6 строк не указываем масштаб. номер, а вписываем общую массу для составного элемента
				nCountEntities += elem.maProfiles.Count();	// вписываем сами элементы
			}

			m_Table.Rows.AddRange( m_Table.Rows.Last().RowIndex + 1, nCountEntities );

			int nCurrentLine = nRowOffset;
			foreach( var elem in maCompositeElemDescriptions )
			{
				// сначала вписываем обозначение составного элемента (как и для 6 строк не указываем масштаб. номер, а вписываем общую массу для составного элемента)
				m_Table[nCurrentLine, 2].Value = elem.Key;
				double r = GetRoundValue( elem.Value.m_dMass, mnCountValuesAfterPointForMass );	// округляем значение массы
				m_Table[nCurrentLine, 4].Value = r.ToString();
				nCurrentLine++;

				// теперь вписываем сами элементы
				int index = 1;
				foreach( var desc in elem.Value.maProfiles )
				{
					m_Table[nCurrentLine, 2].Value = index.ToString();
					AddInfoToTable( nCurrentLine, desc );
					nCurrentLine++;
				}
			}
		}

		// отобразить элементы списком
		protected void ShowElementsAsArray()
		{
			// Rows are reserved for all descriptions before sorting; sorting only reorders them,
			// so the row count does not change.
			int nRowOffset = m_Table.Rows.Count;

			// добавление строк
			m_Table.Rows.AddRange( m_Table.Rows.Last().RowIndex + 1, maDescriptions.Count );

			for( int i = nRowOffset; i < m_Table.Rows.Count; i++ )
				m_Table.Rows[i].Height = 8.0;

			// сортировка
			maDescriptions.Sort();

			// сами элементы
			int nIndx = 0;
			for( int i = 0; i < maDescriptions.Count; i++ )
			{
				KmElemSpecDescription desc = maDescriptions[i];

				nIndx = nRowOffset + i;
				AddInfoToTable( nIndx, desc );
			}
		}

		/// <summary>
		/// The description lists and dictionaries are fields and are cleared here, so
		/// repeated fills on the same instance start from empty collections.
		/// </summary>
		protected void InitDescriptionsForElementsSpecification()
		{
			// Reads the material standard parameter once per fill; every profile description
			// copies it, and plate descriptions copy it without the empty-string fallback.
			maDescriptions.Clear();
			maCompositeElemDescriptions.Clear();
			m_aGroupedByNode.Clear();

			msCurrentStandardMaterial = Pelvira.AplicationServices.McParamManager.GetStringParam( UI.MaterialStore.PID_MATERIAL_STANDARD ); 

			// Only KM subgroups of the owner are scanned, and subgroups with a zero count add
			// nothing.
			var subgroups = KmSpecTable.GetAllSubGroups( mTableOwner, KmProject.PrjType.KM );
			foreach( var subgroup in subgroups )
			{
				if( subgroup.Count > 0 )
				{
					if( mnTableType == KmElementsSpecificationTableType.kSpecificationTableGroupedByNode )
					{
						var groupedByNode = new ProfilesGroupedByNode();

						// In the grouped layout profiles and plates of one subgroup share one
						// list, and a node is kept only if it produced at least one row.
						foreach( var mo in subgroup.GetContainingMetaObjects() )
							AddDescription( subgroup, mo, groupedByNode.maDescriptions );

						var plates = subgroup.GetContainingMetaPlates();
						foreach( var plate in plates )
							AddPlateDescription( subgroup, plate, groupedByNode.maDescriptions );

						if( groupedByNode.maDescriptions.Count != 0 )
						{
							groupedByNode.mnCount = subgroup.Count;
							groupedByNode.mdMass = subgroup.CalculateMass();
							groupedByNode.msNodeName = subgroup.Name;
							m_aGroupedByNode.Add( groupedByNode );
						}
					}
					else
					{
						// Extract metaobjects as Array
						foreach( var mo in subgroup.GetContainingMetaObjects() )
						{
							if( mnTableType != KmElementsSpecificationTableType.kSpecificationTableWithCompositeProfiles )
							{
								AddDescription( subgroup, mo, maDescriptions );
							}
							else
							{
								// For composites only the first object with a given object type ID
								// and part position is described; later objects with the same key
								// are skipped.
								string key = mo.ObjectTypeID + " " + mo.PartPosition;
								KmCompositeElemDescription desc;
								if( !maCompositeElemDescriptions.TryGetValue( key, out desc ) )
								{
									desc = new KmCompositeElemDescription();
									AddDescription( subgroup, mo, desc.maProfiles );
									maCompositeElemDescriptions.Add( key, desc );
								}
							}
						}
					}
				}
			}

			// Composite masses are summed only after collection, adding each member row's mass
			// once.
			if( mnTableType == KmElementsSpecificationTableType.kSpecificationTableWithCompositeProfiles )
			{
				// calculate total masses
				foreach( var desc in maCompositeElemDescriptions.Values )
				{
					foreach( var elem in desc.maProfiles )
						desc.m_dMass += elem.m_dMass;
				}
			}
		}

		/// <summary>
		/// Refills m_Table: collects descriptions, clears the table and loads the template with the
		/// fixed UID. It then checks that the columns run from index 0 to 5, sets default cell
		/// alignment and wrapping, and writes rows in the layout chosen by the table type. It
		/// returns false when the template is missing, the columns differ, or an exception occurs.
		/// </summary>
		protected bool FillElementsSpecificationTable()
		{
			try
			{
				string decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;

				InitDescriptionsForElementsSpecification();

				KmSpecTable.ClearTable( m_Table );

				long tableUID = 5969281907017948183L;
				if( !m_Table.LoadFromBase( tableUID ) )
				{
					KmUtil.DbgErrMsg( "Table not found in database" );
					return false;
				}

				// Номер колонки, с котором открывается спецификация должен быть 0
				if( m_Table.Columns.First().ColumnIndex != 0 ||
					m_Table.Columns.Last().ColumnIndex != 5 )
				{
					KmUtil.DbgErrMsg( "Invalid index" );
					return false;
				}

				// Установка свойств по умолчанию
				m_Table.DefaultCell.HorizontalTextAlign = Pelvira.Geometry.HorizTextAlign.Center;
				m_Table.DefaultCell.VerticalTextAlign = Pelvira.Geometry.VertTextAlign.Center;
				m_Table.DefaultCell.HorzFits = Pelvira.Symbols.Tables.HorizontalFitsEnum.Wrap;

				if( mnTableType == KmElementsSpecificationTableType.kSpecificationTableWithCompositeProfiles )
				{
					ShowGroupedElements();
				}
				else if( mnTableType == KmElementsSpecificationTableType.kSpecificationTableGroupedByNode )
				{
					ShowGroupedByNode();
				}
				else
				{
					ShowElementsAsArray();
				}

				return true;
			}
			catch
			{
				KmUtil.DbgErrMsg( "Crash" );
			}

			return false;
		}

		/// <summary>
		/// Refills each non-null table the owner holds, reusing m_Table for each one, so m_Table
		/// ends as the last table processed. Failures are collected into a single "Error" message,
		/// and an exception stops the loop and is reported as "Crash".
		/// </summary>
		public void UpdateTables()
		{
			try
			{
				List<McTable> tables = GetTablesFromCurrentObject();

				bool bError = false;
				foreach( McTable Tb in tables )
				{
					if( Tb != null )
					{
						m_Table = Tb;

						bool ResultTable = FillElementsSpecificationTable();
						if( !ResultTable )
							bError = true;
					}
				}

				// отображаем сообщение только об ошибке, об успехе - не быраем
				if( bError )
					KmUtil.DbgErrMsg( "Error" );
			}
			catch
			{
				KmUtil.DbgErrMsg( "Crash" );
			}
		}
	}
}
