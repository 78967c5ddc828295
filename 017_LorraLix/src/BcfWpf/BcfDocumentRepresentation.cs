using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BcfElementClasses;

namespace BcfWpf
{
/// <summary>
/// Класс представляет открытый bcf-документ
/// </summary>
	public class BcfDocumentRepresentation
	{
		// Доступный для открытия bcf-документ
		private ObservableCollection<CustomBcf> m_collection = new ObservableCollection<CustomBcf>();

		// Словарь, где Key - полный путь к bcf-файлу во временной директории, а Value - идентификатор документа
		private Dictionary<string, string> m_tempBcfFilePathIdentifierDict = new Dictionary<string, string>();


		// Идентификатор bcf-документа
		private Guid m_guid;

		// Индекс выбранного tvi в древовидном представлении документа
		private int m_selectedTviIndex = -1;

		// Индексы раскрытых элементов tvi в древовидном представлении документа
		private List<int> m_expandedTviIndices = new List<int>();

		// Значение, на которое был смещен ScrollViewer перед закрытием bcf-документа
		private double m_scrollViewerVerticalOffset;
		// Изменялся ли документ
		private bool m_isDocChanged;



		public ObservableCollection<CustomBcf> Collection
		{
			get { return m_collection; }

			set
			{
				// A null current collection is always replaced; otherwise a null value makes
				// SequenceEqual throw.
				if (m_collection == null || !m_collection.SequenceEqual(value))
				{ m_collection = value;  }
			}
		}

		public Dictionary<string, string> TempBcfFilePathIdentifierDict
		{
			get { return m_tempBcfFilePathIdentifierDict; }

			set
			{
				// Dictionary SequenceEqual compares entries in enumeration order, so the same
				// pairs in a different order count as a change.
				if (m_tempBcfFilePathIdentifierDict == null || !m_tempBcfFilePathIdentifierDict.SequenceEqual(value))
				{ m_tempBcfFilePathIdentifierDict = value; }
			}
		}

		/// <summary>
		/// The document Guid is set only in the constructor and cannot change afterwards.
		/// </summary>
		public Guid Guid
		{ get { return m_guid; } }

		/// <summary>
		/// -1 means no tree item is selected.
		/// </summary>
		public int SelectedTviIndex
		{
			get { return m_selectedTviIndex; }
			
			set
			{ 
				if (m_selectedTviIndex != value)
				{ m_selectedTviIndex = value; }
			}
		}

		/// <summary>
		/// The list is exposed without a setter; callers change its contents in place to restore
		/// expanded items.
		/// </summary>
		public List<int> ExpandedTviIndices
		{ get { return m_expandedTviIndices; } }

		public double ScrollViewerVerticalOffset
		{
			get { return m_scrollViewerVerticalOffset; }
			
			set
			{ 
				if (m_scrollViewerVerticalOffset != value)
				{ m_scrollViewerVerticalOffset = value; }
			}
		}

		public bool IsDocChanged
		{
			get { return m_isDocChanged; }
			
			set
			{ 
				if (m_isDocChanged != value)
				{ m_isDocChanged = value; }
			}
		}



		public BcfDocumentRepresentation(Guid documentGuid)
		{ m_guid = documentGuid; }
	}
}
