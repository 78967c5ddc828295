/*
 * Models one bcfzip topic: title, description, status, type, priority, stage, labels, dates,
 * authors and assignee, together with its comments, snapshots and viewpoints. Value lists for
 * assignee, priority, status and type are read from XsdConverter and left out of JSON, while the
 * topic's own fields are serialized. Setting AssignedTo feeds new names back into the assignee
 * list. A new topic receives a fresh Guid and a placeholder title, which ToString returns for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace BcfElementClasses
{
/// <summary>
/// Пользовательский топик в файле bcfzip
/// </summary>
	[Serializable]
	public class CustomTopic
	{
		private string m_assignedTo;
		private DateTime? m_dueDate;

		/// <summary>
		/// JsonIgnore keeps the option list out of the serialized topic; it is read from
		/// XsdConverter on each access.
		/// </summary>
		[JsonIgnore]
		public ObservableCollection<string> AssignedToValues
		{
			get { return BcfWpf.XsdConverter.AssignedToValues; }
		}

		public string AssignedTo
		{
			get { return m_assignedTo; }
			
			set
			{
				if (m_assignedTo != value)
				{
					// Any new value the option list lacks, null included, is appended before being
					// stored, so a name typed here stays in that list as a choice.
					if (!AssignedToValues.Contains(value))
					{ AssignedToValues.Add(value); }
					m_assignedTo = value;
				}
			}
		}

		public DateTime? DueDate
		{
			get { return m_dueDate; }
			
			set
			{ 
				if (!m_dueDate.Equals(value))
				{ m_dueDate = value; }
			}
		}

		private string m_bimSnippet;
		private string m_creationAuthor;
		private DateTime? m_CreationDate;
		private string m_description;
		private Guid m_guid;
		private int? m_index;
		private string m_modifiedAuthor;
		private DateTime? m_modifiedDate;
		private string m_priority;
		
		[JsonIgnore]
		public ObservableCollection<string> PriorityValues
		{
			get { return BcfWpf.XsdConverter.PriorityValues; }
		}

		private string m_referenceLink;
		private string m_title;
		private string m_stage;
		private string m_topicStatus;
		
		[JsonIgnore]
		public ObservableCollection<string> TopicStatusValues
		{
			get { return BcfWpf.XsdConverter.TopicStatusValues; }
		}

		private string m_topicType;
		
		[JsonIgnore]
		public ObservableCollection<string> TopicTypeValues
		{
			get { return BcfWpf.XsdConverter.TopicTypeValues; }
		}
		
		private string m_labels;

		/// <summary>
		/// Comments, snapshots and viewpoints start as empty collections rather than null, so
		/// callers can add to them right after construction.
		/// </summary>
		private ObservableCollection<CustomComment> m_comments = new ObservableCollection<CustomComment>();
		private ObservableCollection<KeyValuePair<string,byte[]>> m_snapshots = new ObservableCollection<KeyValuePair<string,byte[]>>();
		private ObservableCollection<CustomViewpoint> m_viewpoints = new ObservableCollection<CustomViewpoint>();
		private CustomTopic m_storedTopic = null;
		private bool m_isModifiedByUser = false;

		public string BimSnippet
		{
			get { return m_bimSnippet; }
			
			set
			{ 
				if (m_bimSnippet != value)
				{ m_bimSnippet = value; }
			}
		}

		public string CreationAuthor
		{
			get { return m_creationAuthor; }
			
			set
			{ 
				if (m_creationAuthor != value)
				{ m_creationAuthor = value; }
			}
		}

		public DateTime? CreationDate
		{
			get { return m_CreationDate; }
			
			set
			{ 
				if (!m_CreationDate.Equals(value))
				{ m_CreationDate = value; }
			}
		}

		public string Description
		{
			get { return m_description; }
			
			set
			{ 
				if (m_description != value)
				{ m_description = value; }
			}
		}

		public Guid Guid
		{
			get { return m_guid; }
			
			set
			{ 
				if (!m_guid.Equals(value))
				{ m_guid = value; }
			}
		}

		public int? Index
		{
			get { return m_index; }
			
			set
			{ 
				if (m_index != value)
				{ m_index = value; }
			}
		}

		public string ModifiedAuthor
		{
			get { return m_modifiedAuthor; }
			
			set
			{ 
				if (m_modifiedAuthor != value)
				{ m_modifiedAuthor = value; }
			}
		}

		public DateTime? ModifiedDate
		{
			get { return m_modifiedDate; }
			
			set
			{ 
				if (!m_modifiedDate.Equals(value))
				{ m_modifiedDate = value; }
			}
		}

		public string Priority
		{
			get { return m_priority; }
			
			set
			{ 
				if (m_priority != value)
				{ m_priority = value; }
			}
		}

		public string ReferenceLink
		{
			get { return m_referenceLink; }
			
			set
			{ 
				if (m_referenceLink != value)
				{ m_referenceLink = value; }
			}
		}

		public string Title
		{
			get { return m_title; }
			
			set
			{ 
				if (m_title != value)
				{ m_title = value; }
			}
		}

		public string Stage
		{
			get { return m_stage; }
			
			set
			{ 
				if (m_stage != value)
				{ m_stage = value; }
			}
		}

		public string TopicStatus
		{
			get { return m_topicStatus; }
			
			set
			{ 
				if (m_topicStatus != value)
				{ m_topicStatus = value; }
			}
		}

		public string TopicType
		{
			get { return m_topicType; }
			
			set
			{ 
				if (m_topicType != value)
				{ m_topicType = value; }
			}
		}

		public string Labels
		{
			get { return m_labels; }
			
			set
			{ 
				if (m_labels != value)
				{ m_labels = value; }
			}
		}

		public ObservableCollection<CustomComment> Comments
		{
			get { return m_comments; }

			set
			{
				// CustomComment has no Equals override, so SequenceEqual compares references: a
				// list of fresh copies replaces the current one, the same instances in order keep
				// it, and null throws.
				if (!m_comments.SequenceEqual(value))
				{ m_comments = value; }
			}
		}

		public ObservableCollection<KeyValuePair<string,byte[]>> Snapshots
		{
			get { return m_snapshots; }

			set
			{
				if (!m_snapshots.SequenceEqual(value))
				{ m_snapshots = value; }
			}
		}

		public ObservableCollection<CustomViewpoint> Viewpoints
		{
			get { return m_viewpoints; }

			set
			{
				// Viewpoints compare by ID only, so a list with the same IDs in the same order is
				// ignored even if their contents differ.
				if (!m_viewpoints.SequenceEqual(value))
				{ m_viewpoints = value; }
			}
		}

		public bool IsEditAllow
		{
			// The constructor does not set CreationAuthor, so a new topic becomes editable only
			// once it holds the current account name, compared case-sensitively.
			get { return CreationAuthor == Environment.UserName; }
		}

		public CustomTopic StoredTopic
		{
			get { return m_storedTopic; }

			set
			{
				// CustomTopic keeps reference Equals, so any other instance replaces the stored
				// topic.
				if (m_storedTopic == null || !m_storedTopic.Equals(value))
				{ m_storedTopic = value; }
			}
		}

		public bool IsModifiedByUser
		{
			get { return m_isModifiedByUser; }

			set
			{
				if (m_isModifiedByUser != value)
				{ m_isModifiedByUser = value; }
			}
		}

		public CustomTopic()
		{
			// Fresh Guid per topic; the title is placeholder text that ToString shows until
			// replaced.
			m_guid = Guid.NewGuid();
			m_title = "Текст заголовка";
		}

		public override string ToString()
		{ return m_title; }
	}
}
