/*
 * Models one comment on a topic: text, author, dates, status, the topic's Guid and the viewpoints
 * attached to it. A new comment starts stamped with the current OS account name, the UTC time and
 * a fresh Guid, and the constructor links it to its topic. StoredComment can hold a second
 * CustomComment beside this one, and IsEditAllow ties editing to the Author value.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BcfElementClasses
{
/// <summary>
/// Пользовательский комментарий в файле bcfzip
/// </summary>
	[Serializable]
	public class CustomComment
	{
		private ObservableCollection<CustomViewpoint> m_viewpoints = new ObservableCollection<CustomViewpoint>();

		private string m_comment = string.Empty;
		private string m_author = Environment.UserName;
		/// <summary>
		/// Stored in UTC, so showing local time needs a conversion.
		/// </summary>
		private DateTime m_date = DateTime.UtcNow;
		private Guid m_guid = Guid.NewGuid();
		private string m_status = string.Empty;
		private string m_modifiedAuthor = null;
		private DateTime? m_modifiedDate = null;
		private Guid? m_topicGuid = null;
		private string m_verbalStatus = null;
		private CustomViewpoint m_commentAddedViewPoint = null;
		private CustomComment m_storedComment = null;
		private bool m_isModifiedByUser = false;

		public string Comment
		{
			get { return m_comment; }

			set
			{
				if (m_comment != value)
				{ m_comment = value; }
			}
		}

		public string Author
		{
			get { return m_author; }

			set
			{ 
				if (m_author != value)
				{ m_author = value; }
			}
		}

		public DateTime Date
		{
			get { return m_date; }
			
			set
			{ 
				if (!m_date.Equals(value))
				{ m_date = value; }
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

		public string Status
		{
			get { return m_status; }
			
			set
			{ 
				if (m_status != value)
				{ m_status = value; }
			}
		}

		public Guid? TopicGuid
		{
			get { return m_topicGuid; }

			set
			{
				if (!m_topicGuid.Equals(value))
				{ m_topicGuid = value; }
			}
		}

		public string VerbalStatus
		{
			get { return m_verbalStatus; }
			
			set
			{ 
				if (m_verbalStatus != value)
				{ m_verbalStatus = value; }
			}
		}

		public ObservableCollection<CustomViewpoint> Viewpoints
		{
			get { return m_viewpoints; }

			set
			{
				// CustomViewpoint.Equals compares only ID, so a replacement list whose viewpoints
				// have the same IDs in the same order is not adopted, even if cameras or images
				// differ; a null value throws in SequenceEqual.
				if (!m_viewpoints.SequenceEqual(value))
				{ m_viewpoints = value; }
			}
		}

		public CustomViewpoint CommentAddedViewPoint
		{
			get { return m_commentAddedViewPoint; }

			set
			{
				// Assigning a new CustomViewpoint whose ID equals the current one's leaves the old
				// instance, with its old data, in place.
				if (m_commentAddedViewPoint == null || !m_commentAddedViewPoint.Equals(value))
				{ m_commentAddedViewPoint = value; }
			}
		}

		public bool IsEditAllow
		{
			// Ordinal, case-sensitive match: Author "User" against account name "user" yields
			// false.
			get { return Author == Environment.UserName; }
		}

		public CustomComment StoredComment
		{
			get { return m_storedComment; }

			set
			{
				// CustomComment does not override Equals, so this compares references and any
				// different instance replaces the stored one.
				if (m_storedComment == null || !m_storedComment.Equals(value))
				{ m_storedComment = value; }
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

		public CustomComment(Guid topicId)
		{ m_topicGuid = topicId; }
	}
}
