/*
 * Holds one bcfzip document in memory: caption, version, import path, the adapter it is linked to,
 * a write flag and the topics that carry comments and viewpoints. Setters compare before assigning
 * and raise no change event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;

namespace BcfElementClasses
{
/// <summary>
/// Пользовательский тип bcfzip-файла
/// </summary>
	[Serializable]
	public class CustomBcf
	{
		private ObservableCollection<CustomTopic> m_topics = new ObservableCollection<CustomTopic>();
		
		private string m_caption;
		private string m_sessionImportPath;
		private string m_version;
		private BcfAdapter.XbimBcfAdapter m_adapter;
		private bool m_isNeedToWrite;

		public string Caption
		{
			get { return m_caption; }

			set
			{
				if (m_caption != value)
				{ m_caption = value; }
			}
		}

		public string SessionImportPath
		{
			get { return m_sessionImportPath; }
			
			set
			{ 
				if (m_sessionImportPath != value)
				{ m_sessionImportPath = value; }
			}
		}

		public string Version
		{
			get { return m_version; }
			
			set
			{ 
				if (m_version != value)
				{ m_version = value; }
			}
		}

		public ObservableCollection<CustomTopic> Topics
		{
			get { return m_topics; }

			set
			{
				// SequenceEqual throws if value is null; when the new list holds the same topics
				// in the same order, the current instance is kept, so later edits to the passed
				// list are not seen here.
				if (!m_topics.SequenceEqual(value))
				{ m_topics = value; }
			}
		}

		public BcfAdapter.XbimBcfAdapter Adapter
		{
			get { return m_adapter; }

			set
			{
				if (m_adapter == null || !m_adapter.Equals(value))
				{ m_adapter = value; }
			}
		}

		public bool IsNeedToWrite
		{
			get { return m_isNeedToWrite; }

			set
			{
				if (m_isNeedToWrite != value)
				{ m_isNeedToWrite = value; }
			}
		}
	}
}
