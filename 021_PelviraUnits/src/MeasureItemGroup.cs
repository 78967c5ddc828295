using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pelvira.Units
{
  /// <summary>
  /// Holds each unit in one list plus three lookup maps: by match text, by ID for controls and by
  /// ID for headers. AddItem keeps them in step.
  /// </summary>
  class MeasureItemGroup{
  

  
  public static MeasureItemGroup FromXML(){
      return null;
	}
			
		/// <summary>
		/// Gets the multiplier item with sMatchString
		/// </summary>
	public double GetMultiplier( string sMatchString ){
      MeasureItem item = GetItem( sMatchString, null );
			// A missing unit gives a multiplier of 0, not an exception, so callers must check for
			// 0 before dividing by it.
			if( item == null ) return 0;

			return item.Multiplier;
		}
			
		/// <summary>
		/// Gets the specified MeasureItem corresponding to the string sMatchStr
		/// Returns null if not found.
		/// </summary>
		public MeasureItem GetItem( string sMatchString, MeasureItem pDefItem ){
			// "=DEFAULT=" is answered before the map lookup and returns the caller's default item,
			// which may be null.
			if( sMatchString == "=DEFAULT=" )
				return pDefItem;
				
			if( m_StringItemMap.ContainsKey( sMatchString ) == false )
				return null;

			return m_StringItemMap[sMatchString];
		}
			
		/// <summary>
		/// Gets the multiplier item with the given id
		/// </summary>
		public double GetMultiplier( Name aID ){
			MeasureItem item = GetItem( aID );
			if( item == null ) return 0;

			return item.Multiplier;
		}
                        
		/// <summary>
		/// Gets the specified MeasureItem.
		/// Returns null if not found.
		/// aForControls == true:	gets a unit item
		/// aForControls == false:	gets a header item
		/// </summary>
		public MeasureItem GetItem( Name aID, bool aForControls ){
			if( aForControls ){
      if( m_UnitItemMap.ContainsKey( aID ) == false )
					return null;
				return m_UnitItemMap[aID];
			}
			
			if( m_HeaderItemMap.ContainsKey( aID ) == false )
				return null;
				
			return m_HeaderItemMap[aID];
		}

		/// <summary>
		/// Gets the specified Unit Measure Item for controls (aForControls = true)
		/// Returns null if id not found.
		/// </summary>
		public MeasureItem GetItem( Name aID ){
			return GetItem( aID, true );
		}
		
		public string GetDefaultMatchString( Name aID ){
			// Goes through the list in order, so the first default item for the ID wins. Returns
			// "" when there is none.
			foreach(MeasureItem anItem in m_items)
				if(anItem.ID == aID && anItem.isDefaultMatchString == true)
					return anItem.MatchString;
			return "";
		}
		
		public Name GetIdForDefaultMatchString( string sMatchString ){
			foreach(MeasureItem anItem in m_items)
				if(anItem.MatchString == sMatchString && anItem.isDefaultMatchString == true)
					return anItem.ID;
			return Name.Undefined;
		}

		/// <summary>
		/// Adds a new measure to the group and updates the item maps.
		/// </summary>
		public void AddItem( MeasureItem pNewItem ){
			// Only the same item, by List.Contains, is skipped. A different item with the same
			// text or ID is still added.
			if( m_items.Contains(pNewItem) )
				return;
			m_items.Add(pNewItem);
			
			// A later item with the same match text replaces the earlier one here, but both stay
			// in m_items.
			m_StringItemMap[pNewItem.MatchString] = pNewItem;
			
			if(pNewItem.forControls)
				m_UnitItemMap[pNewItem.ID] = pNewItem;
				
			if( pNewItem.forHeaders )
				m_HeaderItemMap[pNewItem.ID] = pNewItem;
		}

		
		#region -- Protected Members --		
		protected MeasureCategory m_groupID = MeasureCategory.Undefined;
		protected Dictionary<string, MeasureItem>	m_StringItemMap	= new Dictionary<string, MeasureItem>();
		protected Dictionary<Name, MeasureItem>	m_UnitItemMap	= new Dictionary<Name, MeasureItem>();
		protected Dictionary<Name, MeasureItem>	m_HeaderItemMap	= new Dictionary<Name, MeasureItem>();
		protected List<MeasureItem> m_items	= new List<MeasureItem>();
		#endregion
	}
}
